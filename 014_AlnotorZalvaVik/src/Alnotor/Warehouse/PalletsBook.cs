using System.Collections.ObjectModel;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Контейнер (паллета)
    /// </summary>
    public class Pallet
    {
        public string Barcode { get; set; }
    }

    public class PalletCollection : Collection<Pallet>
    {
    }

    /// <summary>
    /// Справочник контейнеров базы (файл pallets.json)
    /// </summary>
    public class PalletsBook
    {
        private const string FileName = "pallets.json";

        public PalletCollection Pallets { get; set; } = new PalletCollection();

        public void Persist()
        {
            StorageManager.WriteFile(FileName, Pallets);
        }
    }
}
