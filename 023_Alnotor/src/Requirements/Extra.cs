/*
 * Setup helpers that switch HTTP or HTTPS and process-model settings on MainServerSettings.Current
 * and persist each change with Save. They also remove two test SSL certificates from the local
 * machine root store and search the raw server settings file for text. Progress messages go
 * through log, which forwards to LogAppenderAction only when a caller has assigned one.
 */
using Alnotor.Common.SSL.SSLConfig;
using Alnotor.Infrastructure;
using MultiLang;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Alnotor.Requirements
{
    public static class Extra
    {
        public static Action<string> LogAppenderAction { get; set; }

        #region server settings

        public static void SetHttpDefaults()
        {
            MainServerSettings.Current.IsHttps = false;
            MainServerSettings.Current.Save();
        }

        /// <summary>
        /// Opens the LocalMachine ROOT store for writing, then removes the self-signed localhost
        /// certificate and the CA found by subject name. Returns false only if opening or searching
        /// throws. A failed single removal is just logged, so true can come back even when nothing
        /// was removed. The store is closed on every path once it was obtained.
        /// </summary>
        public static bool CleanCertificates()
        {
            X509Store store = null;
            try
            {
                store = X509CertHelper.GetStore("ROOT", StoreLocation.LocalMachine, false);
                store.Open(OpenFlags.ReadWrite);
                log(MultiLang.TR.Translate("ARv_7g-41", "store OK"));

                var subordinate = X509CertHelper.FindSelfSignedCertByCN("localhost");
                DeleteCertificateCarefully(store, subordinate, "subordinate");

                var ca = X509CertHelper.FindCert("ROOT", StoreLocation.LocalMachine, X509FindType.FindBySubjectName,
                    "Don't trust. Use for SSL testing only.");
                DeleteCertificateCarefully(store, ca, "CA");

                return true;
            }
            catch
            {
                return false;
            }
            finally { if (store != null) store.Close(); }
        }

        /// <summary>
        /// A null certificate is logged as not found and skipped. A Remove exception is caught and
        /// logged with its type and message instead of propagating to the caller.
        /// </summary>
        private static void DeleteCertificateCarefully(X509Store x509Store, X509Certificate2 subordinate, string label)
        {
            if (subordinate != null)
            {
                try
                {
                    log(string.Format(MultiLang.TR.Translate("ARwADQ-42", "{0} found. deleting."), label));
                    x509Store.Remove(subordinate);
                    log(string.Format(MultiLang.TR.Translate("ARwAEg-43", "{0} delete OK"), label));

                }
                catch (Exception e)
                {
                    log(string.Format(MultiLang.TR.Translate("ARwAFA-44", "{0} delete error: {1}: {2}"), label, e.GetType(), e.Message));
                }
            }
            else
            {
                log(string.Format(MultiLang.TR.Translate("ARwAFw-45", "no {0} found"), label));
            }

        }

        public static void SetHttpsDefaults()
        {
            MainServerSettings.Current.IsHttps = true;
            MainServerSettings.Current.Save();
        }

        public static void SetProcessModelRecomendationSettings()
        {
            MainServerSettings.Current.ResetProcessModelToRecomendationSettings();
            MainServerSettings.Current.Save();
        }
        public static void SetProcessModelDefaultsSettings()
        {
            // Acts only when auto configuration is off. If the settings file lacks the
            // isCustomProcessModelSettings attribute text, the settings are marked custom before
            // saving.
            if (MainServerSettings.Current.ProcessModelAutoConfig == false)
            {
                if (IsMainServerConfigFileHasPropertyString("isCustomProcessModelSettings=\"") == false)
                {
                    MainServerSettings.Current.IsCustomProcessModelSettings = true;
                }
                MainServerSettings.Current.Save();
            }
        }

        public static bool IsSetupNeedSetRecomendedProcessModelSettings
        {
            get
            {
                // True when the attribute text is absent and auto configuration is on. A missing
                // settings file counts as absent.
                return IsMainServerConfigFileHasPropertyString("isCustomProcessModelSettings=\"") == false
                    && MainServerSettings.Current.ProcessModelAutoConfig == true;
            }
        }
        #endregion

        #region FileHelpers

        /// <summary>
        /// Plain culture-sensitive IndexOf over the whole file text, not a parse of the file.
        /// Returns false when the file is missing or reading it throws.
        /// </summary>
        public static bool IsMainServerConfigFileHasPropertyString(string text)
        {
            if (AppsManager.HasMainServerSettingsFile == false) return false;
            try
            {
                var mainServerJson = File.ReadAllText(AppsManager.GetServerSettingsPath());
                return
                    mainServerJson.IndexOf(text) >= 0;
            }
            catch { }
            return false;
        }

        public static bool HasMainServerSettingsFile
        {
            get
            {
                return AppsManager.HasMainServerSettingsFile;
            }
        }
        #endregion

        private static void log(string text)
        {
            if (LogAppenderAction != null)
            {
                LogAppenderAction(text);
            }
        }
    }
}
