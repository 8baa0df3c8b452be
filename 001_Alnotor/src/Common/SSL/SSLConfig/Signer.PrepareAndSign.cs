using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Alnotor.Common.SSL.Crypto;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;

namespace Alnotor.Common.SSL.SSLConfig
{
	public partial class Signer
	{
		/// <summary>
		/// Builds the certificate for a decoded request: its subject and public key, issued by
		/// the signing certificate's subject, valid from a day ago for days days, and signs it
		/// (SHA-256 with RSA) with the provider's key of type keySpec. Windows only.
		/// </summary>
		private unsafe static byte[] PrepareAndSignCertificate(Win32API.CERT_REQUEST_INFO request, int days, Win32API.CERT_INFO* issuer, IntPtr hCryptProv, uint keySpec)
		{
			byte[] serial = new byte[SerialNumberBufSize];
			using (var rng = new RNGCryptoServiceProvider())
			{
				rng.GetBytes(serial);
			}
			// The serial number is little-endian here; a clear top bit keeps it positive.
			serial[SerialNumberBufSize - 1] &= 0x7f;
			IntPtr algorithmOid = Marshal.StringToHGlobalAnsi("1.2.840.113549.1.1.11");
			try
			{
				fixed (byte* pSerial = serial)
				{
					Win32API.CERT_INFO certInfo = default(Win32API.CERT_INFO);
					certInfo.dwVersion = CERT_V3;
					certInfo.SerialNumber.cbData = (uint)serial.Length;
					certInfo.SerialNumber.pbData = (IntPtr)pSerial;
					certInfo.SignatureAlgorithm.pszObjId = algorithmOid;
					certInfo.Issuer = issuer->Subject;
					certInfo.NotBefore = FileTimeFromDateTime(DateTime.UtcNow.AddDays(-1.0));
					certInfo.NotAfter = FileTimeFromDateTime(DateTime.UtcNow.AddDays(days));
					certInfo.Subject = request.Subject;
					certInfo.SubjectPublicKeyInfo = request.SubjectPublicKeyInfo;
					uint size = 0u;
					VerifySuccess("Getting signed certificate size", Win32API.All.CryptSignAndEncodeCertificate(hCryptProv, keySpec, X509_AND_PKCS7_ASN_ENCODING, X509_CERT_TO_BE_SIGNED, &certInfo, &certInfo.SignatureAlgorithm, null, null, &size));
					byte[] result = new byte[size];
					fixed (byte* pResult = result)
					{
						VerifySuccess("Signing certificate", Win32API.All.CryptSignAndEncodeCertificate(hCryptProv, keySpec, X509_AND_PKCS7_ASN_ENCODING, X509_CERT_TO_BE_SIGNED, &certInfo, &certInfo.SignatureAlgorithm, null, pResult, &size));
					}
					if (size != result.Length)
					{
						Array.Resize(ref result, (int)size);
					}
					return result;
				}
			}
			finally
			{
				Marshal.FreeHGlobal(algorithmOid);
			}
		}

		/// <summary>
		/// Sign without CryptoAPI: the request's signature is verified, and the certificate
		/// (subject, public key and requested extensions of the request) is issued by the signing
		/// certificate found by hash in the machine store, with its private key.
		/// </summary>
		private static byte[] ManagedSign(byte[] csr, int days, byte[] signingCertHash, string signingCertStoreName, out string certName)
		{
			var request = new Pkcs10CertificationRequest(csr);
			if (!request.Verify())
			{
				throw new Exception("CSR's integrity check failed: its signature does not match its public key.");
			}
			CertificationRequestInfo info = request.GetCertificationRequestInfo();
			certName = info.Subject.ToString();
			X509Certificate2 signingCert = X509CertHelper.FindCert(signingCertStoreName, StoreLocation.LocalMachine, X509FindType.FindByThumbprint, BitConverter.ToString(signingCertHash).Replace("-", ""));
			if (signingCert == null || !signingCert.HasPrivateKey)
			{
				throw new Exception(string.Format("Signing certificate with a private key was not found in store {0}.", signingCertStoreName));
			}
			X509Extensions extensions = null;
			foreach (Asn1Encodable attribute in info.Attributes)
			{
				AttributePkcs attr = AttributePkcs.GetInstance(attribute);
				if (attr.AttrType.Equals(PkcsObjectIdentifiers.Pkcs9AtExtensionRequest))
				{
					extensions = X509Extensions.GetInstance(attr.AttrValues[0]);
				}
			}
			AsymmetricCipherKeyPair issuerKey = DotNetUtilities.GetRsaKeyPair((RSA)signingCert.PrivateKey);
			return Utills.CreateCertificate(info.Subject, request.GetPublicKey(), Utills.ToX509Name(signingCert.SubjectName), issuerKey.Private,
				DateTime.UtcNow.AddDays(-1.0), DateTime.UtcNow.AddDays(days), extensions, null);
		}

		/// <summary>
		/// SignCertificate without CryptoAPI: request.Certificate's subject and public key,
		/// issued and signed by CACert, valid from a day ago for request.ExpirationLength.
		/// </summary>
		private static byte[] ManagedSignCertificate(CertificateSigningRequest request, X509Certificate2 CACert)
		{
			X509Certificate2 caCert = X509CertHelper.WithStoredKey(CACert);
			AsymmetricCipherKeyPair issuerKey = DotNetUtilities.GetRsaKeyPair((RSA)caCert.PrivateKey);
			var subjectKey = DotNetUtilities.GetRsaPublicKey((RSA)request.Certificate.PublicKey.Key);
			return Utills.CreateCertificate(Utills.ToX509Name(request.Certificate.SubjectName), subjectKey, Utills.ToX509Name(caCert.SubjectName), issuerKey.Private,
				DateTime.UtcNow.AddDays(-1.0), DateTime.UtcNow.Add(request.ExpirationLength), Utills.ToX509Extensions(request.Extensions), request.SignatureAlgorithm);
		}
	}
}
