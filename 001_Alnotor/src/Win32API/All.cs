/*
 * P/Invoke declarations for CryptoAPI functions in crypt32 and advapi32, plus one kernel32 time
 * conversion. Some functions are declared more than once under different managed names, using
 * EntryPoint or A/W variants. These give a choice of raw pointers or marshalled arrays, strings
 * and IntPtr. Every declaration sets SetLastError, so Marshal.GetLastWin32Error gives the Win32
 * error after a false or zero return. Pointer overloads must be called from an unsafe context.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Win32API
{
  public class All
  {
    /// <summary>
    /// Use two calls: pass a null pvData so that *pcbData receives the needed size, then call again
    /// with a buffer of that size.
    /// </summary>
    [DllImport("crypt32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern unsafe bool CertGetCertificateContextProperty(CERT_CONTEXT* pCertContext, uint dwPropId, void* pvData, uint* pcbData);

    /// <summary>
    /// Same entry point, but the buffer is a managed byte array marshalled in and out, and the
    /// length is passed by ref.
    /// </summary>
    [DllImport("crypt32.dll", EntryPoint = "CertGetCertificateContextProperty", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern unsafe bool CertGetCertificateContextProperty2(CERT_CONTEXT* pCertContext, uint dwPropId, [In, Out] byte[] pbData, ref uint dwDataLen);

    /// <summary>
    /// The container and provider names are null-terminated UTF-16 strings passed as ushort
    /// pointers.
    /// </summary>
    [DllImport("advapi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern unsafe bool CryptAcquireContextW(IntPtr* phProv, ushort* szContainer, ushort* szProvider, uint dwProvType, uint dwFlags);

    [DllImport("crypt32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern unsafe CERT_CONTEXT* CertCreateSelfSignCertificate(uint hProv, CRYPT_OBJID_BLOB* pSubjectIssuerBlob, uint dwFlags, _CRYPT_KEY_PROV_INFO* pKeyProvInfo, CRYPT_ALGORITHM_IDENTIFIER* pSignatureAlgorithm, SYSTEMTIME* pStartTime, SYSTEMTIME* pEndTime, _CERT_EXTENSIONS* pExtensions);

    /// <summary>
    /// ANSI form with sbyte names; a nonzero return means success.
    /// </summary>
    [DllImport("advapi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern unsafe int CryptAcquireContextA(uint* phProv, sbyte* szContainer, sbyte* szProvider, uint dwProvType, uint dwFlags);

    /// <summary>
    /// phProv is passed by value, so the caller must supply the address of the handle storage, and
    /// the handle is written there.
    /// </summary>
    [DllImport("advapi32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern bool CryptAcquireContext(IntPtr phProv, string szContainer, string szProvider, uint dwProvType, uint dwFlags);

    [DllImport("advapi32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern unsafe bool CryptAcquireContext2(uint* phProv, string szContainer, string szProvider, uint dwProvType, uint dwFlags);

    /// <summary>
    /// Returns the number of characters including the terminating null. With csz set to 0, it
    /// returns the size needed.
    /// </summary>
    [DllImport("CRYPT32.DLL", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern int CertNameToStr(uint dwCertEncodingType, ref CRYPT_OBJID_BLOB pName, int dwStrType, StringBuilder psz, int csz);

    [DllImport("crypt32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern unsafe int CryptVerifyCertificateSignature(uint hCryptProv, uint dwCertEncodingType, byte* pbEncoded, uint cbEncoded, CERT_PUBLIC_KEY_INFO* pPublicKey);

    [DllImport("advapi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern int CryptReleaseContext(IntPtr hProv, uint dwFlags);

    [DllImport("advapi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern unsafe int CryptGenRandom(uint hProv, uint dwLen, byte* pbBuffer);

    [DllImport("crypt32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern unsafe int CertCloseStore(void* hCertStore, uint dwFlags);

    [DllImport("crypt32.dll", EntryPoint = "CertCloseStore", SetLastError = true)]
    public static extern bool CertCloseStore2(IntPtr hCertStore, uint dwFlags);

    /// <summary>
    /// The store name is marshalled as a wide string. The return value is IntPtr.Zero on failure.
    /// </summary>
    [DllImport("crypt32.dll", EntryPoint = "CertOpenStore", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern IntPtr CertOpenStore2(uint storeProviderType, uint dwEncodingType, uint hCryptProv, uint dwFlags, [MarshalAs(UnmanagedType.LPWStr), In] string storename);

    /// <summary>
    /// Same size-query pattern as above: a null pvStructInfo makes *pcbStructInfo receive the
    /// needed size.
    /// </summary>
    [DllImport("crypt32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern unsafe int CryptDecodeObjectEx(uint dwCertEncodingType, void* lpszStructType, byte* pbEncoded, uint cbEncoded, uint dwFlags, _CRYPT_DECODE_PARA* pDecodePara, void* pvStructInfo, uint* pcbStructInfo);

    /// <summary>
    /// A null pbEncoded makes *pcbEncoded receive the size of the encoded certificate, for a second
    /// call.
    /// </summary>
    [DllImport("crypt32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern unsafe int CryptSignAndEncodeCertificate(IntPtr hCryptProv, uint dwKeySpec, uint dwCertEncodingType, IntPtr structType, void* pvStructInfo, CRYPT_ALGORITHM_IDENTIFIER* pSignatureAlgorithm, void* pvHashAuxInfo, byte* pbEncoded, uint* pcbEncoded);

    /// <summary>
    /// Start with pPrevCertCntxt set to IntPtr.Zero, then pass back each result to continue the
    /// search. The function frees the previous context, and it returns null when no more
    /// certificates match.
    /// </summary>
    [DllImport("crypt32.dll", EntryPoint = "CertFindCertificateInStore", SetLastError = true)]
    public static extern unsafe CERT_CONTEXT* CertFindCertificateInStore4(IntPtr pCertStore, uint dwCertEncodingType, uint dwFindFlags, uint dwFindType, ref HASH_BLOB phash, IntPtr pPrevCertCntxt);

    [DllImport("advapi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern unsafe int CryptGenKey(uint hProv, uint Algid, uint dwFlags, uint* phKey);

    [DllImport("advapi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern int CryptDestroyKey(uint hKey);

    /// <summary>
    /// Releases a context from CertCreateSelfSignCertificate or CertFindCertificateInStore, unless
    /// that context was passed back to the find call.
    /// </summary>
    [DllImport("crypt32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern unsafe int CertFreeCertificateContext(CERT_CONTEXT* pCertContext);

    /// <summary>
    /// Nonzero means success; converts a FILETIME into its calendar fields.
    /// </summary>
    [DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public static extern unsafe int FileTimeToSystemTime(FILETIME* lpFileTime, SYSTEMTIME* lpSystemTime);
  }
}
