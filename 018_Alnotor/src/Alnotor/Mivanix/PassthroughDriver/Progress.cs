using System;
using System.Windows.Forms;

namespace Alnotor.Mivanix.PassthroughDriver
{
    public partial class Progress : Form
    {
        private object syncRoot = new object();
        private bool stopIt;
        public Progress()
        {
            InitializeComponent();
            Visible = false;
        }

        /// <summary>
        /// Callable from any thread: off the UI thread the call is re-posted with BeginInvoke and
        /// returns at once. The literal text "null" is ignored. DoEvents lets the label repaint
        /// while the caller keeps the UI thread busy.
        /// </summary>
        public void showInfo(string text)
        {
            if (text == "null") return;
            if (InvokeRequired)
            {
                BeginInvoke(
                    (Action<string>) ((t) =>
                                          {
                                              showInfo(t);
                                          }), text);
            }
            else
            {
                Visible = true;
                label1.Text = text;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Disables both buttons, so neither stopping nor hiding can be requested after this.
        /// </summary>
        internal void CancelOff()
        {
            if (InvokeRequired)
            {
                BeginInvoke(
                    (Action) (() =>
                                  {
                                      CancelOff();

                                  }));
            }
            else
            {
                button1.Enabled = false;
                button2.Enabled = false;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Locked so that a read from another thread sees the value set by the button handler.
        /// </summary>
        public bool StopIt
        {
            get
            {
                lock (syncRoot)
                {
                    return stopIt;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    stopIt = value;
                }
            }
        }

        /// <summary>
        /// Only raises the flag; stopping is up to whoever polls StopIt.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            StopIt = true;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            Hide();
        }
    }
}
