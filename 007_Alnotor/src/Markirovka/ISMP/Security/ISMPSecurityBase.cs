/*
 * Base for signers: derived classes supply the byte-level signing, while the string form of auth
 * signing and certificate lookup live here.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Alnotor.Markirovka.ISMP.Security
{
    public abstract class ISMPSecurityBase : IISMPSecurity
    {
        public abstract byte[] SignAuthData(byte[] data, string certificateThumb);

        public abstract string SignDocument(string document, string certificateThumb);

		public abstract string SignDocument(byte[] document, string certificateThumb);

		/// <summary>
		/// UTF-8 encodes the text, signs it via the derived byte overload, and Base64-encodes the
		/// result.
		/// </summary>
		public virtual string SignAuthData(string data, string certificateThumb)
        {
            byte[] bytesToSign = System.Text.Encoding.UTF8.GetBytes(data);
            byte[] sig = SignAuthData(bytesToSign, certificateThumb);
            return Convert.ToBase64String(sig);
        }

        /// <summary>
        /// Searches the machine's personal store first, then the current user's; returns the first
        /// match or null.
        /// </summary>
        public static X509Certificate2 FindCertificate(string certificateThumb)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);

            store.Open(OpenFlags.ReadOnly);

            try
            {
                foreach (X509Certificate2 cert in store.Certificates)
                {
                    // Case-insensitive, so "ab12" matches "AB12"; spaces or separators in the
                    // thumbprint are not stripped, and a null thumbprint matches nothing.
                    if (string.Compare(cert.Thumbprint, certificateThumb, true) == 0)
                        return cert;
                }
            }
            finally
            {
                // Runs even when the loop returns early.
                store.Close();
            }

            store = new X509Store(StoreName.My, StoreLocation.CurrentUser);

            store.Open(OpenFlags.ReadOnly);

            try
            {
                foreach (X509Certificate2 cert in store.Certificates)
                {
                    if (string.Compare(cert.Thumbprint, certificateThumb, true) == 0)
                        return cert;
                }
            }
            finally
            {
                store.Close();
            }

            return null;
        }
    }
}
