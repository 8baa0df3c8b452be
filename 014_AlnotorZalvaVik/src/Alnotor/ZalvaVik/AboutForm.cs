using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// О программе: название и версия утилиты
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            Text = MultiLang.TR.Translate("AUzvWw-45", "Excel and CSV exchange utility");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 110);
            var label = new Label
            {
                Text = Text + "\r\n" + Assembly.GetEntryAssembly()?.GetName().Version,
                Location = new Point(12, 12),
                Size = new Size(296, 50)
            };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(233, 75) };
            Controls.Add(label);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
