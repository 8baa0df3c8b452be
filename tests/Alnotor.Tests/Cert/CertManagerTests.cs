using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Alnotor.Common.SSL.Crypto;
using Alnotor.Common.SSL.SSLConfig;
using Alnotor.Infrastructure.CertManager;
using Xunit;

namespace Alnotor.Tests.Cert
{
    /// <summary>001: the certificate manager on the machine stores (Mono's, under /usr/share/.mono).</summary>
    public class CertManagerTests
    {
        const StoreLocation Machine = StoreLocation.LocalMachine;

        static string MakePfx(string subject, string password)
        {
            var cert = CertificateGenerator.CreateSelfSignedCertificate(new CertificateGenerationRequest { Subject = subject, KeySize = 1024 });
            string path = Path.Combine(ProgramRunner.TempDir(), "test.pfx");
            File.WriteAllBytes(path, cert.Export(X509ContentType.Pfx, password));
            return path;
        }

        static X509Certificate2 Find(string store, string hash)
        {
            return X509CertHelper.FindCert(store, hash, Machine);
        }

        // The private key a certificate carries is its own: same modulus as its public key.
        static void AssertOwnKey(X509Certificate2 cert)
        {
            Assert.Equal(((RSA)cert.PublicKey.Key).ExportParameters(false).Modulus, ((RSA)cert.PrivateKey).ExportParameters(false).Modulus);
        }

        static void Set(object target, Type type, string field, object value)
        {
            var member = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
            if (member is TextBox box) box.Text = (string)value; else ((RadioButton)member).Checked = (bool)value;
        }

        // The wizard asks again on a wrong password, then imports into MY with the key.
        [Fact]
        public void ImportWizardRejectsWrongPasswordThenImportsPfx()
        {
            string pfx = MakePfx("CN=import.test", "secret");
            using (var wizard = new ImportCertWizard(true, false))
            {
                Set(wizard, typeof(ImportCertWizard), "certPathTextBox", pfx);
                Set(wizard, typeof(ImportCertWizard), "passwordTextBox", "wrong");
                Assert.False(wizard.ImportCert());
                var errors = (ErrorProvider)typeof(TabWizard).GetField("errorProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard);
                var password = (Control)typeof(ImportCertWizard).GetField("passwordTextBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard);
                Assert.Equal("Invalid password", errors.GetError(password));

                Set(wizard, typeof(ImportCertWizard), "passwordTextBox", "secret");
                Assert.True(wizard.ImportCert());
                string hash = wizard.importedCert.GetCertHashString();
                try
                {
                    Assert.True(Find("MY", hash).HasPrivateKey);
                }
                finally
                {
                    X509CertHelper.DeleteCertificate("MY", Machine, hash);
                }
            }
        }

        // The selection dialog lists MY certificates with a key and the pending requests.
        [Fact]
        public void SelectionDialogListsCertificatesWithKeysAndPendingRequests()
        {
            var cert = X509CertHelper.CreateSelfSignedSslCert("list.test");
            CSR.GenerateCSR(null, true, "CN=pending.test", 1, true, out var pending);
            try
            {
                using (var dialog = new CertSelectionDialog())
                {
                    var mgmt = (CertMgmtControl)typeof(CertSelectionDialog).GetField("certMgmtControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                    Assert.NotNull(mgmt.mainCertStoreControl.GetItemByCertHash(cert.GetCertHashString()));
                    Assert.NotNull(mgmt.csrCertStoreControl.GetItemByCertHash(pending.GetCertHashString()));
                }
            }
            finally
            {
                X509CertHelper.DeleteCertificate("MY", Machine, cert.GetCertHashString());
                X509CertHelper.DeleteCertificate("REQUEST", Machine, pending.GetCertHashString());
            }
        }

        // Back up a certificate with its key over an older file, then re-import it from the file.
        [Fact]
        public void ExportWithKeyAndReimport()
        {
            var cert = X509CertHelper.CreateSelfSignedSslCert("export.test");
            string hash = cert.GetCertHashString();
            string file = Path.Combine(ProgramRunner.TempDir(), "backup.pfx");
            File.WriteAllBytes(file, new byte[8192]); // an older, bigger backup under the same name
            try
            {
                X509CertHelper.ExportCertToFile("MY", Machine, hash, file, X509ContentType.Pfx, "pw");
                AssertOwnKey(new X509Certificate2(file, "pw"));
                Assert.True(X509CertHelper.ReimportCertToLocalMachineStoreFromFileAsNonExportable(file, "pw"));
                Assert.True(Find("MY", hash).HasPrivateKey);
                Assert.False(X509CertHelper.ReimportCertToLocalMachineStoreFromFileAsNonExportable(file + ".missing", "pw"));
                Assert.False(X509CertHelper.IsKeyExportable("MY", Machine, "00"));
            }
            finally
            {
                X509CertHelper.DeleteCertificate("MY", Machine, hash);
            }
        }

        // Whatever key the generator draws, a certificate's PFX reads back with that key.
        [Fact]
        public void GeneratedCertificatesReadBackFromTheirPfxWithTheirKeys()
        {
            var container = new CspParameters { KeyContainerName = "Alnotor.Tests.pfx", Flags = CspProviderFlags.UseMachineKeyStore };
            for (int i = 0; i < 300; i++)
            {
                var cert = CertificateGenerator.CreateSelfSignedCertificate(new CertificateGenerationRequest { Subject = "pfx.test", KeySize = 512, Parameters = container });
                Assert.True(new X509Certificate2(cert.Export(X509ContentType.Pfx, ""), "").HasPrivateKey, "key " + i);
            }
        }

        // A CSR (PEM text, as PersistCsrDialog saves it) whose key waits in REQUEST.
        [Fact]
        public void CsrIsMadeWithItsPendingKey()
        {
            string csr = CSR.GenerateCSR(null, true, "CN=csr.test, O=Alnotor", 2, true, out var pending);
            try
            {
                Assert.StartsWith("-----BEGIN NEW CERTIFICATE REQUEST-----", csr);
                Assert.EndsWith("-----END NEW CERTIFICATE REQUEST-----", csr);
                var request = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest(Convert.FromBase64String(csr.Replace("-----BEGIN NEW CERTIFICATE REQUEST-----", "").Replace("-----END NEW CERTIFICATE REQUEST-----", "")));
                Assert.True(request.Verify());
                Assert.Equal(2048, Find("REQUEST", pending.GetCertHashString()).PublicKey.Key.KeySize);
                Assert.True(Find("REQUEST", pending.GetCertHashString()).HasPrivateKey);
                using (var dialog = new PersistCsrDialog(csr))
                    Assert.Equal(csr, dialog.CSR);
                Assert.Throws<ArgumentException>(() => CSR.GenerateCSR(null, true, "CN=csr.test", 17, true, out pending));
            }
            finally
            {
                X509CertHelper.DeleteCertificate("REQUEST", Machine, pending.GetCertHashString());
            }
        }

        // A self-signed test certificate for a host, issued by the local test root, found again by its CN.
        [Fact]
        public void SelfSignedCertificateForHostIsIssuedByTestRoot()
        {
            // From a store without the test root: the first test certificate makes it.
            foreach (var old in X509CertHelper.FindCertificates("ROOT", Machine, X509FindType.FindBySubjectName, "Don't trust. Use for SSL testing only.") ?? new X509Certificate2Collection())
                X509CertHelper.DeleteCertificate("ROOT", Machine, old.GetCertHashString());
            var cert = X509CertHelper.CreateSelfSignedSslCert("127.0.0.5", "Description=Test SSL certificate. Not for production. Don't trust.");
            try
            {
                Assert.Equal("127.0.0.5", X509CertHelper.GetCNValue(cert.Subject));
                Assert.Equal("Don't trust. Use for SSL testing only.", X509CertHelper.GetCNValue(cert.Issuer));
                Assert.Equal(cert.Thumbprint, X509CertHelper.FindSelfSignedCertByCN("127.0.0.5").Thumbprint);
                AssertOwnKey(Find("MY", cert.GetCertHashString()));
                var root = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(X509CertHelper.GetObnoRelTempSigningCert());
                Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(cert).Verify(root.GetPublicKey());
                Assert.Throws<Exception>(() => X509CertHelper.CreateSelfSignedSslCert("host.test", "no-equals-sign"));
            }
            finally
            {
                X509CertHelper.DeleteCertificate("MY", Machine, cert.GetCertHashString());
            }
        }

        // A CA certificate from a store signs the CSR; the PEM answer merges with the pending key into MY.
        [Fact]
        public void SignedCsrMergesWithItsPendingRequest()
        {
            var root = X509CertHelper.GetObnoRelTempSigningCert();
            string csr = CSR.GenerateCSR(null, true, "CN=merge.test", 1, false, out var pending);
            string signed = Alnotor.Common.SSL.SSLConfig.Signer.Sign(csr, 30, root.GetCertHashString(), "ROOT", out string name);
            Assert.Contains("merge.test", name);

            var merged = CSR.MergeX509("-----BEGIN CERTIFICATE-----\r\n" + signed + "\r\n-----END CERTIFICATE-----");
            try
            {
                Assert.Equal(root.Subject, merged.Issuer);
                Assert.InRange((merged.NotAfter - DateTime.Now).TotalDays, 29, 31);
                Assert.True(Find("MY", merged.GetCertHashString()).HasPrivateKey);
                Assert.Null(Find("REQUEST", pending.GetCertHashString()));
                Assert.ThrowsAny<Exception>(() => CSR.MergeX509(signed));
            }
            finally
            {
                X509CertHelper.DeleteCertificate("MY", Machine, merged.GetCertHashString());
            }
        }

        // A request whose signature does not match its key is refused.
        [Fact]
        public void SignRefusesTamperedCsr()
        {
            var root = X509CertHelper.GetObnoRelTempSigningCert();
            string csr = CSR.GenerateCSR(null, true, "CN=tampered.test", 1, false, out var pending);
            X509CertHelper.DeleteCertificate("REQUEST", Machine, pending.GetCertHashString());
            byte[] der = Convert.FromBase64String(csr);
            der[der.Length - 5] ^= 0xFF;
            Assert.ThrowsAny<Exception>(() => Alnotor.Common.SSL.SSLConfig.Signer.Sign(Convert.ToBase64String(der), 30, root.GetCertHashString(), "ROOT", out string _));
        }

        // Renewing makes a new request with the old certificate's subject and key size.
        [Fact]
        public void RenewalRequestKeepsSubject()
        {
            var cert = X509CertHelper.CreateSelfSignedSslCert("renew.test");
            X509Certificate2 pending = null;
            try
            {
                string csr = CSR.IssueRenewalCSR("MY", cert.GetCertHashString(), out pending);
                Assert.StartsWith("-----BEGIN NEW CERTIFICATE REQUEST-----", csr);
                Assert.Equal("renew.test", X509CertHelper.GetCNValue(pending.Subject));
                Assert.NotNull(Find("REQUEST", pending.GetCertHashString()));
                Assert.ThrowsAny<Exception>(() => CSR.IssueRenewalCSR("MY", "00", out var _));
            }
            finally
            {
                X509CertHelper.DeleteCertificate("MY", Machine, cert.GetCertHashString());
                if (pending != null) X509CertHelper.DeleteCertificate("REQUEST", Machine, pending.GetCertHashString());
            }
        }

        // Without a window, a localhost certificate signed by the test root is made (once) and bound to the port.
        [Fact]
        public void GenerateCertificateIfNotExistBindsLocalhostCertificate()
        {
            Environment.SetEnvironmentVariable("HTTPSYS_CONFIG_DIR", ProgramRunner.TempDir());
            var app = Guid.NewGuid();
            CertMainModule.GenerateCertificateIfNotExist(app, 44300, true);
            var binding = Assert.Single(SslConfigItem.GetApplicationSslItems(app, 44300, null));
            var cert = Find("MY", binding.HashString);
            Assert.Equal("localhost", X509CertHelper.GetCNValue(cert.Subject));
            Assert.Equal("Don't trust. Use for SSL testing only.", X509CertHelper.GetCNValue(cert.Issuer));
            Assert.True(cert.HasPrivateKey);

            CertMainModule.GenerateCertificateIfNotExist(app, 44300, true);
            Assert.Equal(binding.HashString, Assert.Single(SslConfigItem.GetApplicationSslItems(app, 44300, null)).HashString);
            Environment.SetEnvironmentVariable("HTTPSYS_CONFIG_DIR", null);
        }

        // The start: the certificate selection dialog comes up and stays until closed.
        [Fact]
        public void ProgramShowsSelectionDialog()
        {
            string exe = Path.Combine(ProgramRunner.Dir, "Alnotor.CertManager.exe");
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                bool exited = p.WaitForExit(5000);
                if (!exited) p.Kill();
                Assert.False(exited, exited ? p.StandardError.ReadToEnd() : "");
            }
        }
    }
}
