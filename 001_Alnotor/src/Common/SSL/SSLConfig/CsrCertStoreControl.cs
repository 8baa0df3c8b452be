/*
 * Shows and manages pending, unsigned certificate requests by reusing the base certificate-store
 * list view. The view is pointed at the "REQUEST" store, with the expiry, usage and signer columns
 * removed and the export and renew commands marked unapplicable. Adding a certificate opens a type
 * selector, which leads either to creating a self-signed certificate or to generating a CSR. A new
 * CSR is selected in the list and then passed to PersistCsr. Merging reads a signed certificate
 * from a dialog and merges it through CSR.MergeX509. It then triggers refreshes of this view and
 * the "MY" store view, offers a PFX backup when the key is exportable, and shows the certificate's
 * details.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

using System.Windows.Interop;



#endregion using

namespace Alnotor.Common.SSL.SSLConfig
{
    public class CsrCertStoreControl : CertStoreControl
    {
        private System.ComponentModel.IContainer components;

        #region ctor

        public CsrCertStoreControl()
        {
            InitializeComponent();
            // Set after InitializeComponent so later Populate calls on this instance list the
            // REQUEST store rather than the base default.
            this.StoreName = "REQUEST";

            //map menu item text
            this.addCertMenuItem.Text = this.addCertTbButton.Text = MultiLang.TR.Translate("AmmrhQ-514", "Create New Certificate");
            this.refreshTbButton.Text = MultiLang.TR.Translate("AmmrgA-513", "Pending (unsigned) certificates");
            // Expiration marking is also switched off in ColorMarkExpiration, so these four
            // columns would carry no useful data for requests.
            this.certStoreListView.Columns.Remove(this.daysToExpireColumnHeader);
            this.certStoreListView.Columns.Remove(this.usedByColumnHeader);
            this.certStoreListView.Columns.Remove(this.expirationDateColumnHeader);
            this.certStoreListView.Columns.Remove(this.signerByColumnHeader);
        }

        #endregion ctor

        #region CertStoreControl overrides

        public override void Populate(string forceSelectionCertHash = null)
        {
            base.Populate(forceSelectionCertHash);
            // An empty store leaves the list disabled: with 0 items Enabled is false, and any item
            // re-enables it.
            certStoreListView.Enabled = certStoreListView.Items.Count > 0;
        }

        protected override void PopulateUnapplicableCommands(System.Collections.Generic.List<System.Windows.Forms.ToolStripItem> list)
        {
            // Appends to the list the base passes in, so the base's own entries are kept and these
            // four are added.
            list.AddRange(
                new ToolStripItem[]
                {
                    exportCertTsButton, //"certificate backup/export" not applicable for certificates pending approval
                    renewCsrTsButton,  //Recreate 
                    exportCertMenuItem,//"certificate backup/export" not applicable for certificates pending approval
                    renewCertMenuItem  // "Renewing" CSR's using this method is not the same as properly recreating a CSR and wasting the existing one. It is suggested to train the users using Create New Certificate" instead.
                });
        }

        protected override void OnAddCertClicked()
        {
            StartNewCertCreationFlow();
        }



        public void StartNewCertCreationFlow()
        { 
            var dlg = new NewCertTypeSelectorDialog();
            if ( dlg.ShowDialog(this)==DialogResult.OK)
            {
                // The selector's flag alone picks the branch; cancelling the selector does
                // nothing.
                if ( dlg.createSelfSignedCert )
                    CreateSelfSignedCert();
                else
                    CreateCsr();
            }

        }

        private void CreateCsr()
        {
            var frm = new CsrDialog();

            // The CSR dialog is reopened only when the user cancels the delay warning, so they can
            // change key size or DN. Confirming leads to exactly one attempt and then leaves the
            // loop.
            while (DialogResult.OK == frm.ShowDialog(this))
            {
                if (DialogResult.Cancel != MessageBox.Show(this, MultiLang.TR.Translate("AmmrgA-512", "Key generation may take from a few seconds for 1024 bit key to a few minutes for 8192 bit key."), 
                    MultiLang.TR.Translate("Ammrfw-511", "It may take a while"), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk))//signal possible delay!
                {


                    // Declared outside the try so the catch can prefix the error with the last
                    // stage reached. If Populate throws, the message starts with "Populating cert
                    // list: ".
                    String progressTranslation=String.Empty;
                    try
                    {
                        progressTranslation = MultiLang.TR.Translate("Ammrfg-510", "Generating CSR: ");
                        X509Certificate2 publicNewCertOnly;
                        // The new request's public certificate comes back through the out
                        // parameter; its hash is what selects it in the list below.
                        String csr = CSR.GenerateCSR( (CertificateType?)null, frm.ExportablePrivateKey, frm.DN, frm.KeySizeKB, true, out publicNewCertOnly);
                       
                        progressTranslation = MultiLang.TR.Translate("AmmrfQ-509", "Populating cert list: ");
                        // Repopulating before persisting lets the user see the new request
                        // selected even if PersistCsr later fails.
                        this.Populate(publicNewCertOnly.GetCertHashString());
                        progressTranslation = MultiLang.TR.Translate("Ammrew-508", "Starting CSR persisting flow: ");

                        PersistCsr(csr, publicNewCertOnly);
                    }
                    catch (Exception ex)
                    { 
                        MessageBox.Show(this, progressTranslation + ex.ToString(),MultiLang.TR.Translate("AmmraA-503","Oops!"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    // Returns after success or failure alike, so a failed generation does not
                    // reopen the CSR dialog.
                    return;
                }
            }

        }//eof CreateCsr

        protected override void OnMergeCsrClicked()
        {
            //refresh once to clear up items already signed 
            this.Populate();

            // Checked after the refresh above, so requests that have already been signed do not
            // count. With none left, the merge dialog is never shown.
            if (certStoreListView.Items.Count == 0)
            {
                MessageBox.Show(this, MultiLang.TR.Translate("AmmreA-507", "Local Machine's pending certificate store has no certificates waiting to be signed."), 
                    MultiLang.TR.Translate("AmmraA-503", "Oops!"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            var dlg = new MergeSignedCertDialog();
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    var newCertPublicOnly = CSR.MergeX509(dlg.SignedCert);
                    String  newCertsHash = newCertPublicOnly.GetCertHashString();

                    // The request view is refreshed first, then the main view with the new hash so
                    // that its node gets selected.
                    TriggerRequestStoreViewRefresh();//refresh to remove the halted CSR from the view
                    TriggerMainStoreViewRefresh(newCertsHash);//refresh 'main' store view and select the new cert's node 


                    //offer to back it up, if the user hasn't decided to not enable exportability 
                    if (X509CertHelper.IsKeyExportable("MY",  this.StoreScope, newCertsHash ))
                    {
                        // Reached only when the merged certificate's key in MY is exportable;
                        // otherwise no backup is offered.
                        if(this.Confirm(MultiLang.TR.Translate("Ammrcg-506", "Save certificate?"), MultiLang.TR.Translate("AmmrcA-505", "Would you like to back up your newly-created certificate as a PFX file?"))   )
                        {
                            if (this.OnExportCertClicked(newCertsHash))//back up the new cert
                            {
                                // Only a successful export replaces the merged instance with the
                                // copy read from MY by thumbprint. Otherwise the instance returned
                                // by MergeX509 is kept.
                                newCertPublicOnly = X509CertHelper.FindCert("MY", this.StoreScope, X509FindType.FindByThumbprint, newCertsHash);//refresh the new cert to one with private key 
                            }
                        }
                    }
                    // Either instance has the same hash, so the details dialog opens on the same
                    // certificate in MY.
                    DisplayCert("MY", this.StoreScope, newCertPublicOnly.GetCertHashString() );//display a details dialog for the newly merged cert

                }
                catch(Exception ex)
                { 
                    // Only the exception message is shown here, unlike CreateCsr, which shows the
                    // full exception text.
                    String msg= String.Format(MultiLang.TR.Translate("Ammrbw-504", "Failed to merge signed certificate with local pending request due to:{0}"), ex.Message);
                    MessageBox.Show(this, msg, MultiLang.TR.Translate("AmmraA-503", "Oops!"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }


        /// <summary>
        /// Matters not for CSRs, disable the feature
        /// </summary>
        /// <returns>false</returns>
        protected override bool ColorMarkExpiration()
        {
            return false;
        }



        protected  void CreateSelfSignedCert()
        {
            var dlg = new TestCertHostDialog();
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    //check if already exists
                    X509Certificate2 cert = X509CertHelper.FindSelfSignedCertByCN(dlg.hostComboBox.CommonNameSlashHost);               
                    // A certificate already found by that common name is reused, so repeating the
                    // flow for one host creates no duplicate.
                    if (cert == null)
                    {
                        // A new certificate gets a fixed description marking it as a test
                        // certificate.
                        cert = X509CertHelper.CreateSelfSignedSslCert(dlg.hostComboBox.CommonNameSlashHost
                            ,new String[]{"Description=Test SSL certificate. Not for production. Don't trust." }//default params
                            );
                    }


                    // The main store view is refreshed with the certificate's hash before its
                    // details are shown.
                    TriggerMainStoreViewRefresh(cert.GetCertHashString());
                    //select it put it to bottom details panel
                    DisplayCert("MY", StoreScope,  cert.GetCertHashString());

                    
                }
                catch (Exception exx)
                { 
                    // Any failure from lookup, creation or display is shown as the raw exception
                    // text, with no caption.
                    MessageBox.Show(this, exx.ToString()); 
                }
            }//eof if OK
        }//eof CreateSelfSignedCert


        protected override bool CanAddCertUsageContextMenuItems()
        {
            // Returning false tells the base not to add certificate-usage items to this view's
            // context menu.
            return false;
        }


        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose, not from a finalizer
            // path, and the base then releases its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion     CertStoreControl overrides

        #region Designer generated code

        /// <summary>
        /// Loads the image lists from this class's resources and moves the public-key hash column
        /// to display index 6.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CsrCertStoreControl));
            this.SuspendLayout();
            // 
            // smallIconsImageList
            // 
            this.smallIconsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallIconsImageList.ImageStream")));
            this.smallIconsImageList.Images.SetKeyName(0, "CertIcon16.png");
            // 
            // largeIconsImageList
            // 
            this.largeIconsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("largeIconsImageList.ImageStream")));
            this.largeIconsImageList.Images.SetKeyName(0, "CertIcon32.png");
            // 
            // pubKeyHashColumnHeader
            // 
            this.pubKeyHashColumnHeader.DisplayIndex = 6;
            // 
            // CsrCertStoreControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "CsrCertStoreControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion Designer generated code

    }//eof class


}//eof namespace
