using System.Windows.Forms;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Экран ошибки: последняя ошибка журнала
    /// </summary>
    public class ShowErrorForm : ClientScreen
    {
        public ShowErrorForm()
        {
            Header.Text = LR.Get("Error");
            AddFill(new TextBox { Multiline = true, ReadOnly = true, Text = Log.LastError ?? "" });
            AddButton(LR.Get("OK"), delegate { Close(); });
        }
    }
}
