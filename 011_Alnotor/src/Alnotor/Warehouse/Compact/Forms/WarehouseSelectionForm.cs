using System.Windows.Forms;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Выбор склада пользователя
    /// </summary>
    public class WarehouseSelectionForm : ClientScreen
    {
        private readonly ListBox warehouses = new ListBox();

        public WarehouseSelectionForm()
        {
            Header.Text = LR.Get("Select warehouse");
            for (int i = 0; i < MainApp.CurrentUser.WarehouseIds.Count; i++)
                warehouses.Items.Add(MainApp.CurrentUser.GetWarehouse(i).Name);
            AddFill(warehouses);
            AddButton(LR.Get("OK"), delegate
            {
                if (warehouses.SelectedIndex < 0)
                    return;
                MainApp.CurrentWarehouse = MainApp.CurrentUser.GetWarehouse(warehouses.SelectedIndex);
                Close();
            });
        }
    }
}
