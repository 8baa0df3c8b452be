using System.Drawing;
using System.Windows.Forms;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Всплывающее сообщение, закрывающееся само
    /// </summary>
    public static class Baloon
    {
        /// <summary>
        /// Показывает сообщение об ошибке на время (мс) в любом режиме, в том числе в режиме киоска
        /// </summary>
        public static void ShowErrorAnyway(string text, int milliseconds)
        {
            Log.Write("Baloon: " + text);
            Form form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                StartPosition = FormStartPosition.CenterScreen,
                TopMost = true,
                ShowInTaskbar = false,
                Size = new Size(220, 90)
            };
            form.Controls.Add(new System.Windows.Forms.Label { Text = text, Dock = DockStyle.Fill, ForeColor = Color.DarkRed, TextAlign = ContentAlignment.MiddleCenter });
            Timer timer = new Timer { Interval = milliseconds };
            timer.Tick += delegate { timer.Dispose(); form.Close(); };
            form.Show();
            timer.Start();
        }
    }
}
