/*
 * Binds a certificate to an application port through the HTTP SSL configuration. ShowCertModule
 * checks for administrator rights, loads the persisted binding for the port or a fresh one, lets
 * the user edit it in SslDialog, and passes the edited and original bindings to Register.
 * GenerateCertificateIfNotExist follows the same path with no window and no rights check, using a
 * newly generated certificate instead of the dialog. Register compares the two certificate hashes
 * to decide whether to delete the old binding and whether to create the new one.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Windows;
using Alnotor.Common.SSL;
using Alnotor.Common.SSL.SSLConfig;
using Alnotor.Infrastructure.CertManager.UI;

namespace Alnotor.Infrastructure.CertManager
{
    /// <summary>
    /// Entry point for CertificateSettings module.
    /// </summary>
    public class CertMainModule
    {
        #region fields
        public const string StoreName = "MY";
        #endregion fields

        #region methods
        /// <summary>
        /// Creates the controls for Cert management and bind to the region.
        /// </summary>
        public static bool ShowCertModule(Guid guid, int port, Window parent)
        {
            // Without administrator rights the dialog never opens and false is returned.
            if (!IsUserAdministrator())
            {
                MessageBox.Show(
                    parent,
                    MultiLang.TR.Translate("AkOerQ-256", "Not enough rights! Run the application as an administrator"),
                    MultiLang.TR.Translate("AkOerw-257", "Mistake"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk
                );

                return false;
            }
            
            SslDialog cm = new SslDialog(guid);

            SslConfigItem sslBinding = ToSslConfigItem(guid, port, true);

            cm.SslConfig = sslBinding;

            cm.Owner = parent;

            // Register runs only when the dialog closed with OK, and its failures are shown to the
            // user instead of propagating.
            if (cm.ShowDialog() == true)
            {
                try
                {
                    Register(cm.SslConfig, sslBinding);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(
                        parent,
                        exc.Message,
                        MultiLang.TR.Translate("AkOerw-257", "Mistake"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk
                    );
                }
            }

            // Returns whether the dialog ended with a certificate found, regardless of whether OK
            // was pressed or registration succeeded.
            return cm.GotCertificate;
        }

        /// <summary>
        /// Removes the old binding if its certificate changed and creates the new one.
        /// </summary>
        /// <param name="newc">New binding</param>
        /// <param name="oldc">Old binding</param>
        private static void Register(SslConfigItem newc, SslConfigItem oldc)
        {
            using (HttpApi api = new HttpApi())
            {
                SslConfigItem toApply = newc;

                // The old binding is removed only when it had a certificate and the hash differs.
                // Old ABC with new DEF deletes and then creates, while an empty old hash skips the
                // delete.
                if (
                    !string.IsNullOrEmpty(oldc.HashString) &&
                    oldc.HashString != toApply.HashString
                )
                {
                    oldc.ApplyConfig(ConfigItemAction.Delete);
                }

                // An empty new hash creates nothing, so a binding with no certificate can only
                // cause the old one to be removed.
                if (
                    !string.IsNullOrEmpty(toApply.HashString)
                )
                {
                    toApply.ApplyConfig(ConfigItemAction.Create);
                }
            }
        }

        /// <summary>
        /// Generate new certificate for port and register it
        /// </summary>
        /// <param name="guid">Service ID</param>
        /// <param name="port">Port number</param>
        /// <param name="throwIfError">Throws exception if generation is fail</param>
        public static void GenerateCertificateIfNotExist(Guid guid, int port, bool throwIfError = false)
        {
            try
            {
                // The generator is called whatever the existing binding holds. A null certificate
                // becomes an empty hash, so Register then only deletes an old binding that had a
                // hash.
                SslConfigItem sslBinding = ToSslConfigItem(guid, port, true);

                // No window and no admin check here.
                X509Certificate2 certificate = LocalhostCertificateGenerator.GenerateCertificatePossiblyKillingOldRoot();
                SslConfigItem newBinding = new SslConfigItem(sslBinding, true) { HashString = certificate == null ? "" : certificate.GetCertHashString() };
                Register(newBinding, sslBinding);
            }
            catch (Exception)
            {
                // By default every error is swallowed and the method simply returns.
                if (throwIfError)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Checks whether the current user is an administrator.
        /// </summary>
        /// <returns></returns>
        public static bool IsUserAdministrator()
        {
            //bool value to hold our return value
            bool isAdmin;
            // Any exception while querying the current identity counts as not administrator.
            try
            {
                //get the currently logged in user
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException)
            {
                isAdmin = false;
            }
            catch (Exception)
            {
                isAdmin = false;
            }
            return isAdmin;
        }

        public static SslConfigItem ToSslConfigItem(Guid appID, int port, bool createNewIfNoPersisted)
        {
            var items = SslConfigItem.GetApplicationSslItems(appID, port, null);

            // The returned items are filtered by port again here, and the first match wins.
            foreach (var item in items)
            {
                if (item.Port == port)
                    return item;
            }
            if (createNewIfNoPersisted)
                return new SslConfigItem() { Address = System.Net.IPAddress.Any, AppId = appID, Port = (ushort)port, CertStoreName = StoreName };
            // Null is returned only when nothing is persisted for the port and creation was not
            // requested.
            return null;
        }
        #endregion methods
    }
}
