using System;
using System.Windows.Forms;

namespace Alnotor.PocketSetup
{
    /// <summary>
    /// Progress window of the Android installation, with a Cancel button that raises
    /// ProcessCanceled.
    /// </summary>
    public class ProcessFormAdb : ProcessForm
    {
        public event EventHandler ProcessCanceled;

        public ProcessFormAdb()
        {
            ButtonCancel = new Button { Left = 297, Top = 80, Width = 75, Text = MultiLang.TR.Translate("AQoJcg-172", "Cancel") };
            ButtonCancel.Click += (s, e) =>
            {
                var ev = ProcessCanceled;
                if (ev != null)
                    ev(this, EventArgs.Empty);
            };
            Controls.Add(ButtonCancel);
            ClientSize = new System.Drawing.Size(384, 114);
        }

        public Button ButtonCancel { get; private set; }
    }
}
