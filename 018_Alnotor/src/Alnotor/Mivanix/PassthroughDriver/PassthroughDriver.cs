using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Alnotor.Common;
using Alnotor.Mivanix.PassthroughDriver.Interfaces;
using MultiLang;

namespace Alnotor.Mivanix.PassthroughDriver
{
    /// <summary>
    /// COM-visible proxy created under this ProgId. Every IInitDone and ILanguageExtender call goes
    /// to the wrapped object, except property values and method calls, which go through the
    /// RequestBrocker so that it can emulate them.
    /// </summary>
    [ProgId("Addin.PDX45")]
    [Guid("349988BC-2594-46cf-BE83-1F09C25617F0")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IMyEvents))]
    public class PassthroughDriver : IProxyObject, IInitDone, ILanguageExtender, IPDX51
    {
        #region properties
        /// <summary>
        /// Guards the static counter so that instances created concurrently each get a distinct
        /// number.
        /// </summary>
        private static object CILocker = new object();

        /// <summary>
        /// Object that we are actually proxying
        /// </summary>
        private object comObject;

        private IInitDone InternalInitDone
        {
            get
            {
                return comObject as IInitDone;
            }
        }

        private ILanguageExtender InternalLanguageExtender
        {
            get
            {
                return comObject as ILanguageExtender;
            }
        }

        /// <summary>
        /// Reading this property uses up a number: each get returns the current value and then
        /// increments it, so the first instance gets 0 and the next gets 1. Read it only once per
        /// instance.
        /// </summary>
        private static int CurrentInstance
        {
            get
            {
                lock (CILocker)
                {
                    return currentInstatnce++;
                }
            }
        }

        private static int currentInstatnce = 0;
        private int instance;

        private string classGuid = "A26A3C1E-9DC9-11D3-9DB9-0000E8DBEDCE";
        private RequestBrocker brocker;

        #endregion properties

        #region constructors

        /// <summary>
        /// The constructor never throws. A failure while loading settings or the wrapped object is
        /// only logged and leaves comObject null. The broker is created outside the try, so it
        /// exists even when no wrapped object does.
        /// </summary>
        public PassthroughDriver()
        {
            try
            {
                // The resolver is registered before any other step, so the assemblies those steps
                // need can be resolved through it.
                AssemblyAllPathsResolver.FileFinder = AssemblyAllPathsResolver.ProgramFilesDirectoryScanner;
                AssemblyAllPathsResolver.Register();
                instance = CurrentInstance;
                LogInit();
                log("starting constructor");
                var settings = Settings.Load();
                comObject = FileLoader.LoadObject(settings.FileName, settings.Guid);

                if (comObject != null)
                {
                    // LoadObject may hand back either the object itself or a Tuple of its type
                    // info and the object. Only the object is kept.
                    if (comObject is Tuple<System.Runtime.InteropServices.UCOMITypeInfo, object>)
                    {
                        comObject =
                            ((Tuple<System.Runtime.InteropServices.UCOMITypeInfo, object>)comObject).Item2;
                    }
                    // A wrapped object that lacks either interface is still kept; this check only
                    // logs which interface is missing.
                    if (comObject is IInitDone && comObject is ILanguageExtender)
                    {
                        log("object OK");
                    }
                    else
                    {
                        log("Object is " + (comObject is IInitDone ? "" : "not") + " IInitDone and "
                            + " " + (comObject is ILanguageExtender ? "" : "not") + " ILanguageExtender");
                    }
                }
            }
            catch (Exception ex)
            {
                log(string.Format("exception in constructor {0}: {1}", ex.GetType(), ex.Message));
            }
            log("RequestBrocker");
            // InternalLanguageExtender yields null when comObject is null or lacks
            // ILanguageExtender, and that null is what the broker receives as its native driver.
            brocker = new RequestBrocker(InternalLanguageExtender);
            log("constructor ended");
        }

        #endregion constructors

        #region debug info

        private string logData = "";

        /// <summary>
        /// Only ProxyState reports this value. The object actually loaded comes from Settings.Guid.
        /// </summary>
        public string InnerGuid
        {
            get { return classGuid; }
            set { classGuid = value; }
        }

        /// <summary>
        /// for debugging - do we have a legit wrapped object?
        /// </summary>
        public string ProxyState()
        {
            return string.Format("GUID ({0}) Object {1}", InnerGuid, comObject == null ? "null" : "OK");
        }

        #endregion debug info

        #region  journal
        public string GetLog()
        {
            return logData;
        }

        private IDispatch InnerIDispatch
        {
            get { return comObject as IDispatch; }
        }

        private void LogInit()
        {
            // store logs to CommonApplicationData\Alnotor\Logs\passthrough.log
            var logPath = Settings.AlnotorFolder;
            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }

            logPath = Path.Combine(logPath, "Logs");
            logPath = Path.Combine(logPath, "passthrough.log");

            Log.Initialize(logPath, false, "All");
        }

        private void log(string text)
        {
            Log.Write(text);
        }
        #endregion journal

        #region init and done

        /// <summary>
        /// The connection is stored before forwarding, so it is held even if the wrapped Init
        /// throws. Exceptions from the wrapped Init are logged and not passed back to the caller.
        /// </summary>
        public void Init([MarshalAs(UnmanagedType.IDispatch)] object pConnection)
        {
            connection = pConnection;
            log(string.Format("init {0}", pConnection.GetType()));
            try
            {
                InternalInitDone.Init(pConnection);
                log("init OK");
            }
            catch (Exception ex)
            {
                log(string.Format("Exception {0}: {1}", ex.GetType(), ex.Message));
            }
        }

        /// <summary>
        /// Exceptions from the wrapped Done are not caught here. If one occurs, the connection is
        /// not cleared.
        /// </summary>
        public void Done()
        {
            log("done");
            InternalInitDone.Done();
            log("done OK");
            connection = null;
            // Forces a collection after the connection reference is dropped, so unreachable
            // wrappers are finalized now rather than at some later collection.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        #endregion init and done

        #region infocall

        public void GetInfo(ref object[] pInfo)

        {
            // Both log blocks are guarded so that a ToString failure on an element cannot stop the
            // forwarded call. The wrapped GetInfo itself is not guarded.
            try
            {
                log(pInfo != null
                        ? "getinfo " +
                          string.Join(",", pInfo.Select(ob => ob != null ? ob.GetType() + "->" + ob : "NULL")
                                                .ToArray())
                        : "getinfo NULL");
            }
            catch (Exception ex)
            {
                log(string.Format("Exception {0}: {1}", ex.GetType(), ex.Message));
            }

            InternalInitDone.GetInfo(ref pInfo);

            try
            {
                log(pInfo != null
                        ? "getinfo OK " +
                          string.Join(",", pInfo.Select(ob => ob != null ? ob.GetType() + "->" + ob : "NULL")
                                                .ToArray())
                        : "getinfo NULL");
            }
            catch (Exception ex)
            {
                log(string.Format("Exception {0}: {1}", ex.GetType(), ex.Message));
            }
        }

        #endregion infocall

        #region languageextender extension

        public void RegisterExtensionAs(ref string bstrExtensionName)
        {
            InternalLanguageExtender.RegisterExtensionAs(ref bstrExtensionName);
            log("registered as " + bstrExtensionName);
        }

        public void GetNProps(ref int plProps)
        {
            log("requesting number of  props.");
            InternalLanguageExtender.GetNProps(ref plProps);

            log(string.Format("number of  props is {0}.", plProps));
        }

        public void FindProp(string bstrPropName, ref int plPropNum)
        {
            InternalLanguageExtender.FindProp(bstrPropName, ref plPropNum);
        }

        /// <summary>
        /// The returned name is recorded in the broker: alias 0 as the main name, any other value
        /// as an alias. Emulation and the log lines look properties up by these main names, so
        /// GetPropName must run for a property before it is read or written.
        /// </summary>
        public void GetPropName(int lPropNum, int lPropAlias, ref string pbstrPropName)
        {
            InternalLanguageExtender.GetPropName(lPropNum, lPropAlias, ref pbstrPropName);
            if (lPropAlias == 0)
            {
                brocker.StoreProperty(lPropNum, pbstrPropName);
            }
            else
            {
                brocker.StorePropertyAlias(lPropNum, pbstrPropName);
            }
        }

        /// <summary>
        /// Goes through the broker rather than the wrapped object, so that emulation can answer.
        /// The log line indexes Props directly and throws KeyNotFoundException if no main name was
        /// recorded for lPropNum.
        /// </summary>
        public void GetPropVal(int lPropNum, ref object pvarPropVal)
        {
            brocker.GetProperty(lPropNum, ref pvarPropVal);
            log(String.Format("get prop {0}:{1}", brocker.Props[lPropNum], pvarPropVal));

        }


        public void SetPropVal(int lPropNum, ref object varPropVal)
        {
            brocker.SetProperty(lPropNum, ref varPropVal);
            log(String.Format("set prop {0}:{1}", brocker.Props[lPropNum], varPropVal));
        }

        public void IsPropReadable(int lPropNum, ref bool pboolPropRead)
        {
            InternalLanguageExtender.IsPropReadable(lPropNum, ref pboolPropRead);
        }

        public void IsPropWritable(int lPropNum, ref bool pboolPropWrite)
        {
            InternalLanguageExtender.IsPropWritable(lPropNum, ref pboolPropWrite);
        }

        public void GetNMethods(ref int plMethods)
        {
            InternalLanguageExtender.GetNMethods(ref plMethods);
            log(String.Format("number of  methods is {0}.", plMethods));
        }

        public void FindMethod(string bstrMethodName, ref int plMethodNum)
        {
            InternalLanguageExtender.FindMethod(bstrMethodName, ref plMethodNum);
        }

        /// <summary>
        /// Alias 0 stores the main name; StoreMethod rejects a null or empty one with
        /// ArgumentNullException. Any other alias value stores an alias.
        /// </summary>
        public void GetMethodName(int lMethodNum, int lMethodAlias, ref string pbstrMethodName)
        {
            InternalLanguageExtender.GetMethodName(lMethodNum, lMethodAlias, ref pbstrMethodName);
            if (lMethodAlias == 0)
            {
                brocker.StoreMethod(lMethodNum, pbstrMethodName);
            }
            else
            {
                brocker.StoreMethodAlias(lMethodNum, pbstrMethodName);
            }

        }

        /// <summary>
        /// returns number of parameters for a given method
        /// </summary>
        public void GetNParams(int lMethodNum, ref int plParams)
        {
            InternalLanguageExtender.GetNParams(lMethodNum, ref plParams);
        }

        public void GetParamDefValue(int lMethodNum, int lParamNum, ref object pvarParamDefValue)
        {
            InternalLanguageExtender.GetParamDefValue(lMethodNum, lParamNum, ref pvarParamDefValue);
        }

        public void HasRetVal(int lMethodNum, ref bool pboolRetValue)
        {
            InternalLanguageExtender.HasRetVal(lMethodNum, ref pboolRetValue);
        }

        /// <summary>
        /// Routed through the broker. The log line needs a main name recorded by GetMethodName for
        /// lMethodNum.
        /// </summary>
        public void CallAsProc(int lMethodNum, [MarshalAs(UnmanagedType.SafeArray)] ref Array paParams)
        {
            brocker.CallProc(lMethodNum, ref paParams);
            log("returning  from " + brocker.Methods[lMethodNum] + ", params " + reportParams(paParams));
        }

        public void CallAsFunc(int lMethodNum, ref object pvarRetValue, [MarshalAs(UnmanagedType.SafeArray)] ref Array paParam)
        {
            brocker.CallFunc(lMethodNum, ref paParam, ref pvarRetValue);
            log(string.Format("returning {0} from {1}, params {2}", pvarRetValue, brocker.Methods[lMethodNum],
                 reportParams(paParam)));
        }

        /// <summary>
        /// Example: elements 1, "a" and null give "1,a,," trimmed to "1,a,". An empty array gives
        /// "", then Substring(0, -1) throws, which lands in the catch and returns "can't process
        /// list".
        /// </summary>
        private string reportParams(Array paParam)
        {
            try
            {
                if (paParam == null) return "NULL";
                var ss = new StringBuilder();
                for (var i = 0; i < paParam.Length; i++)
                {
                    ss.AppendFormat("{0},", paParam.GetValue(i));
                }
                var s = ss.ToString();
                return s.Substring(0, s.Length - 1);

            }
            catch (Exception ex)
            {
                log(string.Format("Exception {0}: {1}", ex.GetType(), ex.Message));
            }
            return "can't process list";

        }

        #endregion languageextender extension

        #region implement mivanix interface thru IDispatch
        public void GetTypeInfoCount(out int pctinfo)
        {
            log(" call GetTypeInfoCount");
            if (InnerIDispatch != null)
            {
                InnerIDispatch.GetTypeInfoCount(out pctinfo);
                log(string.Format("GetTypeInfoCount returning {0}", pctinfo));
            }
            pctinfo = 0;
        }

        public void GetTypeInfo(uint iTInfo, int lcid, out System.Runtime.InteropServices.ComTypes.ITypeInfo info)
        {
            log(string.Format(" call GetTypeInfo  {0}, {1}", iTInfo, lcid));
            if (InnerIDispatch != null)
            {
                InnerIDispatch.GetTypeInfo(iTInfo, lcid, out info);
                log(string.Format("GetTypeInfo returned info {0}", info));
            }
            info = null;
        }

        public void GetIDsOfNames(ref Guid iid, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 2)] string[] names, int cNames, int lcid, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 2), Out] Int32[] rgDispId)
        {
            log(Translation.TranslateLine(" call GetIdsOfNames"));
            if (InnerIDispatch != null)
            {
                log(string.Format(
                    Translation.TranslateLine("GetIdsOfNames {0}, {1}, {2}, {3} "), iid, string.Join(",", names), cNames, lcid));
                InnerIDispatch.GetIDsOfNames(ref iid, names, cNames, lcid, rgDispId);
                log("GetIdsOfNames returned " + string.Join(",", rgDispId.Select(par => string.Format("{0}", par)).ToArray()) +
                    " ");
            }
        }

        public void Invoke(int dispIdMember, ref Guid riid, uint lcid, System.Runtime.InteropServices.ComTypes.INVOKEKIND wFlags, ref System.Runtime.InteropServices.ComTypes.DISPPARAMS pDispParams, object pvarResult, System.Runtime.InteropServices.ComTypes.EXCEPINFO pExcepInfo, System.IntPtr[] puArgErr)
        {
            log(Translation.TranslateLine(" call Invoke"));
            if (InnerIDispatch != null)
            {
                log(string.Format(
                    Translation.TranslateLine("Invoke  {0}, {1}, {2}, {3},  {4} "), dispIdMember, riid, lcid, wFlags, pDispParams));
                // INVOKEKIND values fit in 16 bits, so narrowing to UInt16 for the inner IDispatch
                // signature loses nothing.
                InnerIDispatch.Invoke(dispIdMember, ref riid, lcid, (UInt16)wFlags, ref pDispParams, out pvarResult, ref pExcepInfo, puArgErr);
                log(string.Format(Translation.TranslateLine("Invoke  returned {0}, {1}, {2} "), pvarResult, pExcepInfo, puArgErr));
            }
        }
        #endregion

        #region implement IPDX51
        /// <summary>
        /// Explicit implementation, reachable only through an IPDX51 reference. It always reports 0
        /// without consulting the wrapped object.
        /// </summary>
        int IPDX51.ResultCode
        {
            get
            {
                log(Translation.TranslateLine("direct resultCode"));
                return 0;
            }
        }
        #endregion

        long rcode;
        object connection;

        #region dummy methods for implementing OPOS.NET interface. not implemented.

        /// <summary>
        /// not implemented, dummy method
        /// </summary>
        public void CallMethod(string methodname, object[] parameters)
        {

        }

        /// <summary>
        /// not implemented, dummy method
        /// </summary>
        public object GetProp(string propName)
        {
            return null;
        }

        /// <summary>
        /// not implemented, dummy method
        /// </summary>
        public void SetProp(string propName, object value)
        {

        }


        #endregion dummy methods for implementing OPOS.NET interface. not implemented.

    }
}
