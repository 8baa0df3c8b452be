using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Файлы справочников в папке базы
    /// </summary>
    public static class PathConfiguration
    {
        /// <summary>
        /// Папка программы клиента (см. Alnotor.Warehouse.Compact.PathConfiguration)
        /// </summary>
        public static string MainPath
        {
            get { return Compact.PathConfiguration.MainPath; }
        }

        public static string CellsBookPath
        {
            get { return StorageManager.GetPath("Alnotor.Warehouse.CellsBook.xml"); }
        }

        public static string PalletsBookPath
        {
            get { return StorageManager.GetPath("Alnotor.Warehouse.PalletsBook.xml"); }
        }

        public static string CashRegistersBookPath
        {
            get { return StorageManager.GetPath("Alnotor.Warehouse.CashRegistersBook.xml"); }
        }

        /// <summary>
        /// Версия справочника: время последней записи его файла, пусто - файла нет
        /// </summary>
        internal static string GetBookVersion(string path)
        {
            return File.Exists(path) ? File.GetLastWriteTimeUtc(path).Ticks.ToString() : string.Empty;
        }

        /// <summary>
        /// Пишет файл справочника в поток как zip; false - файла нет
        /// </summary>
        internal static bool WriteBookZip(string path, Stream stream)
        {
            if (!File.Exists(path))
                return false;
            using (var zip = new ZipOutputStream(stream) { IsStreamOwner = false })
            {
                zip.PutNextEntry(new ZipEntry(Path.GetFileName(path)));
                byte[] data = File.ReadAllBytes(path);
                zip.Write(data, 0, data.Length);
            }
            return true;
        }
    }
}
