/*
 * Shows one Windows certificate store as a list and carries out actions on its certificates: view,
 * import, delete, export to PFX, renewal requests, and a context menu of the places a certificate
 * is used. Populate opens the chosen store read-only, builds one row per certificate through
 * CreateListItem and CreateCellTextItems, and keeps a CertItemData in each row's Tag. The row's
 * thumbprint is then the key that the selection, lookups and actions use to find the certificate
 * again. Toolbar buttons and menu items share the same handlers, and UpdateTbButtons enables them
 * from the current selection. Virtual hooks let derived controls change the columns, the commands
 * and the actions, and events ask other store views to reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace Alnotor.Common.SSL.SSLConfig
{
    public class CertStoreControl : UserControl
    {
        /// <summary>
        /// Records one place a certificate is bound: the application, the IP address and port, and
        /// the certificate's common name used to build a link.
        /// </summary>
        internal class CertUsageItem
        {
            internal Guid appID;
            internal string appUiName;
            internal ushort port;
            internal string certCN;
            internal bool isUwsApp;
            internal IPAddress ipAddress;
            /// <summary>
            /// New entries start as non-UWS with the display name "App", so UpdateCertUsageMenu
            /// shows them as plain link text until a caller sets isUwsApp.
            /// </summary>
            public CertUsageItem(Guid appID, IPAddress ipAddress, ushort port, string certCN)
            {
                this.appID = appID;
                this.ipAddress = ipAddress;
                this.port = port;
                this.certCN = certCN;
                this.isUwsApp = false;
                this.appUiName = "App";
            }

            public string GetNavLink()
            {
                string cn = ipAddress.Equals(IPAddress.Any) ? certCN : SslConfigItem.IpAddressToString(ipAddress);
                return string.Format("https://{0}:{1}/", cn, port);
            }
        }

        /// <summary>
        /// Per-row data stored in ListViewItem.Tag. certHash is the thumbprint that every lookup in
        /// this control matches against.
        /// </summary>
        internal class CertItemData
        {
            internal string certHash;
            internal bool privateKeyExportable;
            internal List<CertUsageItem> certUsage;

            /// <summary>
            /// The usage list is created on the first add, so a null certUsage means no usage is
            /// recorded. CanAddCertUsageContextMenuItems checks for that null.
            /// </summary>
            public void AddUsageItem(CertUsageItem certUsageItem)
            {
                if (certUsage == null)
                {
                    certUsage = new List<CertUsageItem>();
                }

                certUsage.Add(certUsageItem);
            }
        }

        /// <summary>
        /// The last context-menu item that comes from the designer. Items after it are added on
        /// each menu opening and removed on the next one.
        /// </summary>
        private ToolStripItem lastStaticContextMenuItem;

        private IContainer components;

        protected ToolStripButton addCertTbButton;

        protected ToolStripButton refreshTbButton;

        protected ToolStripButton viewCertTbButton;

        protected ToolStripButton certDeleteTbButton;

        public ListView certStoreListView;

        protected ColumnHeader CNcolumnHeader;
        protected ColumnHeader signerByColumnHeader;
        protected ColumnHeader expirationDateColumnHeader;
        private ToolStripSeparator toolStripSeparator1;
        public ToolStrip certStoreToolStrip;
        protected ToolTip toolTipControl;
        protected ImageList smallIconsImageList;
        protected ImageList largeIconsImageList;
        protected ToolStripButton exportCertTsButton;
        protected ToolStripButton mergeSignedCertTsButton;
        protected OpenFileDialog importCertFileDialog;
        private ColumnHeader keySizeColumnHeader;
        private ColumnHeader keyExportableColumnHeader;
        private ColumnHeader certHashColumnHeader;
        protected ToolStripButton renewCsrTsButton;
        protected ColumnHeader daysToExpireColumnHeader;
        protected ColumnHeader pubKeyHashColumnHeader;
        protected ColumnHeader usedByColumnHeader;
        protected ToolStripMenuItem viewCertMenuItem;
        protected ToolStripMenuItem addCertMenuItem;
        protected ToolStripMenuItem mergeCertMenuItem;
        protected ToolStripMenuItem renewCertMenuItem;
        protected ToolStripMenuItem exportCertMenuItem;
        protected ToolStripMenuItem deleteCertMenuItem;
        protected ToolStripSeparator toolStripSeparator2;
        protected ToolStripMenuItem refreshMenuItem;
        protected ContextMenuStrip contextMenuStrip;

        /// <summary>
        /// Commands that only make sense with a certificate selected. UpdateTbButtons enables or
        /// disables all of them together.
        /// </summary>
        private List<ToolStripItem> selectedCertCommands = new List<ToolStripItem>();

        /// <summary>
        /// Commands a derived control marks as not applicable. The constructor hides them once, and
        /// nothing here shows them again.
        /// </summary>
        private List<ToolStripItem> hiddenCertCommands = new List<ToolStripItem>();

        public delegate void StoreViewRefreshHandler(string selectedCertHash);
        /// <summary>
        /// Handlers receive a thumbprint to select after they reload. Passing null to the Trigger
        /// methods substitutes the current selection.
        /// </summary>
        public event StoreViewRefreshHandler RequestStoreViewNeedsRefresh;
        public event StoreViewRefreshHandler MainStoreViewNeedsRefresh;

        /// <summary>
        /// Will be triggered on the UI thread
        /// </summary>
        public event EventHandler SelectedCertChanged;

        /// <summary>
        /// Names accepted by the StoreName setter. The check uses Array.IndexOf, so it is
        /// case-sensitive and "my" is rejected.
        /// </summary>
        private static string[] supportedStoreNames = new string[]
        {
            "MY",
            "REQUEST",
            "ROOT"
        };

        private string storeName = "MY";

        [DefaultValue(StoreLocation.LocalMachine)]
        public StoreLocation StoreScope { get; set; } = StoreLocation.LocalMachine;

        [DefaultValue("MY")]
        public string StoreName
        {
            get
            {
                return this.storeName;
            }
            // Throws for null or for any name not in supportedStoreNames. Setting the name does
            // not reload the list; Populate must be called to show the new store.
            set
            {
                if (value == null || Array.IndexOf(supportedStoreNames, value) < 0)
                {
                    throw new Exception(string.Format(MultiLang.TR.Translate("AkOe3Q-258", "Store name \"{0}\" is not supported."), value));
                }

                if (this.storeName != value)
                {
                    this.storeName = value;
                }
            }
        }

        [DefaultValue(false)]
        public bool ShowCertsWithNoPrivateKey { get; set; } = false;

        /// <summary>
        /// MultiSelect is off, so the first selected item is the only one. Returns null when
        /// nothing is selected.
        /// </summary>
        public ListViewItem SelectedItem
        {
            get
            {
                if (certStoreListView.SelectedItems.Count > 0)
                {
                    return certStoreListView.SelectedItems[0];
                }

                return null;
            }
        }

        public string SelectedCertHash
        {
            get
            {
                ListViewItem selectedItem = this.SelectedItem;
                if (selectedItem != null)
                {
                    return GetItemData(selectedItem).certHash;
                }
                return null;
            }
            // A null, empty or unknown hash leaves the selection unchanged. Otherwise the
            // selection is cleared first, so exactly one row ends up selected.
            set
            {
                int idx = GetItemIndexByCertHash(value);
                if (idx >= 0)
                {
                    this.certStoreListView.SelectedIndices.Clear();
                    this.certStoreListView.SelectedIndices.Add(idx);
                }
            }
        }

        public CertStoreControl()
        {
            // The designer must run first, because the hooks below and the capture of the last
            // menu item read the fields it creates.
            this.InitializeComponent();

            // These are virtual calls made from the base constructor, so a derived override runs
            // before the derived constructor body.
            this.PopulateUnapplicableCommands(this.hiddenCertCommands);
            this.PopulateSelectedCertCommands(this.selectedCertCommands);

            foreach (var btn in this.hiddenCertCommands)
            {
                btn.Visible = false;
            }

            // After InitializeComponent this is refreshMenuItem. contextMenuStrip_Opening trims
            // every item after it.
            this.lastStaticContextMenuItem = this.contextMenuStrip.Items[this.contextMenuStrip.Items.Count - 1];
        }

        /// <summary>
        /// Hook for derived controls to list commands that do not apply to them. The base adds
        /// none, so no command is hidden.
        /// </summary>
        protected virtual void PopulateUnapplicableCommands(List<ToolStripItem> list)
        {
        }

        protected X509Store GetStore(bool readOnlyMode)
        {
            return X509CertHelper.GetStore(StoreName, StoreScope, readOnlyMode);
        }

        /// <summary>
        /// Every row built by CreateListItem carries a CertItemData. A row with another kind of Tag
        /// makes this cast throw.
        /// </summary>
        internal static CertItemData GetItemData(ListViewItem item)
        {
            return (CertItemData)item.Tag;
        }

        /// <summary>
        /// Rebuilds the list from the store. The hash to reselect is taken before Items.Clear,
        /// because clearing the list loses the selection. An explicit forceSelectionCertHash wins
        /// over the current selection.
        /// </summary>
        public virtual void Populate(string forceSelectionCertHash = null)
        {
            if (this.certStoreListView == null)
            {
                return;
            }

            string selectCertHash = string.IsNullOrEmpty(forceSelectionCertHash) ? SelectedCertHash : forceSelectionCertHash;

            this.certStoreListView.Items.Clear();

            X509Store store = GetStore(true);
            if (store != null)
            {
                try
                {
                    var certs = store.Certificates;
                    int itemIdx = 0;
                    foreach (X509Certificate2 storedCert in certs)
                    {
                        // Certificates without a private key are skipped unless
                        // ShowCertsWithNoPrivateKey is set.
                        X509Certificate2 cert = X509CertHelper.WithStoredKey(storedCert);
                        if (!(ShowCertsWithNoPrivateKey || cert.HasPrivateKey))
                        {
                            continue;
                        }

                        ListViewItem item = CreateListItem(cert);
                        this.certStoreListView.Items.Add(item);
                        if (!string.IsNullOrEmpty(selectCertHash))
                        {
                            CertItemData certRec = GetItemData(item);
                            if (selectCertHash == certRec.certHash)
                            {
                                // itemIdx counts only the rows added to the list, not skipped
                                // certificates, so it stays equal to the row's index in the
                                // ListView.
                                this.certStoreListView.SelectedIndices.Add(itemIdx);
                            }
                        }

                        itemIdx++;
                        // Releases the certificate's resources once its row has been built. The
                        // row keeps only strings and the CertItemData.
                        cert.Reset();
                    }
                }
                finally
                {
                    // The store opened above is closed even if building a row throws.
                    if (store != null)
                    {
                        store.Close();
                    }
                }
            }

            // If the remembered certificate is gone, for example after a delete, the first row is
            // selected so the commands stay usable.
            if (this.certStoreListView.SelectedIndices.Count == 0 && certStoreListView.Items.Count > 0)
            {
                this.certStoreListView.SelectedIndices.Add(0);
            }

            this.UpdateTbButtons();
        }

        /// <summary>
        /// Reads the HTTP.SYS SSL bindings once for each certificate and passes them to
        /// CreateCellTextItems. The base CreateCellTextItems does not use them.
        /// </summary>
        protected virtual ListViewItem CreateListItem(X509Certificate2 cert)
        {
            var sslItems = SslConfigItem.LoadHttpSysSSLInfo();

            ListViewItem item = new ListViewItem();

            CertItemData certSum = new CertItemData()
            {
                certHash = cert.GetCertHashString()
            };
            item.Tag = certSum;

            int? daysToExpire = null;
            // The first cell becomes the row's main text, and the rest become subitems in column
            // order.
            List<string> cellTextItems = CreateCellTextItems(item, cert, out daysToExpire, sslItems.Values);

            item.Text = cellTextItems[0];
            item.SubItems.AddRange(cellTextItems.GetRange(1, cellTextItems.Count - 1).ToArray());

            item.ImageIndex = 0;

            // With ColorMarkExpiration on, a null day count gives a light pink row and fewer than
            // 60 days gives yellow. The base CreateCellTextItems always leaves daysToExpire null.
            if (ColorMarkExpiration())
            {
                if (daysToExpire == null)
                {
                    item.BackColor = Color.LightPink;
                }
                else if (daysToExpire < 60)
                {
                    item.BackColor = Color.Yellow;
                }
            }

            return item;
        }

        protected virtual bool ColorMarkExpiration()
        {
            return true;
        }

        /// <summary>
        /// Returns the index of the row's last cell. For the five cells built by the base
        /// CreateCellTextItems, SubItems.Count is 5 and this returns 4.
        /// </summary>
        protected static int GetExportablePkeyTagIndex(ListViewItem item)
        {
            return item.SubItems.Count - 1;
        }

        /// <summary>
        /// Returns false for a null row, so UpdateTbButtons can pass SelectedItem without a check.
        /// </summary>
        protected static bool ItemHasExportablePKey(ListViewItem item)
        {
            return item != null && GetItemData(item).privateKeyExportable;
        }

        /// <summary>
        /// Fills in privateKeyExportable in the row's CertItemData as a side effect, so
        /// CreateListItem must set Tag before calling this. The cells are the CN, the key size, the
        /// exportable label, the public key hash and the thumbprint.
        /// </summary>
        protected virtual List<string> CreateCellTextItems(ListViewItem item, X509Certificate2 cert, out int? daysToExpire, ICollection<SslConfigItem> sslItems)
        {
            RSACryptoServiceProvider privateKey = null;
            privateKey = X509CertHelper.GetPrivateKeyAsync(cert, 100);

            daysToExpire = null;

            CertItemData itemData = GetItemData(item);

            itemData.privateKeyExportable = X509CertHelper.IsKeyExportable(privateKey);

            string keySize;
            if (privateKey == null)
            {
                // A null key from GetPrivateKeyAsync shows as "Inaccessible" in the key size cell.
                keySize = MultiLang.TR.Translate("AkOe4g-259", "Inaccessible");
            }
            else
            {
                keySize = privateKey.KeySize.ToString();
            }

            // The third cell answers the "PKey Secure" column, so an exportable key reads "No,
            // Exportable".
            List<string> cellTextItems = new List<string>(new string[]{
                X509CertHelper.GetCNValue(cert.Subject),
                keySize,
                itemData.privateKeyExportable ? MultiLang.TR.Translate("AkOe5w-260", "No, Exportable") : MultiLang.TR.Translate("AkOe6Q-261", "Yes"),
                X509CertHelper.GetCertPublicKeyHash(cert),
                cert.GetCertHashString()
                });
            return cellTextItems;
        }


        /// <summary>
        /// Linear scan that returns the first row with an exactly equal thumbprint. Returns -1 for
        /// a null or empty hash or when no row matches.
        /// </summary>
        public int GetItemIndexByCertHash(string certHash)
        {
            if (!string.IsNullOrEmpty(certHash))
            {
                for (int i = 0; i < this.certStoreListView.Items.Count; i++)
                {
                    var item = this.certStoreListView.Items[i];
                    var data = GetItemData(item);
                    if (data.certHash == certHash)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        public ListViewItem GetItemByCertHash(string certHash)
        {
            var idx = GetItemIndexByCertHash(certHash);
            if (idx >= 0)
            {
                return this.certStoreListView.Items[idx];
            } 
            return null;
        }

        /// <summary>
        /// The caller owns the returned store and must close or dispose it. Returns null and a null
        /// certificate when nothing is selected.
        /// </summary>
        public X509Store GetSelectedCert(out X509Certificate2 selectedCert)
        {
            selectedCert = null;

            if (SelectedItem == null)
            {
                return null;
            }

            return X509CertHelper.FindCertByHash(this.storeName, StoreScope, out selectedCert, SelectedCertHash);
        }

        /// <summary>
        /// Disposes the store before returning and hands back only the certificate found by the
        /// lookup.
        /// </summary>
        public X509Certificate2 GetSelectedCert()
        {
            X509Certificate2 res;
            using (var store = GetSelectedCert(out res))
            {
                return res;
            }
        }

        public void DisplaySelectedCert()
        {
            if (SelectedItem == null)
            {
                return;
            }

            // A false result means the thumbprint is no longer in the store, for example because
            // another tool removed it after the last Populate.
            if (!DisplayCert(StoreName, StoreScope, SelectedCertHash))
            {
                string msg = string.Format(MultiLang.TR.Translate("AmmqtA-495", "Certificate with thumbprint {0} was not found.It may have been deleted."), SelectedCertHash);
                _ = MessageBox.Show(this, msg, MultiLang.TR.Translate("AkOtkQ-276", "Cert not found"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Shows the certificate dialog owned by this control's window handle. Returns false only
        /// for a null certificate.
        /// </summary>
        protected bool DisplayCert(X509Certificate2 certToDisplay)
        {
            if (certToDisplay == null)
            {
                return false;
            }

            X509Certificate2UI.DisplayCertificate(certToDisplay, Handle);
            return true;
        }

        protected bool DisplayCert(string storeName, StoreLocation storeScope, string certHash)
        {
            X509Certificate2 certToDisplay;
            // The store is disposed once the dialog call returns.
            using (var store = X509CertHelper.FindCertByHash(storeName, storeScope, out certToDisplay, certHash))
            {
                return DisplayCert(certToDisplay);
            }
        }

        /// <summary>
        /// Derived controls can override this to change which commands depend on a selection. The
        /// base lists the view, delete, export and renew commands, both the toolbar buttons and the
        /// menu items.
        /// </summary>
        protected virtual void PopulateSelectedCertCommands(List<ToolStripItem> selectedCertCommands)
        {
            selectedCertCommands.AddRange(new ToolStripItem[]
            { 
                this.viewCertTbButton,                 
                this.certDeleteTbButton,
                this.exportCertTsButton,
                this.renewCsrTsButton,
                this.viewCertMenuItem,
                this.deleteCertMenuItem,
                this.exportCertMenuItem,
                this.renewCertMenuItem,
            });
        }

        protected virtual void UpdateTbButtons()
        {
            // Selection sets the state of every command first. The export check below then
            // overrides the two export commands, so the two steps must stay in this order.
            bool certIsSelected = SelectedItem != null;
            foreach (var btn in this.selectedCertCommands)
            {
                btn.Enabled = certIsSelected;
            }

            if (!ItemHasExportablePKey(SelectedItem))
            {
                exportCertMenuItem.Enabled = exportCertTsButton.Enabled = false;
            }
        }

        /// <summary>
        /// Raised from the ListView event, which runs on the UI thread as the SelectedCertChanged
        /// summary states.
        /// </summary>
        private void certStoreListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateTbButtons();
            FireSelectedCertChanged();
        }

        private void FireSelectedCertChanged()
        {
            if (this.SelectedCertChanged != null)
            {
                this.SelectedCertChanged(this, EventArgs.Empty);
            }
        }

        private void refreshTbButton_Click(object sender, EventArgs e)
        {
            Populate();
        }

        private void viewCertTbButton_Click(object sender, EventArgs e)
        {
            DisplaySelectedCert();
        }

        /// <summary>
        /// Hit-tests the double-click position, so double-clicking empty space does nothing.
        /// </summary>
        private void certStoreListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var item = this.certStoreListView.GetItemAt(e.X, e.Y);
            if (item != null)
            {
                OnItemDoubleClicked(item);
            }
        }

        protected virtual void OnItemDoubleClicked(ListViewItem clickedItem)
        {
           DisplaySelectedCert();
        }

        private void addCertTbButton_Click(object sender, EventArgs e)
        {
            OnAddCertClicked();
        }

        protected virtual void OnAddCertClicked()
        {
            ImportCertificate();
        }

        /// <summary>
        /// After a successful import the list reloads and selects the imported certificate. If the
        /// wizard gives no certificate, the current selection is kept instead.
        /// </summary>
        public void ImportCertificate()
        {
            ImportCertWizard wiz = new ImportCertWizard(true, true);
            if (DialogResult.OK == wiz.ShowDialog(this))
            { 
                Populate(wiz.importedCert?.GetCertHashString());
            }
        }

        protected void ShowNotImplementedMsg()
        {
            _ = MessageBox.Show(this, MultiLang.TR.Translate("AmmquQ-496", "Not Implemented"), MultiLang.TR.Translate("Ammr5g-516", "TBD"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
                                                                   
        /// <summary>
        /// True when Ctrl, Shift or Alt is held.
        /// </summary>
        private static bool IsKeyModified(KeyEventArgs e)
        {
            return e.Control || e.Shift || e.Alt;
        }

        private void certDeleteTbButton_Click(object sender, EventArgs e)
        {
            OnDeletecertClicked();
        }

        protected bool AreYouSure(string format, params object[] args)
        {
            return Confirm(this, null, format, args);
        }

        protected bool Confirm(string title, string format, params object[] args)
        {
            return Confirm(this, title, format, args);
        }

        /// <summary>
        /// The message goes through string.Format even when args is empty, so literal braces in a
        /// format string would throw FormatException. A null or empty title is replaced by the
        /// default question title.
        /// </summary>
        public static bool Confirm(IWin32Window parent, string title, string format, params object[] args)
        {
            if (string.IsNullOrEmpty(title))
            {
                title = MultiLang.TR.Translate("Ammr6g-517", "Are you shure?");
            }
            string msg = string.Format(format, args);
            var answr = MessageBox.Show(parent, msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            return answr == DialogResult.Yes;
        }

        /// <summary>
        /// The lookup passes a trailing false, unlike the other FindCertByHash calls, because
        /// Remove needs the store open for changes. If the user declines, the method returns early
        /// but the finally block still closes the store.
        /// </summary>
        protected virtual void OnDeletecertClicked()
        {
            X509Store store = null;
            try
            {
                X509Certificate2 certToDel;
                store = X509CertHelper.FindCertByHash(this.storeName, StoreScope, out certToDel, SelectedCertHash, false);
                if (certToDel != null)
                {
                    if (!this.AreYouSure(MultiLang.TR.Translate("Ammr6g-518", "Delete certificate for {0}?"), X509CertHelper.GetCNValue(certToDel.Subject)))
                    {
                        return;
                    }
                    store.Remove(certToDel);
                }
            }
            finally
            {
                if (store != null)
                {
                    store.Close();
                }
            }

            // Reloads even when no certificate was found, so a row whose certificate is already
            // gone disappears. Populate then selects another row, and listeners are told.
            this.Populate();
            FireSelectedCertChanged();
        }

        private void mergeSignedCertTsButton_Click(object sender, EventArgs e)
        {
            OnMergeCsrClicked();
        }

        protected virtual void OnMergeCsrClicked()
        {
            ShowNotImplementedMsg();
        }

        private void exportCertTsButton_Click(object sender, EventArgs e)
        {
            OnExportCertClicked();
        }

        /// <summary>
        /// The export always reads from the MY store in StoreScope, whatever StoreName is set to.
        /// Without a certHash it exports the selected certificate.
        /// </summary>
        protected virtual bool OnExportCertClicked(string certHash = null)
        {
            ExportCertDialog dialog = new ExportCertDialog();
            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return false;
            }

            string pfxFile = dialog.certPathTextBox.Text;
            if (string.IsNullOrEmpty(certHash))
            {
                certHash = this.SelectedCertHash;
            }

            try
            {
                try
                {
                    X509CertHelper.ExportCertToFile("MY", StoreScope, certHash, pfxFile, X509ContentType.Pfx, dialog.Password);
                }
                catch (Exception ex)
                {
                    string msg = string.Format(MultiLang.TR.Translate("Ammr7A-519", "Failed to export certificate due to:{0}"), ex);
                    _ = MessageBox.Show(this, msg, MultiLang.TR.Translate("AmmpeA-466", "Ooops!"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }

                // If the user declines making the key non-exportable, the method returns false
                // even though the file was written.
                if (!this.AreYouSure(MultiLang.TR.Translate("Ammr9g-520", "Export was successful.\r\n\r\nSince you have backed up certificate's private key to a file,\r\nwould you like to secure certificate's private key in the store\r\nby making it non-exportable?")))
                {
                    return false;
                }

                // The store copy is replaced from the PFX just written. A failed reimport only
                // shows a message; the main view is still refreshed and the method returns true.
                if (!X509CertHelper.ReimportCertToLocalMachineStoreFromFileAsNonExportable(pfxFile, dialog.Password))
                {
                    _ = MessageBox.Show(this, MultiLang.TR.Translate("Ammr9g-521", "Failed to reimport certificate, most likely due to certificate file being removed."), MultiLang.TR.Translate("AmmpeA-466", "Ooops!"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                TriggerMainStoreViewRefresh(certHash);
            }
            catch (Exception ex)
            {
                string msg = string.Format(MultiLang.TR.Translate("Ammr9w-522", "Failed to reimport certificate due to:{0}"), ex);
                _ = MessageBox.Show(this, msg, MultiLang.TR.Translate("AmmpeA-466", "Ooops!"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            finally
            {
                // The dialog's password is cleared on every path that passes the first dialog
                // check, including the early returns above.
                dialog.Password = string.Empty;
            }

            return true;
        }

        private void renewCsrTsButton_Click(object sender, EventArgs e)
        {
            RenewSelectedCert();
        }

        protected void TriggerMainStoreViewRefresh(string certHash = null)
        {
            if (MainStoreViewNeedsRefresh != null)
            {
                this.MainStoreViewNeedsRefresh(certHash == null?this.SelectedCertHash : certHash);
            }
        }

        protected void TriggerRequestStoreViewRefresh(string certHash = null)
        {
            if (this.RequestStoreViewNeedsRefresh  != null)
            {
                this.RequestStoreViewNeedsRefresh (certHash==null?this.SelectedCertHash : certHash);
            }
        }

        /// <summary>
        /// The new request's thumbprint is sent to the request view before PersistCsr opens, so
        /// that list already shows the pending request while the user saves it. Any failure,
        /// including a null csrCert, is reported using only the exception message.
        /// </summary>
        protected virtual void RenewSelectedCert()
        {
            string csr;
            X509Certificate2 csrCert;
            try
            {
                csr = CSR.IssueRenewalCSR(storeName, SelectedCertHash, out csrCert);
                TriggerRequestStoreViewRefresh(csrCert.GetCertHashString());
                PersistCsr(csr, csrCert);
            }
            catch (Exception ex)
            {
                string msg = string.Format(MultiLang.TR.Translate("Ammr-w-523", "Failed to create renewal certificate signing request due to:{0}"), ex.Message);
                _ = MessageBox.Show(this, msg, MultiLang.TR.Translate("AmmpeA-466", "Ooops!"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        protected void PersistCsr(string csr, X509Certificate2 csrCert)
        {
            var displayDialog = new PersistCsrDialog(csr);
            // Removal is offered only when the dialog was not closed with OK and the request was
            // not saved. Either of those alone keeps the request in the REQUEST store.
            if (DialogResult.OK != displayDialog.ShowDialog(this) && !displayDialog.Saved)
            {
                if (AreYouSure(MultiLang.TR.Translate("Ammr_Q-524", "Since you didn't seem to have used newly-generated certificate request, would you like to remove it from the pending request store?")))
                {
                    X509CertHelper.DeleteCertificate("REQUEST", StoreScope, csrCert);
                    TriggerRequestStoreViewRefresh(null);
                }
            }
        }

        /// <summary>
        /// Returns false while the parent form is modal or nothing is selected. Otherwise it
        /// returns true only when the selected row has at least one recorded usage.
        /// </summary>
        protected virtual bool CanAddCertUsageContextMenuItems()
        {
            if (this.ParentForm.Modal || SelectedItem == null)
            {
                return false;
            }

            var sel = GetItemData(SelectedItem);
            return sel.certUsage != null && sel.certUsage.Count > 0;
        }

        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Removes every item added on earlier openings, so the menu does not collect more than
            // one "Used By" submenu.
            while (!ReferenceEquals(contextMenuStrip.Items[contextMenuStrip.Items.Count - 1], lastStaticContextMenuItem))
            {
                contextMenuStrip.Items.RemoveAt(contextMenuStrip.Items.Count - 1);
            }

            if (CanAddCertUsageContextMenuItems())
            {
                var sel = GetItemData(SelectedItem);

                contextMenuStrip.Items.Add(new ToolStripSeparator());
                ToolStripMenuItem dropLink = new ToolStripMenuItem(MultiLang.TR.Translate("Ammr_w-525", "Certificate &Used By"));
                contextMenuStrip.Items.Add(dropLink);
                this.UpdateCertUsageMenu(dropLink.DropDownItems, sel.certUsage);
            }
        }

        /// <summary>
        /// Non-UWS usages are added as plain text links from GetNavLink. UWS apps are added as
        /// "Name (Port N)" items that carry the application ID in Tag for the click handler.
        /// </summary>
        internal void UpdateCertUsageMenu(ToolStripItemCollection itemBag, List<CertUsageItem> certUsage)
        {
            foreach (var usageItem in certUsage)
            {
                if (!usageItem.isUwsApp)
                {
                    itemBag.Add(usageItem.GetNavLink());
                    continue;
                }

                ToolStripMenuItem itm = new ToolStripMenuItem(string.Format("{0} (Port {1})", usageItem.appUiName, usageItem.port))
                {
                    Tag = usageItem.appID
                };
                itm.Click += new EventHandler(uwsAppSelectItem_Click);
                itemBag.Add(itm);
            }
        }

        private void uwsAppSelectItem_Click(object sender, EventArgs e)
        {
            _ = (Guid)((ToolStripMenuItem)sender).Tag;
        }

        /// <summary>
        /// The components container owns the context menu, image lists and tooltip, so disposing it
        /// releases them along with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer-built layout. Column order in Columns sets the subitem index each cell fills,
        /// while DisplayIndex only changes where a column appears on screen; for example, "Used By"
        /// is fifth in Columns and shown third. The context menu's last designer item must stay
        /// refreshMenuItem, because the constructor captures it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CertStoreControl));
            this.certStoreListView = new System.Windows.Forms.ListView();
            this.CNcolumnHeader = new System.Windows.Forms.ColumnHeader();
            this.daysToExpireColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.signerByColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.expirationDateColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.keySizeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.keyExportableColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.pubKeyHashColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.certHashColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.usedByColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.viewCertMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addCertMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mergeCertMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renewCertMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportCertMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.largeIconsImageList = new System.Windows.Forms.ImageList(this.components);
            this.smallIconsImageList = new System.Windows.Forms.ImageList(this.components);
            this.toolTipControl = new System.Windows.Forms.ToolTip(this.components);
            this.certStoreToolStrip = new System.Windows.Forms.ToolStrip();
            this.certDeleteTbButton = new System.Windows.Forms.ToolStripButton();
            this.exportCertTsButton = new System.Windows.Forms.ToolStripButton();
            this.viewCertTbButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.renewCsrTsButton = new System.Windows.Forms.ToolStripButton();
            this.mergeSignedCertTsButton = new System.Windows.Forms.ToolStripButton();
            this.addCertTbButton = new System.Windows.Forms.ToolStripButton();
            this.refreshTbButton = new System.Windows.Forms.ToolStripButton();
            this.importCertFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.deleteCertMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.refreshMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.certStoreToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // certStoreListView
            // 
            this.certStoreListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.certStoreListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.CNcolumnHeader,
            this.daysToExpireColumnHeader,
            this.signerByColumnHeader,
            this.expirationDateColumnHeader,
            this.keySizeColumnHeader,
            this.keyExportableColumnHeader,
            this.pubKeyHashColumnHeader,
            this.certHashColumnHeader,
            this.usedByColumnHeader});
            this.certStoreListView.ContextMenuStrip = this.contextMenuStrip;
            this.certStoreListView.FullRowSelect = true;
            this.certStoreListView.HideSelection = false;
            this.certStoreListView.LargeImageList = this.largeIconsImageList;
            this.certStoreListView.Location = new System.Drawing.Point(4, 28);
            this.certStoreListView.MultiSelect = false;
            this.certStoreListView.Name = "certStoreListView";
            this.certStoreListView.Size = new System.Drawing.Size(495, 211);
            this.certStoreListView.SmallImageList = this.smallIconsImageList;
            this.certStoreListView.TabIndex = 0;
            this.certStoreListView.UseCompatibleStateImageBehavior = false;
            this.certStoreListView.View = System.Windows.Forms.View.Details;
            this.certStoreListView.SelectedIndexChanged += new System.EventHandler(this.certStoreListView_SelectedIndexChanged);
            this.certStoreListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.certStoreListView_MouseDoubleClick);
            // 
            // CNcolumnHeader
            // 
            this.CNcolumnHeader.Text = "Identity";
            this.CNcolumnHeader.Width = 180;
            // 
            // daysToExpireColumnHeader
            // 
            this.daysToExpireColumnHeader.Text = "Days to Expire";
            this.daysToExpireColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.daysToExpireColumnHeader.Width = 80;
            // 
            // signerByColumnHeader
            // 
            this.signerByColumnHeader.DisplayIndex = 3;
            this.signerByColumnHeader.Text = "Signer/Issuer";
            this.signerByColumnHeader.Width = 100;
            // 
            // expirationDateColumnHeader
            // 
            this.expirationDateColumnHeader.DisplayIndex = 4;
            this.expirationDateColumnHeader.Text = "Expiration Date";
            this.expirationDateColumnHeader.Width = 140;
            // 
            // keySizeColumnHeader
            // 
            this.keySizeColumnHeader.DisplayIndex = 5;
            this.keySizeColumnHeader.Text = "Key Bits";
            this.keySizeColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.keySizeColumnHeader.Width = 80;
            // 
            // keyExportableColumnHeader
            // 
            this.keyExportableColumnHeader.DisplayIndex = 6;
            this.keyExportableColumnHeader.Text = "PKey Secure";
            this.keyExportableColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.keyExportableColumnHeader.Width = 85;
            // 
            // pubKeyHashColumnHeader
            // 
            this.pubKeyHashColumnHeader.DisplayIndex = 7;
            this.pubKeyHashColumnHeader.Text = "Public Key Hash";
            this.pubKeyHashColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.pubKeyHashColumnHeader.Width = 300;
            // 
            // certHashColumnHeader
            // 
            this.certHashColumnHeader.DisplayIndex = 8;
            this.certHashColumnHeader.Text = "Certificate Hash (Thumbprint)";
            this.certHashColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.certHashColumnHeader.Width = 300;
            // 
            // usedByColumnHeader
            // 
            this.usedByColumnHeader.DisplayIndex = 2;
            this.usedByColumnHeader.Text = "Used By";
            this.usedByColumnHeader.Width = 200;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewCertMenuItem,
            this.addCertMenuItem,
            this.mergeCertMenuItem,
            this.renewCertMenuItem,
            this.exportCertMenuItem,
            this.deleteCertMenuItem,
            this.toolStripSeparator2,
            this.refreshMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(202, 186);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // viewCertMenuItem
            // 
            this.viewCertMenuItem.Name = "viewCertMenuItem";
            this.viewCertMenuItem.Size = new System.Drawing.Size(201, 22);
            this.viewCertMenuItem.Text = "&View Certificate Details";
            this.viewCertMenuItem.Click += new System.EventHandler(this.viewCertTbButton_Click);
            // 
            // addCertMenuItem
            // 
            this.addCertMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("addCertMenuItem.Image")));
            this.addCertMenuItem.Name = "addCertMenuItem";
            this.addCertMenuItem.Size = new System.Drawing.Size(201, 22);
            this.addCertMenuItem.Text = "&Add Certificate";
            this.addCertMenuItem.Click += new System.EventHandler(this.addCertTbButton_Click);
            // 
            // mergeCertMenuItem
            // 
            this.mergeCertMenuItem.Name = "mergeCertMenuItem";
            this.mergeCertMenuItem.Size = new System.Drawing.Size(201, 22);
            this.mergeCertMenuItem.Text = "&Merge with Signed Cert";
            this.mergeCertMenuItem.Click += new System.EventHandler(this.mergeSignedCertTsButton_Click);
            // 
            // renewCertMenuItem
            // 
            this.renewCertMenuItem.Name = "renewCertMenuItem";
            this.renewCertMenuItem.Size = new System.Drawing.Size(201, 22);
            this.renewCertMenuItem.Text = "&Renew Certificate";
            this.renewCertMenuItem.Click += new System.EventHandler(this.renewCsrTsButton_Click);
            // 
            // exportCertMenuItem
            // 
            this.exportCertMenuItem.Name = "exportCertMenuItem";
            this.exportCertMenuItem.Size = new System.Drawing.Size(201, 22);
            this.exportCertMenuItem.Text = "&Export Certificate to PFX";
            this.exportCertMenuItem.Click += new System.EventHandler(this.exportCertTsButton_Click);
            // 
            // largeIconsImageList
            // 
            this.largeIconsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("largeIconsImageList.ImageStream")));
            this.largeIconsImageList.TransparentColor = System.Drawing.Color.Magenta;
            this.largeIconsImageList.Images.SetKeyName(0, "CertIcon32.png");
            // 
            // smallIconsImageList
            // 
            this.smallIconsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallIconsImageList.ImageStream")));
            this.smallIconsImageList.TransparentColor = System.Drawing.Color.Magenta;
            this.smallIconsImageList.Images.SetKeyName(0, "CertIcon16.png");
            // 
            // certStoreToolStrip
            // 
            this.certStoreToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.certDeleteTbButton,
            this.exportCertTsButton,
            this.viewCertTbButton,
            this.toolStripSeparator1,
            this.renewCsrTsButton,
            this.mergeSignedCertTsButton,
            this.addCertTbButton,
            this.refreshTbButton});
            this.certStoreToolStrip.Location = new System.Drawing.Point(0, 0);
            this.certStoreToolStrip.Name = "certStoreToolStrip";
            this.certStoreToolStrip.Size = new System.Drawing.Size(499, 25);
            this.certStoreToolStrip.TabIndex = 3;
            // 
            // certDeleteTbButton
            // 
            this.certDeleteTbButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.certDeleteTbButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.certDeleteTbButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.certDeleteTbButton.Name = "certDeleteTbButton";
            this.certDeleteTbButton.Size = new System.Drawing.Size(23, 22);
            this.certDeleteTbButton.Text = "Delete Certificate";
            this.certDeleteTbButton.Click += new System.EventHandler(this.certDeleteTbButton_Click);
            // 
            // exportCertTsButton
            // 
            this.exportCertTsButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.exportCertTsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.exportCertTsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.exportCertTsButton.Name = "exportCertTsButton";
            this.exportCertTsButton.Size = new System.Drawing.Size(23, 22);
            this.exportCertTsButton.Text = "Export Certificate to File";
            this.exportCertTsButton.ToolTipText = "Back up certificate and its private key as a file";
            this.exportCertTsButton.Click += new System.EventHandler(this.exportCertTsButton_Click);
            // 
            // viewCertTbButton
            // 
            this.viewCertTbButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.viewCertTbButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.viewCertTbButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.viewCertTbButton.Name = "viewCertTbButton";
            this.viewCertTbButton.Size = new System.Drawing.Size(23, 22);
            this.viewCertTbButton.Text = "View Certificate Details";
            this.viewCertTbButton.Click += new System.EventHandler(this.viewCertTbButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // renewCsrTsButton
            // 
            this.renewCsrTsButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.renewCsrTsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.renewCsrTsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.renewCsrTsButton.Name = "renewCsrTsButton";
            this.renewCsrTsButton.Size = new System.Drawing.Size(23, 22);
            this.renewCsrTsButton.Text = "Renew Certificate";
            this.renewCsrTsButton.ToolTipText = "Regenerate certificate signing request (CSR)\r\nto renew the certificate";
            this.renewCsrTsButton.Click += new System.EventHandler(this.renewCsrTsButton_Click);
            // 
            // mergeSignedCertTsButton
            // 
            this.mergeSignedCertTsButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.mergeSignedCertTsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.mergeSignedCertTsButton.Name = "mergeSignedCertTsButton";
            this.mergeSignedCertTsButton.Size = new System.Drawing.Size(151, 22);
            this.mergeSignedCertTsButton.Text = "Merge with Signed Cert";
            this.mergeSignedCertTsButton.ToolTipText = "Merge private key with a certificate signed\r\nby a Certification Authority (CA)";
            this.mergeSignedCertTsButton.Click += new System.EventHandler(this.mergeSignedCertTsButton_Click);
            // 
            // addCertTbButton
            // 
            this.addCertTbButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.addCertTbButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.addCertTbButton.Image = ((System.Drawing.Image)(resources.GetObject("addCertTbButton.Image")));
            this.addCertTbButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.addCertTbButton.Name = "addCertTbButton";
            this.addCertTbButton.Size = new System.Drawing.Size(111, 22);
            this.addCertTbButton.Text = "Add Certificate";
            this.addCertTbButton.Click += new System.EventHandler(this.addCertTbButton_Click);
            // 
            // refreshTbButton
            // 
            this.refreshTbButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.refreshTbButton.Name = "refreshTbButton";
            this.refreshTbButton.Size = new System.Drawing.Size(66, 22);
            this.refreshTbButton.Text = "Refresh";
            this.refreshTbButton.ToolTipText = "Reload content of the certificate store";
            this.refreshTbButton.Click += new System.EventHandler(this.refreshTbButton_Click);
            // 
            // importCertFileDialog
            // 
            this.importCertFileDialog.DefaultExt = "*.pfx";
            this.importCertFileDialog.Filter = "Certs with private keys (*.pfx, *.p12)|*.pfx;*.p12|All files (*.*)|*.*";
            // 
            // deleteCertMenuItem
            // 
            this.deleteCertMenuItem.Name = "deleteCertMenuItem";
            this.deleteCertMenuItem.Size = new System.Drawing.Size(201, 22);
            this.deleteCertMenuItem.Text = "&Delete Certificate";
            this.deleteCertMenuItem.Click += new System.EventHandler(this.certDeleteTbButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(198, 6);
            // 
            // refreshMenuItem
            // 
            this.refreshMenuItem.Name = "refreshMenuItem";
            this.refreshMenuItem.Size = new System.Drawing.Size(201, 22);
            this.refreshMenuItem.Text = "Re&fresh";
            this.refreshMenuItem.Click += new System.EventHandler(this.refreshTbButton_Click);
            // 
            // CertStoreControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.certStoreToolStrip);
            this.Controls.Add(this.certStoreListView);
            this.Name = "CertStoreControl";
            this.Size = new System.Drawing.Size(499, 242);
            this.contextMenuStrip.ResumeLayout(false);
            this.certStoreToolStrip.ResumeLayout(false);
            this.certStoreToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion           
    }
}
