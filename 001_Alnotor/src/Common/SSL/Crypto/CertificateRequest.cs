using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace Alnotor.Common.SSL.Crypto
{
    /// <summary>
    /// Settings for CertificateGenerator.CreateSelfSignedCertificate; SslDialog builds one for the
    /// test root and one for the localhost certificate.
    /// </summary>
    public class CertificateGenerationRequest
    {
        /// <summary>
        /// Sets and gets the subject.
        /// </summary>
        private string subject;
        public string Subject
        {
            get
            {
                // Reading adds the "CN=" prefix and stores it back, so the change sticks. The
                // check is case-sensitive: "cn=x" becomes "CN=cn=x". A null or empty subject is
                // returned as is.
                if (!string.IsNullOrEmpty(subject) &&
                    subject.StartsWith("CN=") == false)
                    subject = "CN=" + subject; // enforce the CN= prefix
                return subject;
            }

            set { subject = value; }
        }

        /// <summary>
        /// Gets or sets the key size.
        /// </summary>
        public int KeySize { get; set; }

        public CspParameters Parameters { get; set; }

        /// <summary>
        /// Gets or sets the expiration length.
        /// </summary>
        public TimeSpan ExpirationLength { get; set; }

        /// <summary>
        /// Sets and gets the signature algorithm.
        /// </summary>
        public string SignatureAlgorithm { get; set; }


        public X509ExtensionCollection Extensions { get; set; }
    }

    /// <summary>
    /// Passed with the CA certificate to Signer.SignCertificate. SignIt copies the subordinate's
    /// validity length here.
    /// </summary>
    public class CertificateSigningRequest
    {
        /// <summary>
        /// Gets or sets the certificate.
        /// </summary>
        public X509Certificate2 Certificate { get; set; }

        /// <summary>
        /// Gets or sets the expiration length.
        /// </summary>
        public TimeSpan ExpirationLength { get; set; }

        /// <summary>
        /// Gets or sets the signature algorithm.
        /// </summary>
        public string SignatureAlgorithm { get; set; }

        /// <summary>
        /// Holds an AT_SPEC value cast to int; SignIt uses AT_SIGNATURE.
        /// </summary>
        public int KeySpecification { get; set; }

        public X509ExtensionCollection Extensions { get; set; }
    }
}
