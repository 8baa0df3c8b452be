using System;
using System.Collections.Generic;
using Alnotor.Mivanix.PassthroughDriver.Interfaces;

namespace Alnotor.Mivanix.PassthroughDriver
{
    /// <summary>
    /// Routes calls either to the native driver (transparent mode) or, when GotZalvaVikDevice
    /// is true, by name through ConfigThief and the emulator. It also keeps the number/name maps
    /// filled by the proxy's GetPropName and GetMethodName.
    /// </summary>
    public class RequestBrocker : IDirectDeviceAsseccor
    {
        private ILanguageExtender nativeDriver;
        public Dictionary<int, string> Props
        {
            get
            {
                return props;
            }
        }

        public Dictionary<int, string> Methods
        {
            get
            {
                return methods;
            }
        }

        public RequestBrocker(ILanguageExtender nativeInterface)
            : this()
        {
            nativeDriver = nativeInterface;
        }

        /// <summary>
        /// mapping for properties Id <=> Name 
        /// </summary>
        private Dictionary<int, string> props = new Dictionary<int, string>();
        private Dictionary<int, string> propaliases = new Dictionary<int, string>();
        private Dictionary<string, int> propIds = new Dictionary<string, int>();
        private Dictionary<string, int> propaliaseIds = new Dictionary<string, int>();


        /// <summary>
        /// mapping for methods Id <=> Name 
        /// </summary>
        private Dictionary<int, string> methods = new Dictionary<int, string>();
        private Dictionary<int, string> methodAliases = new Dictionary<int, string>();
        private Dictionary<string, int> methodIds = new Dictionary<string, int>();
        private Dictionary<string, int> methodAliasIds = new Dictionary<string, int>();

        private DevicesManager devicesManager_;

        /// <summary>
        /// Created on first use, so no DevicesManager is built until a mode check first needs one.
        /// </summary>
        private DevicesManager DevicesManager
        {
            get
            {
                if (devicesManager_ == null)
                {
                    devicesManager_ = new DevicesManager(this);
                }
                return devicesManager_;
            }
        }

        private RequestBrocker() {
            theThief = new ConfigThief();
            emulator = DeviceEmulator.Instance;
        }

        /// <summary>
        /// access to the singlton emulator
        /// </summary>
        private DeviceEmulator emulator;

        private ConfigThief theThief;

        /// <summary>
        /// Re-read on every call rather than cached here.
        /// </summary>
        public bool TransparentMode
        {
            get { return ! GotZalvaVikDevice; }
        }

        public bool GotZalvaVikDevice
        {
            get
            {
                DevicesManager dm = DevicesManager;
                return dm.gotZalvaVikDevice.Value;
            }
        }

        public void GetProperty(int lPropNum, ref object pvarPropVal)
        {
            if (TransparentMode)
            {
                Log.Write(MultiLang.TR.Translate("transparent mode"));
                nativeDriver.GetPropVal(lPropNum, ref pvarPropVal);
            }
            else
            {
                // The emulator is consulted only when PropertyRetrieved returns true. Otherwise
                // pvarPropVal keeps whatever PropertyRetrieved left in it.
                if (theThief.PropertyRetrieved(props[lPropNum], ref pvarPropVal))
                {
                    emulator.GetProperty(props[lPropNum], ref pvarPropVal);
                }
            }
        }


        public void SetProperty(int lPropNum, ref object varPropVal)
        {
            if (TransparentMode)
            {
                nativeDriver.SetPropVal(lPropNum, ref varPropVal);
            }
            else
            {
                if (theThief.PropertyWritten(props[lPropNum], ref varPropVal))
                {
                    emulator.SetProperty(props[lPropNum], ref varPropVal);
                }
            }
        }

        /// <summary>
        /// ConfigThief sees the call first, and the emulator then runs whatever ConfigThief
        /// returned.
        /// </summary>
        public void CallProc(int methodId, ref Array parameters)
        {
            if (TransparentMode)
            {
                nativeDriver.CallAsProc(methodId, ref parameters);
            }
            else
            {
                theThief.ProcedureCalled(methods[methodId], ref parameters);
                emulator.CallProc(methods[methodId], ref parameters);
            }
        }

        /// <summary>
        /// The emulator's last argument is 0 when FunctionCalled returned true and 1 when it did
        /// not. In the second case, non-empty diag text is written to the emulator's
        /// ResultDescription.
        /// </summary>
        public void CallFunc(int methodId, ref Array parameters, ref object ret)
        {
            string  diag = null;
            if (TransparentMode)
            {
                nativeDriver.CallAsFunc(methodId, ref ret, ref parameters);

            }
            else if (theThief.FunctionCalled(methods[methodId], ref parameters, ref ret, ref diag))
            {
                emulator.CallFunc(methods[methodId], ref parameters, ref ret, 0);
            }
            else
            {
                emulator.CallFunc(methods[methodId], ref parameters, ref ret, 1);
                if (!string.IsNullOrEmpty(diag))
                {
                    object res = diag;
                    emulator.SetProperty("ResultDescription", ref res);
                }
            }
        }

        /// <summary>
        /// Indexer assignment lets a repeated call overwrite. A name reused for a new number leaves
        /// the old number's entry in props.
        /// </summary>
        public void StoreProperty(int lPropNum, string pbstrPropName)
        {
            props[lPropNum] = pbstrPropName;
            propIds[pbstrPropName] = lPropNum;
        }

        internal void StorePropertyAlias(int lPropNum, string pbstrPropName)
        {
            propaliases[lPropNum] = pbstrPropName;
            propaliaseIds[pbstrPropName] = lPropNum;
        }

        public void StoreMethod(int lMethodNum, string pbstrMethodName)
        {
            if (string.IsNullOrEmpty(pbstrMethodName))
            {
                throw new ArgumentNullException(MultiLang.TR.Translate("method name cannot be null"),
                                                "pbstrMethodName");
            }
            methods[lMethodNum] = pbstrMethodName;
            methodIds[pbstrMethodName] = lMethodNum;
        }

        internal void StoreMethodAlias(int lMethodNum, string pbstrMethodName)
        {
            methodAliases[lMethodNum] = pbstrMethodName;
            methodAliasIds[pbstrMethodName] = lMethodNum;
        }

        /// <summary>
        /// Always calls the native driver by name, whatever the mode. The name must have been
        /// stored by StoreMethod, or KeyNotFoundException is thrown. The return value is discarded;
        /// only array elements are copied back into parameters.
        /// </summary>
        public void CallMethod(string methodName, ref object[] parameters)
        {
            var array = Array.CreateInstance(typeof(object), parameters.Length);
            object value = null;
            nativeDriver.CallAsFunc(methodIds[methodName], ref value, ref array);
            for (var i = 0; i < array.Length; i++)
            {
                parameters[i] = array.GetValue(i);
            }
        }

        /// <summary>
        /// Like CallMethod, this goes straight to the native driver, using a name stored by
        /// StoreProperty.
        /// </summary>
        public object GetProp(string propName)
        {
            object block = null;
            nativeDriver.GetPropVal(propIds[propName], ref block);
            return block;
        }

        public void SetProp(string propName, object value)
        {
            nativeDriver.SetPropVal(propIds[propName], ref value);
        }
    }
}
