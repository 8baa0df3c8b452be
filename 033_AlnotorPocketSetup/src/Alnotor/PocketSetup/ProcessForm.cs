using System.Windows.Forms;

namespace Alnotor.PocketSetup
{
    /// <summary>
    /// Progress window of the installation: a line of text over a progress bar.
    /// </summary>
    public class ProcessForm : Form
    {
        public ProcessForm()
        {
            Label = new System.Windows.Forms.Label { Left = 12, Top = 12, Width = 360, Height = 36 };
            ProgressBar = new System.Windows.Forms.ProgressBar { Left = 12, Top = 52, Width = 360, Height = 20 };
            Controls.Add(Label);
            Controls.Add(ProgressBar);
            ClientSize = new System.Drawing.Size(384, 84);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            Text = MultiLang.TR.Translate("AQoJcg-171", "Installation");
        }

        public Label Label { get; private set; }
        public ProgressBar ProgressBar { get; private set; }
    }
}
