/*
 * Keeps a single shared property bag that stands in for device properties. Values are stored by
 * name, a missing name reads as null, and DeviceEnabled starts as true. Procedure and function
 * calls only record a ResultCode: 0 for procedures, and the passed result for functions.
 */
using System;
using System.Collections.Generic;

namespace Alnotor.Mivanix.PassthroughDriver
{
    /// <summary>
    /// Эмулирует интерфейс Winterm. 
    /// </summary>
    public class DeviceEmulator
    {
        /// <summary>
        /// Created lazily on the first access to Instance.
        /// </summary>
        private static DeviceEmulator _instance = null;

        public static DeviceEmulator Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeviceEmulator();
                }
                return _instance;
            }
        }

        Dictionary<string, object> propsStorage = new Dictionary<string, object>() {
            {"DeviceEnabled", true},
        };

        internal object this[string index] {
            get
            {
                if (propsStorage.ContainsKey(index))
                    return propsStorage[index];
                else
                    return null;
            }
            set
            {
                propsStorage[index] = value;
            }
        }

        /// <summary>
        /// Kept as an object field because SetProperty takes its value by ref.
        /// </summary>
        object zero = 0;

        public void CallProc(String methodName, ref Array parameters)
        {
            SetProperty("ResultCode", ref zero);
        }

        /// <summary>
        /// ret is left unchanged; only the result argument is stored, as ResultCode.
        /// </summary>
        public void CallFunc(String methodName, ref Array parameters, ref object ret, object result)
        {
            SetProperty("ResultCode", ref result);
        }

        public void SetProperty(String propName, ref object varPropVal)
        {
            propsStorage[propName] = varPropVal;
        }

        public void GetProperty(String propName, ref object pvarPropVal)
        {
            if (propsStorage.ContainsKey(propName))
                pvarPropVal = propsStorage[propName];
            else
                pvarPropVal = null;
            reportVars();
        }

        private void reportVars()
        {

        }
    }
}
