/*
 * Explicit-layout structs that reproduce the COM VARIANT layout for passing single arguments to
 * unmanaged code. An 8-byte header holds the type tag at offset 0 and three reserved words, and
 * the value sits at offset 8. Each typed struct sets its tag: 3 is VT_I4, 8 is VT_BSTR, 9 is
 * VT_DISPATCH and 13 is VT_UNKNOWN.
 */
using System.Runtime.InteropServices;

namespace System.Runtime.InteropServices.ComTypes
{
    [StructLayout(LayoutKind.Explicit)]
    public struct VARIANTARG
    {
        [FieldOffset(0)]
        ushort vt;

        [FieldOffset(2)]
        ushort wReserved1;
        [FieldOffset(4)]
        ushort wReserved2;
        [FieldOffset(6)]
        ushort wReserved3;

        /// <summary>
        /// The reserved words are zeroed so the header holds only the type tag.
        /// </summary>
        public VARIANTARG(ushort vt)
        {
            this.vt = vt;
            wReserved1 = 0;
            wReserved2 = 0;
            wReserved3 = 0;
        }
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct VARIANTARG_I4
    {
        [FieldOffset(0)]
        VARIANTARG va;

        [FieldOffset(8), MarshalAs(UnmanagedType.I4)]
        int lVal;

        public VARIANTARG_I4(int nValue)
        {

            va = new VARIANTARG(3);
            lVal = nValue;
        }

    }

    [StructLayout(LayoutKind.Explicit)]
    public struct VARIANTARG_BSTR
    {
        [FieldOffset(0)]
        VARIANTARG va;

        /// <summary>
        /// Marshalled as a BSTR, so the string is passed in COM's length-prefixed form.
        /// </summary>
        [FieldOffset(8), MarshalAs(UnmanagedType.BStr)]
        string bstrVal;

        public VARIANTARG_BSTR(string strValue)
        {

            va = new VARIANTARG(8);
            bstrVal = strValue;
        }

    }

    [StructLayout(LayoutKind.Explicit)]
    public struct VARIANTARG_DISPATCH
    {
        [FieldOffset(0)]
        VARIANTARG va;

        /// <summary>
        /// Marshalled as an IDispatch pointer.
        /// </summary>
        [FieldOffset(8), MarshalAs(UnmanagedType.IDispatch)]
        object pdispVal;

        public VARIANTARG_DISPATCH(object objDispatch)
        {

            va = new VARIANTARG(9);
            pdispVal = objDispatch;
        }

    }

    [StructLayout(LayoutKind.Explicit)]
    public struct VARIANTARG_UNKNOWN
    {
        [FieldOffset(0)]
        VARIANTARG va;

        /// <summary>
        /// Marshalled as an IUnknown pointer.
        /// </summary>
        [FieldOffset(8), MarshalAs(UnmanagedType.IUnknown)]
        object punkVal;

        public VARIANTARG_UNKNOWN(object objUnknown)
        {

            va = new VARIANTARG(13);
            punkVal = objUnknown;
        }
    }


}
