/*
 * WPF dialog for choosing the certificate of one HTTP SSL binding. The SslConfig setter loads a
 * binding into the dialog's fields, and the getter builds a new item from those fields, flagging
 * it for update when it differs from the loaded one. Every assignment to CertificateHash, whether
 * from loading, import or generation, looks the certificate up in the LocalMachine store and
 * refreshes the labels, GotCertificate and the OK button. The owner reads SslConfig and
 * GotCertificate after ShowDialog returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Security.Cryptography.X509Certificates;
using Alnotor.Common.SSL.SSLConfig;
using System.Security.Cryptography;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Alnotor.Common.SSL.Crypto;
using System.Net;
using Microsoft.Win32;

namespace Alnotor.Infrastructure.CertManager.UI
{
    public partial class SslDialog : System.Windows.Window
    {

        /// <summary>
        /// This is the default port until SslConfig assigns one.
        /// </summary>
        private ushort port = 443;
        private string hash = "";
        SslConfigItem originalSslItem;

        public SslDialog(Guid appID)
        {
            AppID = appID;

            CertificateStore = "MY";

            // The controls must exist before CertificateHash is set, because its setter writes to
            // them through UpdateCertInfo.
            InitializeComponent();

            if (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor == 1)
            {
                // creating certs on windows XP is impossible
                createCertButton.Visibility = System.Windows.Visibility.Hidden;
            };
        }

        protected ushort Port
        {
            get { return port; }
            set { port = value; }
        }

        /// <summary>
        /// Gets the IP address.
        /// </summary>
        /// <value>The IP address.</value>
        public IPAddress IpAddress
        {
            get
            {
                // Always returns the wildcard address, so SslConfig binds to all interfaces
                // whatever address the loaded item had.
                return IPAddress.Any;
            }
        }

        public string CertificateStore { get; set; }

        /// <summary>
        /// hex string
        /// </summary>
        public string CertificateHash
        {
            get { return hash; }
            set { hash = value; UpdateCertInfo(); }
        }

        public Guid AppID { get; set; }


        public SslConfigItem SslConfig
        {
            get
            {
                // Copying the original keeps any fields the dialog does not edit, and the five
                // edited fields are then overwritten.
                SslConfigItem item = originalSslItem == null ? new SslConfigItem() : new SslConfigItem(originalSslItem, true);
                item.Address = this.IpAddress;
                item.AppId = AppID;
                item.HashString = this.CertificateHash;
                item.Port = Port;
                item.CertStoreName = this.CertificateStore;
                // NeedUpdate is set when Equals reports a difference from the loaded item.
                if (!item.Equals(originalSslItem))
                    item.NeedUpdate = true;
                return item;

            }
            set
            {
                // The original reference is stored before the null substitution. A null binding
                // therefore leaves originalSslItem null, and the getter starts from a blank item.
                originalSslItem = value;
                if (value == null)
                    value = new SslConfigItem();
                AppID = value.AppId;
                Port = value.Port;
                // CertificateHash is assigned before CertificateStore, so the refresh it triggers
                // searches whatever store the dialog already held.
                CertificateHash = value.HashString;
                CertificateStore = value.CertStoreName;
            }
        }

        public bool GotCertificate { get; set; }

        private void UpdateCertInfo()
        {
            X509Certificate2 cert = GetCert();

            // GotCertificate reflects the most recent lookup and is the value ShowCertModule
            // returns.
            GotCertificate = cert != null;

            if (cert == null)
            {
                lbFor.Content = String.Empty;
                lbBy.Content = String.Empty;
                lbExpires.Content = String.Empty;
                // Without a certificate the OK button is disabled, so the dialog cannot be
                // confirmed with a hash that matches nothing.
                viewCertButton.IsEnabled = m_OKButton.IsEnabled = false;
            }
            else
            {
                lbFor.Content = X509CertHelper.GetCNValue(cert.Subject);
                lbBy.Content = X509CertHelper.GetCNValue(cert.Issuer);
                int? daysToExpire = X509CertHelper.DaysToExpiration(cert);
                // A count of zero or more days is written inline and followed by the expiry date,
                // as with a count of 30. A null or negative count goes to the shared formatter
                // instead.
                string daysToExpireString = daysToExpire.HasValue && daysToExpire.Value >= 0 ?
                    String.Format("через {0} дней", daysToExpire.Value) : FormatCertDaysToExpire(daysToExpire);
                lbExpires.Content = String.Format("{0}, {1}", daysToExpireString, cert.NotAfter.ToShortDateString());
                viewCertButton.IsEnabled = m_OKButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Formats the number of days left until expiration
        /// </summary>
        public static string FormatCertDaysToExpire(int? daysToExpire)
        {
            return X509CertHelper.FormatCertDaysToExpire(daysToExpire);
        }

        /// <summary>
        /// Gets the currently stored certificate 
        /// </summary>
        /// <returns></returns>
        public X509Certificate2 GetCert()
        {
            return X509CertHelper.FindCert(CertificateStore, CertificateHash, StoreLocation.LocalMachine);
        }

        /// <summary>
        /// Displays the the currently configured certificate if possible
        /// </summary>
        public void DisplayCert()
        {
            // False covers both a hash with no match in the store and a null certificate, and the
            // message shows the hash that failed.
            if (!DisplayCert(CertificateStore, StoreLocation.LocalMachine, CertificateHash))
            {
                // failed to find the cert; perhaps it was deleted outside our context
                String format = MultiLang.TR.Translate("AkOeBA-243", " {0}certificate not found . It may have been deleted!");
                MessageBox.Show(this, String.Format(format, CertificateHash), MultiLang.TR.Translate("AkOd_A-242", "Not found"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Displays a certificate using the common UI for X509Certificate2.
        /// </summary>
        /// <param name="certToDisplay">certificate to display</param>
        protected bool DisplayCert(X509Certificate2 certToDisplay)
        {
            if (certToDisplay == null)
                return false;
            Alnotor.Common.SSL.SSLConfig.X509Certificate2UI.DisplayCertificate(certToDisplay, new System.Windows.Interop.WindowInteropHelper(this).Handle);
            return true;
        }

        /// <summary>
        /// Attempts to display the specified certificate
        /// </summary>
        /// <param name="storeName">certificate store name</param>
        /// <param name="storeScope">certificate store scope</param>
        /// <param name="certHash">the hash of the certificate we are searching for</param>
        protected bool DisplayCert(String storeName, StoreLocation storeScope, String certHash)
        {
            X509Certificate2 cert;
            // The helper returns the opened store, which is closed in finally even if the viewer
            // throws.
            X509Store store = X509CertHelper.FindCertByHash(storeName, storeScope, out cert, certHash);
            try
            {
                return DisplayCert(cert);
            }
            finally
            {
                if (store != null) store.Close();
            }
        }

        #region UI控制代码
        void View_Click(object sender, RoutedEventArgs e)
        {
            DisplayCert();
        }

        void Select_Click(object sender, RoutedEventArgs e)
        {
        }

        void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            ImportCertWizard icw = new ImportCertWizard(true, true);
            icw.ShowDialog();
            // Cancelling the wizard leaves importedCert null and the current hash untouched.
            if (icw.importedCert != null)
                CertificateHash = icw.importedCert.GetCertHashString();
        }

        /// <summary>
        /// Gets the new certificate (see LocalhostCertificateGenerator) and shows its hash.
        /// </summary>
        /// <returns>The new certificate.</returns>
        public X509Certificate GenerateCertificatePossiblyKillingOldRoot()
        {
            X509Certificate2 certificate = LocalhostCertificateGenerator.GenerateCertificatePossiblyKillingOldRoot();
            // Errors from setting the hash, including the label refresh, are swallowed so the
            // certificate is still returned.
            try
            {
                if (certificate != null)
                    CertificateHash = certificate.GetCertHashString();
            }
            catch (Exception)
            {
            }
            return certificate;
        }

        /// <summary>
        /// Create new
        /// </summary>
        void Create_Click(object sender, RoutedEventArgs e)
        {
            // GenerateCertificatePossiblyKillingOldRoot has already set CertificateHash; this only
            // shows the result from the MY store.
            X509Certificate cert = GenerateCertificatePossiblyKillingOldRoot();
            // Nothing is shown when generation returned null.
            if (cert != null)
                DisplayCert("MY", StoreLocation.LocalMachine, cert.GetCertHashString());
        }


        #endregion

    }
}
