using System;
using System.Runtime.InteropServices;
using ITypeInfo = System.Runtime.InteropServices.ComTypes.ITypeInfo;
using INVOKEKIND = System.Runtime.InteropServices.ComTypes.INVOKEKIND;
using DISPPARAMS = System.Runtime.InteropServices.ComTypes.DISPPARAMS;
using EXCEPINFO = System.Runtime.InteropServices.ComTypes.EXCEPINFO;

namespace Alnotor.Mivanix.PassthroughDriver.Interfaces
{
    // The host program's add-in contract (its SDK is not here): the members as the driver implements and calls them.

    /// <summary>
    /// Host add-in start/stop
    /// </summary>
    [ComImport]
    [Guid("6E3A4C21-8E0B-4F4B-9A51-2D1B6C0E7A10")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInitDone
    {
        void Init([MarshalAs(UnmanagedType.IDispatch)] object pConnection);
        void Done();
        void GetInfo([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref object[] pInfo);
    }

    /// <summary>
    /// Host language extension: numbered properties and methods of the add-in
    /// </summary>
    [ComImport]
    [Guid("6E3A4C22-8E0B-4F4B-9A51-2D1B6C0E7A10")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ILanguageExtender
    {
        void RegisterExtensionAs([MarshalAs(UnmanagedType.BStr)] ref string bstrExtensionName);
        void GetNProps(ref int plProps);
        void FindProp([MarshalAs(UnmanagedType.BStr)] string bstrPropName, ref int plPropNum);
        void GetPropName(int lPropNum, int lPropAlias, [MarshalAs(UnmanagedType.BStr)] ref string pbstrPropName);
        void GetPropVal(int lPropNum, ref object pvarPropVal);
        void SetPropVal(int lPropNum, ref object varPropVal);
        void IsPropReadable(int lPropNum, ref bool pboolPropRead);
        void IsPropWritable(int lPropNum, ref bool pboolPropWrite);
        void GetNMethods(ref int plMethods);
        void FindMethod([MarshalAs(UnmanagedType.BStr)] string bstrMethodName, ref int plMethodNum);
        void GetMethodName(int lMethodNum, int lMethodAlias, [MarshalAs(UnmanagedType.BStr)] ref string pbstrMethodName);
        void GetNParams(int lMethodNum, ref int plParams);
        void GetParamDefValue(int lMethodNum, int lParamNum, ref object pvarParamDefValue);
        void HasRetVal(int lMethodNum, ref bool pboolRetValue);
        void CallAsProc(int lMethodNum, [MarshalAs(UnmanagedType.SafeArray)] ref Array paParams);
        void CallAsFunc(int lMethodNum, ref object pvarRetValue, [MarshalAs(UnmanagedType.SafeArray)] ref Array paParam);
    }

    /// <summary>
    /// Events the add-in can raise to the host
    /// </summary>
    [Guid("6E3A4C23-8E0B-4F4B-9A51-2D1B6C0E7A10")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMyEvents
    {
    }

    /// <summary>
    /// The OPOS.NET-style entry of the driver
    /// </summary>
    [Guid("6E3A4C24-8E0B-4F4B-9A51-2D1B6C0E7A10")]
    public interface IProxyObject
    {
        void CallMethod(string methodname, object[] parameters);
        object GetProp(string propName);
        void SetProp(string propName, object value);
    }

    /// <summary>
    /// The original driver's own dispatch interface
    /// </summary>
    [Guid("6E3A4C25-8E0B-4F4B-9A51-2D1B6C0E7A10")]
    public interface IPDX51
    {
        int ResultCode { get; }
        void GetTypeInfoCount(out int pctinfo);
        void GetTypeInfo(uint iTInfo, int lcid, out ITypeInfo info);
        void GetIDsOfNames(ref Guid iid, string[] names, int cNames, int lcid, int[] rgDispId);
        void Invoke(int dispIdMember, ref Guid riid, uint lcid, INVOKEKIND wFlags, ref DISPPARAMS pDispParams, object pvarResult, EXCEPINFO pExcepInfo, IntPtr[] puArgErr);
    }

    /// <summary>
    /// Property/method access to the device the broker drives
    /// </summary>
    public interface IDirectDeviceAsseccor
    {
        void CallMethod(string methodName, ref object[] parameters);
        object GetProp(string propName);
        void SetProp(string propName, object value);
    }

    // Standard COM interfaces.

    [ComImport]
    [Guid("00000001-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClassFactory
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        object CreateInstance([MarshalAs(UnmanagedType.IUnknown)] object pUnkOuter, [MarshalAs(UnmanagedType.LPStruct)] Guid riid);
        void LockServer(bool fLock);
    }

    [ComImport]
    [Guid("00020400-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDispatch
    {
        void GetTypeInfoCount(out int pctinfo);
        void GetTypeInfo(uint iTInfo, int lcid, out ITypeInfo info);
        void GetIDsOfNames(ref Guid iid, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 2)] string[] names, int cNames, int lcid, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 2), Out] int[] rgDispId);
        void Invoke(int dispIdMember, ref Guid riid, uint lcid, ushort wFlags, ref DISPPARAMS pDispParams, out object pvarResult, ref EXCEPINFO pExcepInfo, IntPtr[] puArgErr);
    }
}
