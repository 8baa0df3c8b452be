/*
 * Signs data as CMS/PKCS#7 using a certificate found by thumbprint in the personal stores; auth
 * data gets an attached signature returned as raw bytes, documents a detached one returned as
 * Base64.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Alnotor.Markirovka.ISMP.Security
{
    public class ISMPCryptoAPISecurity : ISMPSecurityBase
    {
        public override byte[] SignAuthData(byte[] data, string certificateThumb)
        {
            // Attached: the encoded message embeds the signed data itself.
            byte[] res = SignInternal(data, certificateThumb, false);
            return res;
        }

        public override string SignDocument(string document, string certificateThumb)
        {
            byte[] bytesToSign = System.Text.Encoding.UTF8.GetBytes(document);

            byte[] result = SignInternal(bytesToSign, certificateThumb, true);

            return Convert.ToBase64String(result);
        }

        public override string SignDocument(byte[] document, string certificateThumb)
        {
            byte[] result = SignInternal(document, certificateThumb, true);
            return Convert.ToBase64String(result);
        }

        private byte[] SignInternal(byte[] data, string certificateThumb, bool detached)
        {
            var cert = FindCertificate(certificateThumb);
            // A missing certificate surfaces as MarkirovkaException; SignController turns it into
            // CertificateNoFound.
            if (cert == null) throw new MarkirovkaException(string.Format("Сертификат с отпечатком {0} не найден среди личных сертификатов.", certificateThumb));
            var contentInfo = new ContentInfo(data);
            var signedCms = new SignedCms(contentInfo, detached);
            var signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, cert);
            // The signing time becomes a signed attribute, so it is covered by the signature.
            signer.SignedAttributes.Add(new Pkcs9SigningTime(DateTime.Now));
            // Not silent, so the key provider may prompt the user, for example for a PIN.
            signedCms.ComputeSignature(signer, false);
            return signedCms.Encode();
        }
    }
}
