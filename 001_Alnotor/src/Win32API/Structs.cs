using System;
using System.Runtime.InteropServices;

namespace Win32API
{
  // Layouts of the wincrypt.h / minwinbase.h structures that the calls in All and Signer pass.

  [StructLayout(LayoutKind.Sequential)]
  public struct CRYPT_OBJID_BLOB
  {
    public uint cbData;
    public IntPtr pbData;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct HASH_BLOB
  {
    public int cbData;
    public IntPtr pbData;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct CRYPT_BIT_BLOB
  {
    public uint cbData;
    public IntPtr pbData;
    public uint cUnusedBits;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct CRYPT_ALGORITHM_IDENTIFIER
  {
    public IntPtr pszObjId;
    public CRYPT_OBJID_BLOB Parameters;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct CERT_PUBLIC_KEY_INFO
  {
    public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
    public CRYPT_BIT_BLOB PublicKey;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct CERT_REQUEST_INFO
  {
    public uint dwVersion;
    public CRYPT_OBJID_BLOB Subject;
    public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
    public uint cAttribute;
    public IntPtr rgAttribute;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct CERT_INFO
  {
    public uint dwVersion;
    public CRYPT_OBJID_BLOB SerialNumber;
    public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
    public CRYPT_OBJID_BLOB Issuer;
    public System.Runtime.InteropServices.ComTypes.FILETIME NotBefore;
    public System.Runtime.InteropServices.ComTypes.FILETIME NotAfter;
    public CRYPT_OBJID_BLOB Subject;
    public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
    public CRYPT_BIT_BLOB IssuerUniqueId;
    public CRYPT_BIT_BLOB SubjectUniqueId;
    public uint cExtension;
    public IntPtr rgExtension;
  }

  [StructLayout(LayoutKind.Sequential)]
  public unsafe struct CERT_CONTEXT
  {
    public uint dwCertEncodingType;
    public byte* pbCertEncoded;
    public uint cbCertEncoded;
    public CERT_INFO* pCertInfo;
    public IntPtr hCertStore;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct SYSTEMTIME
  {
    public ushort wYear;
    public ushort wMonth;
    public ushort wDayOfWeek;
    public ushort wDay;
    public ushort wHour;
    public ushort wMinute;
    public ushort wSecond;
    public ushort wMilliseconds;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct _CERT_EXTENSIONS
  {
    public uint cExtension;
    public IntPtr rgExtension;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct _CRYPT_DECODE_PARA
  {
    public uint cbSize;
    public IntPtr pfnAlloc;
    public IntPtr pfnFree;
  }

  [StructLayout(LayoutKind.Sequential)]
  public unsafe struct _CRYPT_KEY_PROV_INFO
  {
    public ushort* pwszContainerName;
    public ushort* pwszProvName;
    public uint dwProvType;
    public uint dwFlags;
    public uint cProvParam;
    public IntPtr rgProvParam;
    public uint dwKeySpec;
  }
}
