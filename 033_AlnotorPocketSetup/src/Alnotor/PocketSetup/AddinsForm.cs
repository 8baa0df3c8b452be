using System.IO;
using System.Windows.Forms;

namespace Alnotor.PocketSetup
{
    /// <summary>
    /// Lists the add-ins (Addins\*.xml beside the program) that the installation applies.
    /// </summary>
    public class AddinsForm : Form
    {
        public AddinsForm()
        {
            Text = MultiLang.TR.Translate("AQoJcg-173", "Add-ins");
            var list = new ListBox { Dock = DockStyle.Fill };
            var ok = new Button { Dock = DockStyle.Bottom, Text = "OK", DialogResult = DialogResult.OK };
            string dir = Path.Combine(Application.StartupPath, "Addins");
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir, "*.xml"))
                    list.Items.Add(Path.GetFileNameWithoutExtension(file));
            }
            Controls.Add(list);
            Controls.Add(ok);
            AcceptButton = ok;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
