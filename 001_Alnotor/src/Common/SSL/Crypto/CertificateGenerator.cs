using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Alnotor.Common.SSL.SSLConfig;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace Alnotor.Common.SSL.Crypto
{
    /// <summary>
    /// Makes self-signed certificates with a new RSA key (SslDialog's test root and localhost
    /// certificate).
    /// </summary>
    public static class CertificateGenerator
    {
        /// <summary>
        /// The key goes into the machine key container that request.Parameters names (a new one
        /// when none is given) and stays there. Valid from now for request.ExpirationLength (one
        /// year when that is zero). The returned certificate holds the private key.
        /// </summary>
        public static X509Certificate2 CreateSelfSignedCertificate(CertificateGenerationRequest request)
        {
            int keySize = request.KeySize > 0 ? request.KeySize : 2048;
            RSAParameters keyParams = Utills.NewKey(keySize);
            AsymmetricCipherKeyPair keyPair = DotNetUtilities.GetRsaKeyPair(keyParams);
            var subject = Utills.ParseDN(request.Subject);
            TimeSpan validity = request.ExpirationLength > TimeSpan.Zero ? request.ExpirationLength : TimeSpan.FromDays(365);
            DateTime notBefore = DateTime.UtcNow;
            byte[] der = Utills.CreateCertificate(subject, keyPair.Public, subject, keyPair.Private, notBefore, notBefore.Add(validity),
                Utills.ToX509Extensions(request.Extensions), request.SignatureAlgorithm);
            CspParameters cspParams = request.Parameters == null ? null : new CspParameters(request.Parameters.ProviderType, request.Parameters.ProviderName, request.Parameters.KeyContainerName)
            {
                KeyNumber = request.Parameters.KeyNumber,
                Flags = request.Parameters.Flags
            };
            return Utills.WithKey(der, Utills.PersistKey(keyParams, true, cspParams));
        }
    }
}
