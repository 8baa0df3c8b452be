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
        /// 443 is used until SslConfig is assigned.
        /// </summary>
        private ushort port = 443;
        private string hash = "";
        SslConfigItem originalSslItem;

        public SslDialog(Guid appID)
        {
            AppID = appID;

            // Same store name as CertMainModule.StoreName.
            CertificateStore = "MY";

            InitializeComponent();

            // Version 5.1 hides the Create button. Hidden keeps the button's space in the layout.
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
            // Each assignment looks the certificate up again in LocalMachine and refreshes the
            // labels, GotCertificate and the OK button. It touches controls, so it needs
            // InitializeComponent to have run.
            set { hash = value; UpdateCertInfo(); }
        }

        public Guid AppID { get; set; }


        public SslConfigItem SslConfig
        {
            get
            {
                // Each read builds a new item and never changes originalSslItem. NeedUpdate is set
                // only when the result differs from the item passed in.
                SslConfigItem item = originalSslItem == null ? new SslConfigItem() : new SslConfigItem(originalSslItem, true);
                item.Address = this.IpAddress;
                item.AppId = AppID;
                item.HashString = this.CertificateHash;
                item.Port = Port;
                item.CertStoreName = this.CertificateStore;
                if (!item.Equals(originalSslItem))
                    item.NeedUpdate = true;
                return item;

            }
            set
            {
                // The reference is kept as given, even if null. A default item is substituted only
                // for reading the fields.
                originalSslItem = value;
                if (value == null)
                    value = new SslConfigItem();
                AppID = value.AppId;
                Port = value.Port;
                CertificateHash = value.HashString;
                CertificateStore = value.CertStoreName;
            }
        }

        public bool GotCertificate { get; set; }

        private void UpdateCertInfo()
        {
            X509Certificate2 cert = GetCert();

            GotCertificate = cert != null;

            if (cert == null)
            {
                lbFor.Content = String.Empty;
                lbBy.Content = String.Empty;
                lbExpires.Content = String.Empty;
                // Without a found certificate, OK is disabled, so the dialog can return true only
                // with an existing certificate.
                viewCertButton.IsEnabled = m_OKButton.IsEnabled = false;
            }
            else
            {
                lbFor.Content = X509CertHelper.GetCNValue(cert.Subject);
                lbBy.Content = X509CertHelper.GetCNValue(cert.Issuer);
                int? daysToExpire = X509CertHelper.DaysToExpiration(cert);
                // A non-negative count reads, for example, "через 30 дней, <date>". Null or
                // negative counts go through FormatCertDaysToExpire.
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
            // Null means "Didn't start", a negative count means "Expired!", and anything else is
            // the number as text.
            return !daysToExpire.HasValue ? MultiLang.TR.Translate("AkOeCw-245", "Didn't start") : (daysToExpire < 0 ? MultiLang.TR.Translate("AkOeCQ-244", "Expired!") : daysToExpire.Value.ToString());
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
            X509Certificate2UI.DisplayCertificate(certToDisplay, new System.Windows.Interop.WindowInteropHelper(this).Handle);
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
            // The returned store must be closed even when the certificate is missing (cert null,
            // returns false) or when displaying it throws.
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
            DialogResult = true;
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            ImportCertWizard icw = new ImportCertWizard(true, true);
            icw.ShowDialog();
            // Only a certificate set by the wizard replaces the hash; otherwise the current one
            // stays.
            if (icw.importedCert != null)
                CertificateHash = icw.importedCert.GetCertHashString();
        }

        /// <summary>
        /// Gets the new certificate.
        /// </summary>
        /// <returns>The new certificate.</returns>
        public X509Certificate GenerateCertificatePossiblyKillingOldRoot()
        {
            // killedOldRoot starts true to allow one retry. After the first removal of the test
            // root it becomes false, so a second key-set failure rethrows.
            X509Certificate certificate = null;
            bool killedOldRoot = true;
            while (true)
            {
                try
                {
                    certificate = GenerateNew();
                    break;
                }
                catch (Exception exc)
                {
                    X509Store store = null;
                    // The match uses message text, so only Russian and English system messages
                    // trigger the retry.
                    if (exc.Message.Contains("ключей не") ||
                        exc.Message.Contains("set does not exist"))
                    {
                        try
                        {
                            // Any failure here ends the loop and returns null. That includes a
                            // missing root, because Remove is then given null.
                            X509Certificate2 rootCertViaSubject = X509CertHelper.FindCert("ROOT", StoreLocation.LocalMachine, X509FindType.FindBySubjectName, "Don't trust. Use for SSL testing only.");
                            store = X509CertHelper.GetStore("ROOT", StoreLocation.LocalMachine, false);
                            store.Open(OpenFlags.ReadWrite);
                            store.Remove(rootCertViaSubject);
                        }
                        catch
                        {
                            break;
                        }
                        finally
                        {
                            if (store != null) store.Close();
                        }
                        // A bare throw inside the catch rethrows the original generation error.
                        if (!killedOldRoot)
                            throw;
                        // try again:
                        killedOldRoot = false;
                    }
                    else
                        throw;
                    continue; // continue to try again
                }
            }
            return certificate;
        }

        /// <summary>
        /// Create new
        /// </summary>
        void Create_Click(object sender, RoutedEventArgs e)
        {
            // GenerateNew has already set CertificateHash; this only shows the result from the MY
            // store.
            X509Certificate cert = GenerateCertificatePossiblyKillingOldRoot();
            if (cert != null)
                DisplayCert("MY", StoreLocation.LocalMachine, cert.GetCertHashString());
        }


        /// <summary>
        /// Finds or creates a localhost certificate signed by the local test root.
        /// </summary>
        /// <returns></returns>
        public X509Certificate2 GenerateNew()
        {
            // An existing localhost certificate is reused, so no new root or key is created.
            X509Certificate2 certificate = X509CertHelper.FindSelfSignedCertByCN("localhost");
            if (certificate == null)
            {
                // Let's make one ourselves and sign it with our test root:
                {
                    // The search string must match the CN given in CreateCertificateAuthority.
                    // Otherwise a new root would be added on every run.
                    var rootCert = X509CertHelper.FindCert("ROOT", StoreLocation.LocalMachine, X509FindType.FindBySubjectName, "Don't trust. Use for SSL testing only.");

                    if (rootCert == null)
                    {
                        rootCert = CreateCertificateAuthority();
                        StoreCert(StoreName.Root, StoreLocation.LocalMachine, rootCert);
                    }

                    if (rootCert != null)
                    {
                        certificate = CreateSubordinate();
                        // The signed bytes are loaded into the machine key set. The subordinate's
                        // private key is attached before storing so the certificate in MY can use
                        // it. PersistKeySet keeps the key after this object is gone.
                        var nc = new X509Certificate2(
                            SignIt(certificate, rootCert),
                            (string)null,
                            X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet
                            );
                        nc.PrivateKey = certificate.PrivateKey;
                        StoreCert(StoreName.My, StoreLocation.LocalMachine, nc);
                        certificate = nc;
                    }
                }
            }
            // A failure to set the hash is ignored, and the certificate is still returned.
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
        /// Only a failure in Add is wrapped, and it becomes a Win32Exception built from the last
        /// Win32 error, not the original exception. A failure in Open propagates unchanged.
        /// </summary>
        public static bool StoreCert(StoreName name, StoreLocation loc, X509Certificate2 cert)
        {
            X509Store store = new X509Store(name, loc);
            store.Open(OpenFlags.ReadWrite);

            try
            {

                store.Add(cert);
                return true;

            }
            catch
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            finally
            {
                store.Close();
            }

        }

        private static byte[] SignIt(X509Certificate2 subordinate, X509Certificate2 CA)
        {
            return Alnotor.Common.SSL.SSLConfig.Signer.SignCertificate(new CertificateSigningRequest()
            {
                KeySpecification = (int)AT_SPEC.AT_SIGNATURE,
                Certificate = subordinate,
                ExpirationLength = subordinate.NotAfter - subordinate.NotBefore
            }, CA);
        }

        private static X509Certificate2 CreateCertificateAuthority()
        {
            // A new GUID container for each CA keeps one root's key from overwriting another's in
            // the machine key store.
            CspParameters cspParams = new CspParameters()
            {
                ProviderType = 1, // PROV_RSA_FULL
                KeyContainerName = Guid.NewGuid().ToString(),
                KeyNumber = (int)AT_SPEC.AT_SIGNATURE,
                Flags = CspProviderFlags.UseMachineKeyStore,
            };

            var oids = new OidCollection();

            X509ExtensionCollection extensions = new X509ExtensionCollection();

            // 365 × 5 = 1825 days, without leap days. The CN is the text that GenerateNew and the
            // retry loop search for.
            return CertificateGenerator.CreateSelfSignedCertificate(new CertificateGenerationRequest
            {
                Subject = "CN=Don't trust. Use for SSL testing only., Description=Temporary signing certificate for making test SSL certificates.",
                Parameters = cspParams,
                ExpirationLength = TimeSpan.FromDays(365 * 5),
                KeySize = 1024,
                Extensions = extensions
            });
        }

        private static X509Certificate2 CreateSubordinate()
        {
            X509ExtensionCollection extensions = new X509ExtensionCollection();
            // No CspParameters are given, so where the key is kept is left to
            // CertificateGenerator. The localhost CN is what FindSelfSignedCertByCN looks for.
            return CertificateGenerator.CreateSelfSignedCertificate(new CertificateGenerationRequest
            {
                Subject = "CN=localhost, Description=Test SSL certificate. Not for production. Don't trust.",
                Extensions = extensions,
                ExpirationLength = TimeSpan.FromDays(365 * 5),
                KeySize = 1024
            });
        }

        #endregion

    }
}
