using System;
using System.Runtime.InteropServices;

namespace Alnotor.Common.SSL.Crypto
{
    /// <summary>
    /// crypt32/advapi32/kernel32 declarations used by CertUtil and Signer.SignCertificate (Windows only).
    /// </summary>
    internal static class Win32Native
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct CRYPTOAPI_BLOB
        {
            public UInt32 cbData;
            public IntPtr pbData;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct CRYPT_BIT_BLOB
        {
            public UInt32 cbData;
            public IntPtr pbData;
            public UInt32 cUnusedBits;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct CERT_EXTENSION
        {
            public IntPtr pszObjId;
            public bool fCritical;
            public CRYPTOAPI_BLOB Value;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct CERT_EXTENSIONS
        {
            public UInt32 cExtension;
            public IntPtr rgExtension;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct CRYPT_ALGORITHM_IDENTIFIER
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string pszObjId;
            public CRYPTOAPI_BLOB Parameters;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct CERT_PUBLIC_KEY_INFO
        {
            public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
            public CRYPT_BIT_BLOB PublicKey;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct CERT_CONTEXT
        {
            public UInt32 dwCertEncodingType;
            public IntPtr pbCertEncoded;
            public UInt32 cbCertEncoded;
            public IntPtr pCertInfo;
            public IntPtr hCertStore;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct CERT_INFO
        {
            public UInt32 dwVersion;
            public CRYPTOAPI_BLOB SerialNumber;
            public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
            public CRYPTOAPI_BLOB Issuer;
            public System.Runtime.InteropServices.ComTypes.FILETIME NotBefore;
            public System.Runtime.InteropServices.ComTypes.FILETIME NotAfter;
            public CRYPTOAPI_BLOB Subject;
            public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
            public CRYPT_BIT_BLOB IssuerUniqueId;
            public CRYPT_BIT_BLOB SubjectUniqueId;
            public UInt32 cExtension;
            public IntPtr rgExtension;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct CRYPT_KEY_PROV_INFO
        {
            public string pwszContainerName;
            public string pwszProvName;
            public UInt32 dwProvType;
            public UInt32 dwFlags;
            public UInt32 cProvParam;
            public IntPtr rgProvParam;
            public UInt32 dwKeySpec;
        }

        [DllImport("crypt32.dll", SetLastError = true)]
        internal static extern bool CertGetCertificateContextProperty(IntPtr pCertContext, UInt32 dwPropId, IntPtr pvData, ref UInt32 pcbData);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr LocalAlloc(UInt32 uFlags, IntPtr uBytes);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool CryptAcquireContext(ref IntPtr phProv, string pszContainer, string pszProvider, UInt32 dwProvType, UInt32 dwFlags);

        [DllImport("crypt32.dll", SetLastError = true)]
        internal static extern bool CryptSignAndEncodeCertificate(IntPtr hCryptProvOrNCryptKey, UInt32 dwKeySpec, UInt32 dwCertEncodingType, UInt32 lpszStructType, ref CERT_INFO pvStructInfo, ref CRYPT_ALGORITHM_IDENTIFIER pSignatureAlgorithm, IntPtr pvHashAuxInfo, byte[] pbEncoded, ref UInt32 pcbEncoded);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool CryptReleaseContext(IntPtr hProv, UInt32 dwFlags);
    }
}
