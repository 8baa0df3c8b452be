using System;
using System.Configuration;
using System.Reflection;

namespace Alnotor.Warehouse.Compact {
    /// <summary>
    /// Устройство, на котором работает клиент. Адаптер выбирает настройка "mobileComputer"
    /// (appSettings): имя класса-наследника MobileComputer (короткое или полное).
    /// </summary>
    public static class CommonDevice {
        private static readonly object _lock = new object();
        private static MobileComputer _current;
        private static string _deviceName;

        /// <summary>
        /// Имя класса адаптера; по умолчанию из настройки "mobileComputer"
        /// </summary>
        public static string DeviceName {
            get { return _deviceName ?? ConfigurationManager.AppSettings["mobileComputer"]; }
            set { _deviceName = value; }
        }

        /// <summary>
        /// Адаптер устройства; null, если настройка не задана
        /// </summary>
        public static MobileComputer Current {
            get {
                lock (_lock) {
                    if (_current == null) {
                        string name = DeviceName;
                        if (string.IsNullOrEmpty(name)) return null;
                        Type type = FindType(name);
                        if (type == null) throw new Exception(LR.Get("Unknown device") + ": " + name);
                        _current = (MobileComputer)Activator.CreateInstance(type);
                    }
                    return _current;
                }
            }
        }

        private static Type FindType(string name) {
            Type type = Type.GetType(name, false);
            if (type != null && typeof(MobileComputer).IsAssignableFrom(type)) return type;
            Type[] types;
            try {
                types = typeof(MobileComputer).Assembly.GetTypes();
            } catch (ReflectionTypeLoadException ex) {
                // типы, которым нужны недоступные здесь сборки, пропускаются
                types = ex.Types;
            }
            foreach (Type t in types) {
                if (t != null && (t.Name == name || t.FullName == name) && !t.IsAbstract && typeof(MobileComputer).IsAssignableFrom(t)) {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Освобождает устройство; следующее обращение к Current создаёт адаптер заново
        /// </summary>
        public static void DisposeAll() {
            lock (_lock) {
                if (_current != null) {
                    try {
                        _current.Dispose();
                    } catch (Exception ex) {
                        Log.Write("CommonDevice.DisposeAll", ex);
                    }
                    _current = null;
                }
            }
        }
    }
}
