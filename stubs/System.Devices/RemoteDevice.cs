// Stand-in for the desktop RAPI wrapper (System.Devices): a handheld docked over ActiveSync/WMDC.
// The docked device is a folder named by the environment variable RAPI_DEVICE_DIR: its file system
// lives under <folder>/files (device path \Windows\a.dll is files/Windows/a.dll) and its registry in
// <folder>/registry.txt, one value a line: HIVE\key\path<TAB>name<TAB>value. No variable, or no folder:
// no device is connected.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Devices
{
    public class RemoteDeviceManager : IDisposable
    {
        static RemoteDeviceManager _dflt;

        public static RemoteDeviceManager Dflt
        {
            get { return _dflt ?? (_dflt = new RemoteDeviceManager()); }
        }

        public static void Initialize()
        {
            _dflt = new RemoteDeviceManager();
        }

        public RemoteDeviceList Devices
        {
            get { return new RemoteDeviceList(); }
        }

        public void Dispose()
        {
        }
    }

    public class RemoteDeviceList
    {
        /// <summary>
        /// The docked device, or null.
        /// </summary>
        public RemoteDevice FirstConnectedDevice
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("RAPI_DEVICE_DIR");
                return string.IsNullOrEmpty(dir) || !Directory.Exists(dir) ? null : new RemoteDevice(dir);
            }
        }
    }

    public class RapiException : Exception
    {
        public RapiException(string message, int nativeErrorCode) : base(message)
        {
            NativeErrorCode = nativeErrorCode;
        }

        public int NativeErrorCode { get; private set; }
    }

    public class RemoteDevice : IDisposable
    {
        const int ERROR_FILE_NOT_FOUND = 2;
        const int ERROR_FILE_EXISTS = 80;
        readonly string _root;

        internal RemoteDevice(string root)
        {
            _root = root;
        }

        internal string RegistryFile
        {
            get { return Path.Combine(_root, "registry.txt"); }
        }

        string Local(string devicePath)
        {
            string relative = devicePath.Replace('\\', '/').TrimStart('/');
            return Path.Combine(_root, "files", relative);
        }

        public bool DeviceFileExists(string path)
        {
            string local = Local(path);
            return File.Exists(local) || Directory.Exists(local);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(Local(path));
        }

        public void CopyFileToDevice(string localFile, string devicePath, bool overwrite)
        {
            string target = Local(devicePath);
            if (!Directory.Exists(Path.GetDirectoryName(target)))
                throw new RapiException("The system cannot find the path specified", ERROR_FILE_NOT_FOUND);
            if (File.Exists(target) && !overwrite)
                throw new RapiException("The file exists", ERROR_FILE_EXISTS);
            File.Copy(localFile, target, true);
        }

        public DeviceRegistryKey DeviceRegistryLocalMachine
        {
            get { return new DeviceRegistryKey(this, "HKEY_LOCAL_MACHINE"); }
        }

        public void Dispose()
        {
        }

        public class DeviceRegistryKey : IDisposable
        {
            readonly RemoteDevice _device;
            readonly string _path;

            internal DeviceRegistryKey(RemoteDevice device, string path)
            {
                _device = device;
                _path = path;
            }

            List<string[]> Lines()
            {
                if (!File.Exists(_device.RegistryFile))
                    return new List<string[]>();
                return File.ReadAllLines(_device.RegistryFile).Select(l => l.Split('\t')).Where(p => p.Length == 3).ToList();
            }

            /// <summary>
            /// The sub key, or null when no value lies under it.
            /// </summary>
            public DeviceRegistryKey OpenSubKey(string name)
            {
                string path = _path + "\\" + name.Trim('\\');
                bool exists = Lines().Any(p => p[0].Equals(path, StringComparison.OrdinalIgnoreCase) || p[0].StartsWith(path + "\\", StringComparison.OrdinalIgnoreCase));
                return exists ? new DeviceRegistryKey(_device, path) : null;
            }

            public object GetValue(string name, object defaultValue)
            {
                string[] line = Lines().LastOrDefault(p => p[0].Equals(_path, StringComparison.OrdinalIgnoreCase) && p[1].Equals(name, StringComparison.OrdinalIgnoreCase));
                return line == null ? defaultValue : line[2];
            }

            public void SetValue(string name, object value)
            {
                List<string> lines = Lines().Where(p => !(p[0].Equals(_path, StringComparison.OrdinalIgnoreCase) && p[1].Equals(name, StringComparison.OrdinalIgnoreCase)))
                    .Select(p => string.Join("\t", p)).ToList();
                lines.Add(_path + "\t" + name + "\t" + value);
                File.WriteAllLines(_device.RegistryFile, lines);
            }

            public void Close()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
