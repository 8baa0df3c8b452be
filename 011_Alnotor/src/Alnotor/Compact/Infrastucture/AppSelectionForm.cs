using System.Windows.Forms;
using Alnotor.CompactForms;
using Alnotor.Infrastructure;
using Alnotor.Warehouse.Compact;

namespace Alnotor.Compact.Infrastucture
{
    /// <summary>
    /// Выбор базы: выбранная - в FormStack.Session["selectedApp"]
    /// </summary>
    public class AppSelectionForm : ClientScreen
    {
        private readonly ListBox apps = new ListBox();
        private readonly AppInstanceInfoList list;

        public AppSelectionForm()
        {
            Header.Text = LR.Get("Select database");
            list = FormStack.Session["avaibleApps"] as AppInstanceInfoList ?? AppInstanceInfoWinHelper.SearchEarlyConnectedApps();
            foreach (AppInstanceInfo info in list)
                apps.Items.Add(info.Name);
            AddFill(apps);
            FormStack.Session["selectedApp"] = null;
            AddButton(LR.Get("OK"), delegate
            {
                if (apps.SelectedIndex < 0)
                    return;
                FormStack.Session["selectedApp"] = list[apps.SelectedIndex];
                Close();
            });
            AddButton(LR.Get("Exit"), delegate { Close(); });
        }
    }
}
