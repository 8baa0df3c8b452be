using System;
using System.Windows.Forms;
using Alnotor.CompactForms;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Главное меню: пользователь, склад, типы документов; внизу - последний считанный штрихкод и его тип
    /// </summary>
    public class MainForm : ClientScreen
    {
        private readonly ListBox documentTypes = new ListBox();
        private readonly System.Windows.Forms.Label scanLabel = new System.Windows.Forms.Label { Dock = DockStyle.Bottom, Height = 36 };
        private BarcodeScanner scanner;

        public MainForm()
        {
            Header.Text = (MainApp.CurrentUser == null ? "" : MainApp.CurrentUser.Name) + "\r\n"
                + (MainApp.CurrentWarehouse == null ? "" : MainApp.CurrentWarehouse.Name);
            foreach (DocumentType type in DocumentStorage.Descriptions)
                documentTypes.Items.Add(type.Name);
            AddFill(documentTypes);
            Controls.Add(scanLabel);
            AddButton(LR.Get("Exit"), delegate { FormStack.Session["EndApp"] = true; Close(); });
            AddButton(LR.Get("Change user"), delegate { Close(); });
        }

        /// <summary>
        /// Последний считанный штрихкод: текст и тип
        /// </summary>
        public BarcodeScannedEventArgs LastScan { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            MobileComputer device = CommonDevice.Current;
            scanner = device == null ? null : device.Scanner;
            scanLabel.Text = device == null ? LR.Get("No device") : device.GetType().Name;
            if (scanner != null)
            {
                scanner.Scanned += Scanner_Scanned;
                scanner.TurnOn();
            }
        }

        private void Scanner_Scanned(object sender, BarcodeScannedEventArgs e)
        {
            BeginInvoke(new System.Action(() =>
            {
                LastScan = e;
                scanLabel.Text = e.Barcode + " (" + e.Type + ")";
                Log.Write("Scanned " + scanLabel.Text);
                if (scanner != null && !scanner.IsTurnedOn)
                    scanner.TurnOn();
            }));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (scanner != null)
            {
                scanner.Scanned -= Scanner_Scanned;
                scanner.TurnOff();
            }
            base.OnFormClosed(e);
        }
    }
}
