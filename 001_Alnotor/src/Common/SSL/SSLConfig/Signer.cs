/*
 * Signs PKCS#10 certificate requests with a CA certificate from the local machine store through
 * CryptoAPI, handing over to managed code on platforms other than Win32NT. The string Sign
 * overloads only convert a thumbprint to hash bytes and base64 to DER before reaching the
 * byte-array Sign. That method finds the signer and acquires its key provider, decodes the request
 * and checks its self-signature, then has PrepareAndSignCertificate build the result.
 * SignCertificate is a separate path: it copies the request certificate's fields, sets validity,
 * extensions and issuer, and calls CryptSignAndEncodeCertificate. Native buffers, contexts and
 * handles are released in finally blocks of the method that owns them.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices.ComTypes;
using Alnotor.Common.SSL.Crypto;
using MultiLang;

namespace Alnotor.Common.SSL.SSLConfig
{
	public partial class Signer
	{
		private const uint CERT_FIND_SUBJECT_STR = 524295u;

		private const uint CERT_FIND_HASH = 65536u;

		private const uint CERT_KEY_PROV_INFO_PROP_ID = 2u;

		/// <summary>
		/// Appears as the literal 65537 in the calls below: certificate and PKCS#7 encodings
		/// combined.
		/// </summary>
		private const uint X509_AND_PKCS7_ASN_ENCODING = 65537u;

		private const int CRYPT_MACHINE_KEYSET = 32;

		private const int CERT_V3 = 2;

		private const int SerialNumberBufSize = 8;

		private const uint CERT_STORE_PROV_SYSTEM_W = 10u;

		private const int CERT_SYSTEM_STORE_LOCAL_MACHINE_ID = 2;

		private const int CERT_SYSTEM_STORE_LOCATION_SHIFT = 16;

		/// <summary>
		/// Equals CERT_SYSTEM_STORE_LOCAL_MACHINE_ID shifted by CERT_SYSTEM_STORE_LOCATION_SHIFT: 2
		/// &lt;&lt; 16 = 131072.
		/// </summary>
		private const int CERT_SYSTEM_STORE_LOCAL_MACHINE = 131072;

		private const int CERT_STORE_READONLY_FLAG = 32768;

		/// <summary>
		/// Structure type passed to CryptDecodeObjectEx to decode a request's to-be-signed part.
		/// </summary>
		private static readonly IntPtr X509_CERT_REQUEST_TO_BE_SIGNED = new IntPtr(4);

		public static readonly IntPtr X509_CERT_TO_BE_SIGNED = new IntPtr(2);

		public const int CERT_X500_NAME_STR = 3;

		public const int AT_SIGNATURE = 2;

		public const int AT_KEYEXCHANGE = 1;

		public static string Sign(string csr, int days, string signingCertHash, string signingCertStoreName, out string certName)
		{
			// The lookup only turns the thumbprint text into the raw hash bytes used by the next
			// overload.
			X509Certificate2 x509Certificate = X509CertHelper.FindCert(signingCertStoreName, StoreLocation.LocalMachine, X509FindType.FindByThumbprint, signingCertHash);
			return Sign(csr, days, x509Certificate.GetCertHash(), signingCertStoreName, out certName);
		}

		/// <summary>
		/// Takes base64 and returns base64; the request is decoded to DER here and the signed
		/// certificate encoded on return.
		/// </summary>
		public static string Sign(string csr, int days, byte[] signingCertHash, string signingCertStoreName, out string certName)
		{
			byte[] csr2 = Convert.FromBase64String(csr);
			byte[] bytes = Sign(csr2, days, signingCertHash, signingCertStoreName, out certName);
			return Convert.ToBase64String(bytes);
		}

		public unsafe static byte[] Sign(byte[] csr, int days, byte[] signingCertHash, string signingCertStoreName, out string certName)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return ManagedSign(csr, days, signingCertHash, signingCertStoreName, out certName);
			}
			// Each native resource starts at zero or null so the finally block releases only what
			// was actually obtained, whichever step threw.
			IntPtr hCryptProv = IntPtr.Zero;
			byte[] result;
			Win32API.CERT_CONTEXT* ptr = null;
			Win32API.CERT_REQUEST_INFO cERT_REQUEST_INFO = default(Win32API.CERT_REQUEST_INFO);
			IntPtr zero = IntPtr.Zero;
			try
			{
				ptr = FindSigningCert(signingCertHash, signingCertStoreName, out hCryptProv, out var keyType);
				cERT_REQUEST_INFO = LoadCSRAndVerifyItsSignature(csr, out zero, out certName);
				result = PrepareAndSignCertificate(cERT_REQUEST_INFO, days, ptr->pCertInfo, hCryptProv, keyType);
			}
			finally
			{
				// The decoded request buffer is freed only here, after signing, because the
				// CERT_REQUEST_INFO fields point into it.
				if (zero != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(zero);
				}
				if (hCryptProv != IntPtr.Zero)
				{
					Win32API.All.CryptReleaseContext(hCryptProv, 0u);
				}
				if (ptr != null)
				{
					Win32API.All.CertFreeCertificateContext(ptr);
				}
			}
			return result;
		}

		/// <summary>
		/// These overloads reduce a pointer, handle or BOOL-style int to a bool, with null or zero
		/// meaning failure.
		/// </summary>
		private unsafe static void VerifySuccess(string step, void* pointer)
		{
			VerifySuccess(step, pointer != null);
		}

		private static void VerifySuccess(string step, IntPtr pointer)
		{
			VerifySuccess(step, pointer != IntPtr.Zero);
		}

		private static void VerifySuccess(string step, int success)
		{
			VerifySuccess(step, success != 0);
		}

		private static void VerifySuccess(string step, bool success)
		{
			if (!success)
			{
				// Reads the error code right after the failed call, before another native call can
				// overwrite it; code 5 shows as "= 5 (0x5)" beside the system message.
				int lastWin32Error = Marshal.GetLastWin32Error();
				Win32Exception ex = new Win32Exception(lastWin32Error);
				throw new Exception(string.Format(TR.Translate("Ammp9A-489", "{2} while {0}: LastError = {1} (0x{1:X})"), step, lastWin32Error, ex.Message), ex);
			}
		}

		/// <summary>
		/// Reads the CA's key provider info (property 2, CERT_KEY_PROV_INFO_PROP_ID) with a size
		/// call and a fill call, acquires that provider, and signs an edited copy of the request
		/// certificate's CERT_INFO.
		/// </summary>
		public static byte[] SignCertificate(CertificateSigningRequest request, X509Certificate2 CACert)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return ManagedSignCertificate(request, CACert);
			}
			IntPtr phProv = IntPtr.Zero;
			IntPtr intPtr = IntPtr.Zero;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				Win32Native.CERT_INFO cERT_INFO = (Win32Native.CERT_INFO)Marshal.PtrToStructure(((Win32Native.CERT_CONTEXT)Marshal.PtrToStructure(CACert.Handle, typeof(Win32Native.CERT_CONTEXT))).pCertInfo, typeof(Win32Native.CERT_INFO));
				uint pcbData = 0u;
				// The first call, with a zero buffer, only reports the needed size in pcbData.
				if (!Win32Native.CertGetCertificateContextProperty(CACert.Handle, 2u, intPtr, ref pcbData))
				{
					throw new CryptographicException(Marshal.GetLastWin32Error());
				}
				intPtr = Win32Native.LocalAlloc(0u, new IntPtr(pcbData));
				if (!Win32Native.CertGetCertificateContextProperty(CACert.Handle, 2u, intPtr, ref pcbData))
				{
					throw new CryptographicException(Marshal.GetLastWin32Error());
				}
				Win32Native.CRYPT_KEY_PROV_INFO cRYPT_KEY_PROV_INFO = (Win32Native.CRYPT_KEY_PROV_INFO)Marshal.PtrToStructure(intPtr, typeof(Win32Native.CRYPT_KEY_PROV_INFO));
				if (!Win32Native.CryptAcquireContext(ref phProv, cRYPT_KEY_PROV_INFO.pwszContainerName, cRYPT_KEY_PROV_INFO.pwszProvName, cRYPT_KEY_PROV_INFO.dwProvType, cRYPT_KEY_PROV_INFO.dwFlags))
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}
				Win32Native.CERT_INFO cERT_INFO2 = (Win32Native.CERT_INFO)Marshal.PtrToStructure(((Win32Native.CERT_CONTEXT)Marshal.PtrToStructure(request.Certificate.Handle, typeof(Win32Native.CERT_CONTEXT))).pCertInfo, typeof(Win32Native.CERT_INFO));
				// Falls back to OID 1.2.840.113549.1.1.11 (SHA-256 with RSA) when the request
				// names no algorithm.
				Win32Native.CRYPT_ALGORITHM_IDENTIFIER cRYPT_ALGORITHM_IDENTIFIER = new Win32Native.CRYPT_ALGORITHM_IDENTIFIER
				{
					pszObjId = (string.IsNullOrEmpty(request.SignatureAlgorithm) ? "1.2.840.113549.1.1.11" : request.SignatureAlgorithm)
				};
				// Validity starts one day before now, so a clock up to a day behind still accepts
				// the certificate, and ends ExpirationLength after now.
				cERT_INFO2.NotBefore = FileTimeFromDateTime(DateTime.UtcNow.AddDays(-1.0));
				cERT_INFO2.NotAfter = FileTimeFromDateTime(DateTime.UtcNow.Add(request.ExpirationLength));
				// Only the first pointer from ConvertExtensions is used, as the start of the
				// extension array; the count is 0 when Extensions is null.
				IntPtr intPtr2 = CertUtil.ConvertExtensions(request.Extensions)[0];
				cERT_INFO2.cExtension = (uint)((request.Extensions == null) ? 0 : request.Extensions.Count);
				cERT_INFO2.rgExtension = intPtr2;
				cERT_INFO2.SignatureAlgorithm = cRYPT_ALGORITHM_IDENTIFIER;
				// The issuer becomes the CA's subject name, tying the new certificate to its
				// signer.
				cERT_INFO2.Issuer = cERT_INFO.Subject;
				byte[] array = null;
				uint pcbSignedEncodedContent = 0u;
				// 65537 is the combined encoding and 2 the X509_CERT_TO_BE_SIGNED type; this call
				// with a null buffer returns the size, and the next one fills an array of exactly
				// that size.
				if (!Win32Native.CryptSignAndEncodeCertificate(phProv, (uint)request.KeySpecification, 65537u, 2u, ref cERT_INFO2, ref cRYPT_ALGORITHM_IDENTIFIER, IntPtr.Zero, null, ref pcbSignedEncodedContent))
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}
				array = new byte[(int)pcbSignedEncodedContent];
				if (!Win32Native.CryptSignAndEncodeCertificate(phProv, (uint)request.KeySpecification, 65537u, 2u, ref cERT_INFO2, ref cRYPT_ALGORITHM_IDENTIFIER, IntPtr.Zero, array, ref pcbSignedEncodedContent))
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}
				return array;
			}
			finally
			{
				if (phProv != IntPtr.Zero)
				{
					Win32Native.CryptReleaseContext(phProv, 0u);
				}
				if (intPtr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(intPtr);
				}
			}
		}

		/// <summary>
		/// ToFileTime gives 100-nanosecond intervals since 1601 UTC; the 64-bit value is split into
		/// high and low 32-bit halves, and the low cast keeps the bottom 32 bits.
		/// </summary>
		internal static System.Runtime.InteropServices.ComTypes.FILETIME FileTimeFromDateTime(DateTime date)
		{
			long fileTime = date.ToFileTime();
			return new System.Runtime.InteropServices.ComTypes.FILETIME
			{
				dwHighDateTime = (int)(fileTime >> 32),
				dwLowDateTime = (int)fileTime
			};
		}

		/// <summary>
		/// Returns the decoded request and hands buf to the caller, who must free it with
		/// FreeCoTaskMem after using the struct, since its pointers refer into buf. certificateName
		/// receives the subject in X.500 string form.
		/// </summary>
		private unsafe static Win32API.CERT_REQUEST_INFO LoadCSRAndVerifyItsSignature(byte[] csr, out IntPtr buf, out string certificateName)
		{
			IntPtr intPtr = Marshal.AllocCoTaskMem(csr.Length);
			Win32API.CERT_REQUEST_INFO result;
			try
			{
				Marshal.Copy(csr, 0, intPtr, csr.Length);
				uint pcbStructInfo = 0u;
				// This first decode, with a null output, only fills pcbStructInfo with the size
				// needed.
				VerifySuccess(TR.Translate("Ammp8A-485", "Getting decrypted CSR block size"), Win32API.All.CryptDecodeObjectEx(65537u, X509_CERT_REQUEST_TO_BE_SIGNED.ToPointer(), (byte*)(void*)intPtr, (uint)csr.Length, 0u, null, null, &pcbStructInfo));
				buf = Marshal.AllocCoTaskMem((int)pcbStructInfo);
				VerifySuccess(TR.Translate("Ammp8A-484", "Getting decrypted CSR"), Win32API.All.CryptDecodeObjectEx(65537u, X509_CERT_REQUEST_TO_BE_SIGNED.ToPointer(), (byte*)(void*)intPtr, (uint)csr.Length, 0u, null, buf.ToPointer(), &pcbStructInfo));
				Win32API.CERT_REQUEST_INFO _CERT_REQUEST_INFO = (Win32API.CERT_REQUEST_INFO)Marshal.PtrToStructure(buf, typeof(Win32API.CERT_REQUEST_INFO));
				// With a null buffer CertNameToStr returns the length needed, counting the
				// terminating null; 0 counts as failure.
				int num = Win32API.All.CertNameToStr(65537u, ref _CERT_REQUEST_INFO.Subject, 3, null, 0);
				VerifySuccess(TR.Translate("Ammp7g-483", "Getting CSR name string size."), num);
				StringBuilder stringBuilder = new StringBuilder(num);
				VerifySuccess(TR.Translate("Ammp7g-482", "Converting CSR name to string"), Win32API.All.CertNameToStr(65537u, ref _CERT_REQUEST_INFO.Subject, 3, stringBuilder, num));
				certificateName = stringBuilder.ToString();
				// Verifies the request against the public key inside the same request, proving the
				// requester holds the matching private key.
				VerifySuccess(TR.Translate("Ammp7Q-481", "Verifying CSR's integrity"), Win32API.All.CryptVerifyCertificateSignature(0u, 65537u, (byte*)(void*)intPtr, (uint)csr.Length, &_CERT_REQUEST_INFO.SubjectPublicKeyInfo));
				result = _CERT_REQUEST_INFO;
			}
			finally
			{
				// Frees only the raw DER copy; buf stays alive for the caller.
				Marshal.FreeCoTaskMem(intPtr);
			}
			return result;
		}

		/// <summary>
		/// Returns a certificate context the caller frees with CertFreeCertificateContext and a
		/// provider handle released with CryptReleaseContext. keyType starts as AT_KEYEXCHANGE and
		/// becomes the key spec from the provider info.
		/// </summary>
		private unsafe static Win32API.CERT_CONTEXT* FindSigningCert(byte[] signingCertHash, string signingCertStoreName, out IntPtr hCryptProv, out uint keyType)
		{
			Win32API.CERT_CONTEXT* ptr = (Win32API.CERT_CONTEXT*)(void*)IntPtr.Zero;
			hCryptProv = IntPtr.Zero;
			keyType = 1u;
			// 10 is CERT_STORE_PROV_SYSTEM_W and 163840 is CERT_SYSTEM_STORE_LOCAL_MACHINE
			// (131072) plus CERT_STORE_READONLY_FLAG (32768), so the named store is opened
			// read-only.
			IntPtr intPtr = Win32API.All.CertOpenStore2(10u, 0u, 0u, 163840u, signingCertStoreName);
			VerifySuccess(TR.Translate("Ammp6g-480", "Opening certificate store"), intPtr);
			Win32API.HASH_BLOB hASH_BLOB = default(Win32API.HASH_BLOB);
			hASH_BLOB.pbData = Marshal.AllocHGlobal(signingCertHash.Length);
			Marshal.Copy(signingCertHash, 0, hASH_BLOB.pbData, signingCertHash.Length);
			hASH_BLOB.cbData = signingCertHash.Length;
			try
			{
				// 65536 is CERT_FIND_HASH, matching the certificate hash held in the blob.
				ptr = Win32API.All.CertFindCertificateInStore4(intPtr, 65537u, 0u, 65536u, ref hASH_BLOB, IntPtr.Zero);
				VerifySuccess(TR.Translate("Ammp6A-479", "Finding signing cert"), ptr);
				uint pcbData = 0u;
				VerifySuccess(TR.Translate("Ammp5w-478", "Getting size of key provider info block"), Win32API.All.CertGetCertificateContextProperty2(ptr, 2u, null, ref pcbData));
				IntPtr intPtr2 = Marshal.AllocCoTaskMem((int)pcbData);
				try
				{
					VerifySuccess(TR.Translate("Ammp5g-477", "Getting key provider info"), Win32API.All.CertGetCertificateContextProperty(ptr, 2u, intPtr2.ToPointer(), &pcbData));
					Win32API._CRYPT_KEY_PROV_INFO _CRYPT_KEY_PROV_INFO = (Win32API._CRYPT_KEY_PROV_INFO)Marshal.PtrToStructure(intPtr2, typeof(Win32API._CRYPT_KEY_PROV_INFO));
					keyType = _CRYPT_KEY_PROV_INFO.dwKeySpec;
					IntPtr pHCryptProv = IntPtr.Zero;
					// 32 is CRYPT_MACHINE_KEYSET, so the key container is looked up among machine
					// keys.
					VerifySuccess(TR.Translate("Ammp5g-476", "Aquiring provider context"), Win32API.All.CryptAcquireContextW(&pHCryptProv, _CRYPT_KEY_PROV_INFO.pwszContainerName, _CRYPT_KEY_PROV_INFO.pwszProvName, _CRYPT_KEY_PROV_INFO.dwProvType, 32u));
					hCryptProv = pHCryptProv;
					return ptr;
				}
				finally
				{
					Marshal.FreeCoTaskMem(intPtr2);
				}
			}
			finally
			{
				// Closing the store does not invalidate the returned context, which keeps its own
				// reference to the store.
				Marshal.FreeHGlobal(hASH_BLOB.pbData);
				Win32API.All.CertCloseStore2(intPtr, 0u);
			}
		}
	}
}
