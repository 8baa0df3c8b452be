/*
 * Marshals a managed X509ExtensionCollection into unmanaged CERT_EXTENSIONS memory for native
 * CryptoAPI calls. ConvertExtensions allocates one header, one contiguous CERT_EXTENSION array,
 * and an OID buffer and a value buffer for each extension. It returns every pointer it allocated
 * so the caller can release them, since nothing here frees them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;

namespace Alnotor.Common.SSL.Crypto
{
    /// <summary>
    /// Helper methods
    /// </summary>
    internal static class CertUtil
    {
        internal static unsafe List<IntPtr> ConvertExtensions(X509ExtensionCollection extensions)
        {
            List<IntPtr> result = new List<IntPtr>();

            // Null or empty input yields a one-element list holding IntPtr.Zero, so element 0 is
            // always the pointer to pass as the extensions argument.
            if ((extensions == null) || (extensions.Count == 0))
            {
                result.Add(IntPtr.Zero);
                return result;
            }

            Int32 certExtensionSize = Marshal.SizeOf(typeof(Win32Native.CERT_EXTENSION));

            Win32Native.CERT_EXTENSIONS certExtensions = new Win32Native.CERT_EXTENSIONS();

            IntPtr certExtensionsIntPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Win32Native.CERT_EXTENSIONS)));

            result.Add(certExtensionsIntPtr);

            certExtensions.cExtension = (UInt32)extensions.Count;

            certExtensions.rgExtension = Marshal.AllocHGlobal(certExtensionSize * extensions.Count);

            result.Add(certExtensions.rgExtension);

            // The header can be copied out before the array is filled because rgExtension already
            // points at the array, and the loop writes into that array in place afterwards.
            Marshal.StructureToPtr(certExtensions, certExtensionsIntPtr, false);

            var certExtension = new Win32Native.CERT_EXTENSION();

            byte* pby = (byte*)certExtensions.rgExtension.ToPointer();

            X509ExtensionEnumerator enumerator = extensions.GetEnumerator();
            // Each pass writes one CERT_EXTENSION at pby and steps forward by the marshaled struct
            // size. With two extensions the list ends up holding 2 + 2×2 = 6 pointers.
            while (enumerator.MoveNext())
            {
                X509Extension extension = enumerator.Current;

                certExtension.pszObjId = Marshal.StringToHGlobalAnsi(extension.Oid.Value);

                result.Add(certExtension.pszObjId);

                certExtension.fCritical = extension.Critical;

                byte[] value = extension.RawData;

                certExtension.Value = new Win32Native.CRYPTOAPI_BLOB();

                certExtension.Value.cbData = (UInt32)value.Length;

                certExtension.Value.pbData = Marshal.AllocHGlobal(value.Length);

                Marshal.Copy(value, 0, certExtension.Value.pbData, value.Length);

                result.Add(certExtension.Value.pbData);

                Marshal.StructureToPtr(certExtension, new IntPtr(pby), false);
                pby = pby + certExtensionSize;
            }

            return result;
        }
    }
}
