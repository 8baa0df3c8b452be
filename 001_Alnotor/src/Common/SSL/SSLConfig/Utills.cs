using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using X509Extension = Org.BouncyCastle.Asn1.X509.X509Extension;

namespace Alnotor.Common.SSL.SSLConfig
{
	/// <summary>
	/// Certificate requests and certificates made in managed code. Keys are RSA keys kept in
	/// machine key containers; requests and certificates are encoded with BouncyCastle, since
	/// Mono's CertificateRequest is not implemented.
	/// </summary>
	public static class Utills
	{
		private const string DefaultSignatureAlgorithm = "SHA256WITHRSA";

		/// <summary>
		/// Makes a new key and a PKCS#10 request for dn asking for the extended key usages in
		/// ekuOids (comma separated). Like the Windows enrollment it leaves the pending request in
		/// the machine REQUEST store as a self-signed certificate holding the new key, and returns
		/// that certificate. pkcs10 is base64 in 64-character lines, each ending in CRLF.
		/// </summary>
		public static X509Certificate2 GeneratePkcs10(string dn, string ekuOids, int bits, bool exportable, out string pkcs10)
		{
			RSAParameters keyParams = NewKey(bits);
			AsymmetricCipherKeyPair keyPair = DotNetUtilities.GetRsaKeyPair(keyParams);
			X509Name subject = ParseDN(dn);

			var extensions = new Dictionary<DerObjectIdentifier, X509Extension>();
			if (!string.IsNullOrEmpty(ekuOids))
			{
				var usages = new ArrayList();
				foreach (string oid in ekuOids.Split(','))
				{
					usages.Add(new DerObjectIdentifier(oid.Trim()));
				}
				extensions[X509Extensions.ExtendedKeyUsage] = new X509Extension(false, new DerOctetString(new ExtendedKeyUsage((IEnumerable)usages)));
			}
			X509Extensions requested = new X509Extensions(extensions);

			var attribute = new AttributePkcs(PkcsObjectIdentifiers.Pkcs9AtExtensionRequest, new DerSet(requested));
			var request = new Pkcs10CertificationRequest(new Asn1SignatureFactory(DefaultSignatureAlgorithm, keyPair.Private), subject, keyPair.Public, new DerSet(attribute));
			pkcs10 = ToBase64Lines(request.GetDerEncoded());

			byte[] der = CreateCertificate(subject, keyPair.Public, subject, keyPair.Private, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(1), requested, null);
			X509Certificate2 pending = WithKey(der, PersistKey(keyParams, exportable, null));
			X509Store store = new X509Store("REQUEST", StoreLocation.LocalMachine);
			store.Open(OpenFlags.ReadWrite);
			try
			{
				store.Add(pending);
				X509CertHelper.KeepPrivateKey(pending);
			}
			finally
			{
				store.Close();
			}
			return pending;
		}

		/// <summary>
		/// A new RSA key of bits bits. Mono writes a key into a PFX with D, P, Q, DP, DQ and InverseQ padded to full
		/// length, and its PFX import drops a key whose integer so begins with a zero byte (about one key in
		/// seventy-five): under Mono such a key is drawn again.
		/// </summary>
		internal static RSAParameters NewKey(int bits)
		{
			while (true)
			{
				using (var temp = new RSACryptoServiceProvider(bits))
				{
					temp.PersistKeyInCsp = false;
					RSAParameters p = temp.ExportParameters(true);
					if (Type.GetType("Mono.Runtime") == null || Array.TrueForAll(new[] { p.D, p.P, p.Q, p.DP, p.DQ, p.InverseQ }, v => v[0] != 0))
						return p;
				}
			}
		}

		/// <summary>
		/// Parses a distinguished name such as "CN=localhost, Description=Test". Besides the
		/// names BouncyCastle knows it accepts Description (2.5.4.13), which Windows also does.
		/// </summary>
		internal static X509Name ParseDN(string dn)
		{
			var lookup = new Hashtable(X509Name.DefaultLookup);
			lookup["description"] = new DerObjectIdentifier("2.5.4.13");
			return new X509Name(false, lookup, dn);
		}

		internal static X509Name ToX509Name(X500DistinguishedName name)
		{
			return X509Name.GetInstance(Asn1Object.FromByteArray(name.RawData));
		}

		/// <summary>Encodes and signs an X.509 v3 certificate; returns its DER bytes.</summary>
		internal static byte[] CreateCertificate(X509Name subject, AsymmetricKeyParameter subjectKey, X509Name issuer, AsymmetricKeyParameter issuerKey,
			DateTime notBefore, DateTime notAfter, X509Extensions extensions, string signatureAlgorithm)
		{
			var generator = new X509V3CertificateGenerator();
			byte[] serial = new byte[8];
			using (var rng = new RNGCryptoServiceProvider())
			{
				rng.GetBytes(serial);
			}
			serial[0] &= 0x7f;
			generator.SetSerialNumber(new BigInteger(1, serial));
			generator.SetSubjectDN(subject);
			generator.SetIssuerDN(issuer);
			generator.SetNotBefore(notBefore);
			generator.SetNotAfter(notAfter);
			generator.SetPublicKey(subjectKey);
			if (extensions != null)
			{
				foreach (DerObjectIdentifier oid in extensions.ExtensionOids)
				{
					X509Extension ext = extensions.GetExtension(oid);
					generator.AddExtension(oid, ext.IsCritical, ext.GetParsedValue());
				}
			}
			string algorithm = string.IsNullOrEmpty(signatureAlgorithm) || signatureAlgorithm == "1.2.840.113549.1.1.11" ? DefaultSignatureAlgorithm : signatureAlgorithm;
			return generator.Generate(new Asn1SignatureFactory(algorithm, issuerKey)).GetEncoded();
		}

		/// <summary>Copies .NET certificate extensions into BouncyCastle ones.</summary>
		internal static X509Extensions ToX509Extensions(X509ExtensionCollection extensions)
		{
			var result = new Dictionary<DerObjectIdentifier, X509Extension>();
			if (extensions != null)
			{
				foreach (System.Security.Cryptography.X509Certificates.X509Extension ext in extensions)
				{
					result[new DerObjectIdentifier(ext.Oid.Value)] = new X509Extension(ext.Critical, new DerOctetString(ext.RawData));
				}
			}
			return new X509Extensions(result);
		}

		/// <summary>
		/// Puts a private key into a machine key container: the one cspParams names, or a new
		/// one. A non-exportable key can no longer be read back from the container.
		/// </summary>
		internal static RSACryptoServiceProvider PersistKey(RSAParameters keyParams, bool exportable, CspParameters cspParams)
		{
			if (cspParams == null)
			{
				cspParams = new CspParameters
				{
					KeyContainerName = Guid.NewGuid().ToString(),
					Flags = CspProviderFlags.UseMachineKeyStore
				};
			}
			if (!exportable)
			{
				cspParams.Flags |= CspProviderFlags.UseNonExportableKey;
			}
			var key = new RSACryptoServiceProvider(cspParams);
			key.PersistKeyInCsp = true;
			key.ImportParameters(keyParams);
			return key;
		}

		internal static X509Certificate2 WithKey(byte[] der, RSA key)
		{
			return X509CertHelper.CopyWithKey(new X509Certificate2(der), key);
		}

		internal static string ToBase64Lines(byte[] data)
		{
			string b64 = Convert.ToBase64String(data);
			var sb = new StringBuilder();
			for (int i = 0; i < b64.Length; i += 64)
			{
				sb.Append(b64, i, Math.Min(64, b64.Length - i)).Append("\r\n");
			}
			return sb.ToString();
		}
	}
}
