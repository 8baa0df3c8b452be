using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Alnotor.Common.SSL.Crypto;
using Alnotor.Common.SSL.SSLConfig;

namespace Alnotor.Infrastructure.CertManager
{
    /// <summary>
    /// Makes the "localhost" test certificate signed by the local test root, for SslDialog and for
    /// CertMainModule.GenerateCertificateIfNotExist, which needs no window.
    /// </summary>
    public static class LocalhostCertificateGenerator
    {
        /// <summary>
        /// Gets the new certificate.
        /// </summary>
        /// <returns>The new certificate.</returns>
        public static X509Certificate2 GenerateCertificatePossiblyKillingOldRoot()
        {
            // killedOldRoot starts true to allow one retry. After the first removal of the test
            // root it becomes false, so a second key-set failure rethrows.
            X509Certificate2 certificate = null;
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
                            X509Certificate2 rootCertViaSubject = X509CertHelper.FindCert("ROOT", StoreLocation.LocalMachine, X509FindType.FindBySubjectName, X509CertHelper.obnorelSelfSigningCertCN);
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
        /// Finds or creates a localhost certificate signed by the local test root.
        /// </summary>
        /// <returns></returns>
        public static X509Certificate2 GenerateNew()
        {
            // An existing localhost certificate is reused, so no new root or key is created.
            X509Certificate2 certificate = X509CertHelper.FindSelfSignedCertByCN("localhost");
            if (certificate == null)
            {
                // Let's make one ourselves and sign it with our test root:
                {
                    // The search string must match the CN given in CreateCertificateAuthority.
                    // Otherwise a new root would be added on every run.
                    var rootCert = X509CertHelper.FindCert("ROOT", StoreLocation.LocalMachine, X509FindType.FindBySubjectName, X509CertHelper.obnorelSelfSigningCertCN);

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
                        nc = X509CertHelper.CopyWithKey(nc, (RSA)certificate.PrivateKey);
                        StoreCert(StoreName.My, StoreLocation.LocalMachine, nc);
                        certificate = nc;
                    }
                }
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
                X509CertHelper.KeepPrivateKey(cert);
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

    }
}
