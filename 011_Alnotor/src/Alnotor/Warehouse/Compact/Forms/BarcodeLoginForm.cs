using System;
using System.Windows.Forms;
using Alnotor.CompactForms;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Вход по штрихкоду пользователя: сканером или вводом; кнопка "Password" - вход по паролю (LoginForm)
    /// </summary>
    public class BarcodeLoginForm : ClientScreen
    {
        private readonly TextBox barcodeBox = new TextBox();
        private readonly System.Windows.Forms.Label message = new System.Windows.Forms.Label();
        private BarcodeScanner scanner;

        /// <summary>
        /// Экран закрыт входом пользователя (а не отказом)
        /// </summary>
        public static bool CloseBarcodeLoginForm { get; set; }

        public BarcodeLoginForm()
        {
            CloseBarcodeLoginForm = false;
            Header.Text = LR.Get("Scan your user barcode");
            message.Dock = DockStyle.Top;
            Controls.Add(message);
            barcodeBox.Dock = DockStyle.Top;
            barcodeBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) TryLogin(barcodeBox.Text); };
            Controls.Add(barcodeBox);
            barcodeBox.BringToFront();
            AddButton(LR.Get("OK"), delegate { TryLogin(barcodeBox.Text); });
            AddButton(LR.Get("Password"), delegate { FormStack.Session["currentUser"] = null; Hide(); FormStack.Show(typeof(LoginForm)); Close(); });
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            MobileComputer device = CommonDevice.Current;
            scanner = device == null ? null : device.Scanner;
            if (scanner != null)
            {
                scanner.Scanned += Scanner_Scanned;
                scanner.TurnOn();
            }
        }

        private void Scanner_Scanned(object sender, BarcodeScannedEventArgs e)
        {
            BeginInvoke(new System.Action(() => TryLogin(e.Barcode)));
        }

        private void TryLogin(string barcode)
        {
            User user = Environment.Users.FindByBarcode(barcode);
            if (user == null)
            {
                message.Text = LR.Get("Unknown user barcode");
                if (scanner != null)
                    scanner.TurnOn();
                return;
            }
            FormStack.Session["currentUser"] = user;
            CloseBarcodeLoginForm = true;
            Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (scanner != null)
                scanner.Scanned -= Scanner_Scanned;
            base.OnFormClosed(e);
        }
    }
}
