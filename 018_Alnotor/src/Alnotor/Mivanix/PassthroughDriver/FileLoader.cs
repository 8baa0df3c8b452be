/*
 * Creates COM objects straight from a file. One path goes through the file's exported
 * DllGetClassObject and its class factory. The other walks the file's type library for a matching
 * coclass and creates that. The first path returns the created object; the second returns a tuple
 * of the type info and the object.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Alnotor.Mivanix.PassthroughDriver.Interfaces;
using System.Reflection;

namespace Alnotor.Mivanix.PassthroughDriver
{
    [ComVisible(false)]
    public class FileLoader
    {
        /// <summary>
        /// The clsid string must be in a form the Guid constructor accepts, or it throws before
        /// anything is loaded.
        /// </summary>
        public static object LoadObject(string fileName, string clsid)
        {
            return ЗагрузитьОбъект(fileName, new Guid(clsid));
        }


        public static object ЗагрузитьОбъект(string fileName, Guid clsid)
        {
            object result;
            // Resolves the DllGetClassObject export of the loaded library and calls it for the
            // class id, asking for an IClassFactory; the factory then creates an instance for the
            // IInitDone interface id, with no outer object.
            var dllGetClassObject =
            Marshal.GetDelegateForFunctionPointer(Win32NativeMethods.GetProcAddress(Win32NativeMethods.LoadLibraryEx(fileName, IntPtr.Zero, 8), "DllGetClassObject")
             ,  typeof(Win32NativeMethods.DllGetClassObjectDelegate)) as Win32NativeMethods.DllGetClassObjectDelegate;
            dllGetClassObject(clsid, typeof(Alnotor.Mivanix.PassthroughDriver.Interfaces.IClassFactory).GUID, out result);
            var factory = result as Alnotor.Mivanix.PassthroughDriver.Interfaces.IClassFactory;
            var iids = typeof(Alnotor.Mivanix.PassthroughDriver.Interfaces.IInitDone).GUID;

            return factory.CreateInstance(null, iids);
        }


        /// <summary>
        /// p, when given, receives a progress message at each step. ИмяКласса matches a coclass
        /// when it is empty (the first coclass wins), when it contains a dot followed by the
        /// coclass name, or when it equals the name ignoring case; e.g. "X.Scanner" matches coclass
        /// Scanner. Returns null when no coclass matches.
        /// </summary>
        public static object LoadByFileAndClassName(string ИмяФайла, string ИмяКласса = "", Action<string> p = null)
        {
            System.Runtime.InteropServices.UCOMITypeLib tlib;
            Win32NativeMethods.LoadTypeLib(ИмяФайла, out tlib);
            if (p != null)
                p("Loaded library");
            for (int i = 0; i < tlib.GetTypeInfoCount(); i++)
            {
                string strName, strDocString, strHelpFile;
                int dwHelpContext;
                tlib.GetDocumentation(i, out strName, out strDocString, out dwHelpContext, out strHelpFile);
                if (p != null)
                    p(String.Format("{0} iteration", i));
                System.Runtime.InteropServices.TYPEKIND tKind;
                tlib.GetTypeInfoType(i, out tKind);

                if (p != null)
                    p(String.Format("{0} found", tKind));

                if (tKind == System.Runtime.InteropServices.TYPEKIND.TKIND_COCLASS)
                {
                    if (String.IsNullOrEmpty(ИмяКласса) || ИмяКласса.Contains("." + strName) || String.Compare(strName, ИмяКласса, true) == 0)
                    {
                        if (p != null)
                            p("processing "+strName+" ");
                        System.Runtime.InteropServices.UCOMITypeInfo tinfo;
                        tlib.GetTypeInfo(i, out tinfo);
                        if (p != null)
                            p("Got typeinfo");
                        object o;
                        // This is the IUnknown interface id, so the instance is requested through
                        // IUnknown.
                        Guid iids = new Guid("{00000000-0000-0000-C000-000000000046}");
                        tinfo.CreateInstance(null, ref iids, out o);
                        return Tuple.Create(tinfo, o);
                    }
                }
            }

            return null;

        }

    }

}
