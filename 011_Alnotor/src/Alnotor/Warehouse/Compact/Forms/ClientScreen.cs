using System;
using System.Drawing;
using System.Windows.Forms;
using Alnotor.CompactForms;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Простой экран клиента: заголовок, список или поле ввода и кнопки внизу
    /// </summary>
    public class ClientScreen : FormControl
    {
        protected readonly System.Windows.Forms.Label Header = new System.Windows.Forms.Label();
        protected readonly FlowLayoutPanel Buttons = new FlowLayoutPanel();

        public ClientScreen()
        {
            Text = "ZalvaVik";
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MinimizeBox = false;
            MaximizeBox = false;
            Header.Dock = DockStyle.Top;
            Header.Height = 40;
            Header.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            Buttons.Dock = DockStyle.Bottom;
            Buttons.Height = 34;
            Buttons.FlowDirection = FlowDirection.RightToLeft;
            Controls.Add(Buttons);
            Controls.Add(Header);
        }

        protected Button AddButton(string text, EventHandler click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            Buttons.Controls.Add(button);
            return button;
        }

        protected void AddFill(Control control)
        {
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
            control.BringToFront();
        }
    }
}
