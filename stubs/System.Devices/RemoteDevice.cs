// Stand-in for the desktop RAPI wrapper's RemoteDevice (System.Devices): files, processes, DLL calls, system
// information and the registry of a docked Windows CE / Windows Mobile device. The device is a folder on this
// machine (RemoteDeviceManager: RAPI_DEVICE):
//   Files\         the device's file system; device path "\Windows\x.dll" is Files/Windows/x.dll. Names match
//                  without regard to case, as on the device, and "\" or "/" both separate folders.
//   Registry.xml   the device registry (RemoteDevice.DeviceRegistryKey.cs), made on first write.
//   SysInfo.txt    "SPI_GETOEMINFO=..." lines: what the device's getsysinfo.dll answers for each item.
//   Processes.log  one line per process started and per DLL function invoked on the device.
using System.IO;
using System.Linq;
using System.Text;

namespace System.Devices
{
    /// <summary>Flags of a process started on the device.</summary>
    public enum ProcessCreationFlags
    {
        None = 0
    }

    /// <summary>Items of SystemParametersInfo on the device, read through getsysinfo.dll.</summary>
    public enum SystemPlatformInformation
    {
        SPI_GETPLATFORMTYPE = 257,
        SPI_GETOEMINFO = 258,
        SPI_GETPLATFORMNAME = 260
    }

    /// <summary>A RAPI call failed on the device; NativeErrorCode is the device's Win32 error.</summary>
    public class RapiException : System.ComponentModel.Win32Exception
    {
        internal const int ERROR_FILE_NOT_FOUND = 2;
        internal const int ERROR_PATH_NOT_FOUND = 3;
        internal const int ERROR_FILE_EXISTS = 80;
        internal const int ERROR_ALREADY_EXISTS = 183;
        internal const int ERROR_DEVICE_NOT_CONNECTED = 1167;

        internal RapiException(int error, string message)
            : base(error, message)
        {
        }
    }

    /// <summary>A docked device.</summary>
    public partial class RemoteDevice : IDisposable
    {
        private readonly string folder;

        internal RemoteDevice(string folder)
        {
            this.folder = folder;
        }

        internal string Folder
        {
            get { return folder; }
        }

        /// <summary>HKEY_LOCAL_MACHINE of the device.</summary>
        public DeviceRegistryKey DeviceRegistryLocalMachine
        {
            get { return new DeviceRegistryKey(this, "HKEY_LOCAL_MACHINE"); }
        }

        /// <summary>HKEY_CURRENT_USER of the device.</summary>
        public DeviceRegistryKey DeviceRegistryCurrentUser
        {
            get { return new DeviceRegistryKey(this, "HKEY_CURRENT_USER"); }
        }

        /// <summary>HKEY_CLASSES_ROOT of the device.</summary>
        public DeviceRegistryKey DeviceRegistryClassesRoot
        {
            get { return new DeviceRegistryKey(this, "HKEY_CLASSES_ROOT"); }
        }

        /// <summary>HKEY_USERS of the device.</summary>
        public DeviceRegistryKey DeviceRegistryUsers
        {
            get { return new DeviceRegistryKey(this, "HKEY_USERS"); }
        }

        /// <summary>Copies a desktop file to the device.</summary>
        public void CopyFileToDevice(string desktopFile, string deviceFile, bool overwrite)
        {
            string target = MapPath(deviceFile);
            CheckParent(target, deviceFile);
            if (!overwrite && (File.Exists(target) || Directory.Exists(target)))
                throw new RapiException(RapiException.ERROR_FILE_EXISTS, "The file exists: " + deviceFile);
            File.Copy(desktopFile, target, true);
        }

        /// <summary>Copies a file on the device to another place on the device.</summary>
        public void CopyFile(string existingDeviceFile, string newDeviceFile, bool overwrite)
        {
            string source = MapExisting(existingDeviceFile);
            string target = MapPath(newDeviceFile);
            CheckParent(target, newDeviceFile);
            if (!overwrite && (File.Exists(target) || Directory.Exists(target)))
                throw new RapiException(RapiException.ERROR_FILE_EXISTS, "The file exists: " + newDeviceFile);
            File.Copy(source, target, true);
        }

        /// <summary>Whether a file or folder exists on the device.</summary>
        public bool DeviceFileExists(string deviceFileName)
        {
            string path = MapPath(deviceFileName);
            return File.Exists(path) || Directory.Exists(path);
        }

        /// <summary>Names (without folder) of the files and folders in a device folder that match the pattern.</summary>
        public string[] GetFiles(string deviceFolder, string pattern)
        {
            string path = MapPath(deviceFolder);
            if (!Directory.Exists(path))
                return new string[0];
            // "*.*" matches every name, as on the device.
            if (pattern == "*.*")
                pattern = "*";
            return new DirectoryInfo(path).GetFileSystemInfos()
                .Where(i => NameMatches(i.Name, pattern))
                .Select(i => i.Name)
                .ToArray();
        }

        /// <summary>Creates a folder on the device; its parent must exist.</summary>
        public void CreateDirectory(string deviceFolder)
        {
            string path = MapPath(deviceFolder);
            if (File.Exists(path) || Directory.Exists(path))
                throw new RapiException(RapiException.ERROR_ALREADY_EXISTS, "Cannot create a file when that file already exists: " + deviceFolder);
            CheckParent(path, deviceFolder);
            Directory.CreateDirectory(path);
        }

        /// <summary>Deletes a file on the device.</summary>
        public void DeleteFile(string deviceFile)
        {
            File.Delete(MapExistingFile(deviceFile));
        }

        /// <summary>Attributes of a file or folder on the device.</summary>
        public FileAttributes GetFileAttributes(string deviceFile)
        {
            return File.GetAttributes(MapExisting(deviceFile));
        }

        /// <summary>Sets the attributes of a file or folder on the device.</summary>
        public void SetFileAttributes(string deviceFile, FileAttributes attributes)
        {
            File.SetAttributes(MapExisting(deviceFile), attributes);
        }

        /// <summary>Size in bytes of a file on the device.</summary>
        public ulong GetFileSize(string deviceFile)
        {
            return (ulong)new FileInfo(MapExistingFile(deviceFile)).Length;
        }

        /// <summary>
        /// Starts a program on the device: the program must be there; the start is written to Processes.log.
        /// </summary>
        public void CreateProcess(string applicationName, string commandLine, ProcessCreationFlags creationFlags, bool waitForExit, string currentDirectory)
        {
            MapExistingFile(applicationName);
            WriteProcessLog("start", applicationName, commandLine);
        }

        /// <summary>Calls a function of a DLL on the device (CeRapiInvoke).</summary>
        public void Invoke(string dllPath, string functionName)
        {
            Invoke(dllPath, functionName, new byte[0]);
        }

        internal void Invoke(string dllPath, string functionName, byte[] input)
        {
            MapExistingFile(dllPath);
            WriteProcessLog("invoke", dllPath, functionName);
        }

        /// <summary>
        /// Asks the device's \Windows\getsysinfo.dll for a system item: the DLL must be on the device, and the
        /// answer is the item's line in SysInfo.txt (null when the device has none).
        /// </summary>
        public string GetSysInfo(SystemPlatformInformation item)
        {
            MapExistingFile(@"\Windows\getsysinfo.dll");
            string file = Path.Combine(folder, "SysInfo.txt");
            if (!File.Exists(file))
                return null;
            string prefix = item.ToString() + "=";
            return File.ReadAllLines(file)
                .Where(l => l.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Select(l => l.Substring(prefix.Length))
                .FirstOrDefault();
        }

        public void Dispose()
        {
        }

        private void WriteProcessLog(string what, string target, string arguments)
        {
            string line = string.Join("\t", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), what, target, arguments ?? "");
            lock (typeof(RemoteDevice))
                File.AppendAllText(Path.Combine(folder, "Processes.log"), line + Environment.NewLine, new UTF8Encoding(false));
        }

        /// <summary>
        /// Desktop path of a device path: each name is matched without regard to case against what is there;
        /// names not there yet are taken as written.
        /// </summary>
        internal string MapPath(string devicePath)
        {
            string path = Path.Combine(folder, "Files");
            Directory.CreateDirectory(path);
            foreach (string name in (devicePath ?? "").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string found = null;
                if (Directory.Exists(path))
                    found = Directory.GetFileSystemEntries(path)
                        .Select(Path.GetFileName)
                        .FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
                path = Path.Combine(path, found ?? name);
            }
            return path;
        }

        private string MapExisting(string devicePath)
        {
            string path = MapPath(devicePath);
            if (!File.Exists(path) && !Directory.Exists(path))
                throw new RapiException(RapiException.ERROR_FILE_NOT_FOUND, "The system cannot find the file specified: " + devicePath);
            return path;
        }

        private string MapExistingFile(string devicePath)
        {
            string path = MapPath(devicePath);
            if (!File.Exists(path))
                throw new RapiException(RapiException.ERROR_FILE_NOT_FOUND, "The system cannot find the file specified: " + devicePath);
            return path;
        }

        private static void CheckParent(string path, string devicePath)
        {
            if (!Directory.Exists(Path.GetDirectoryName(path)))
                throw new RapiException(RapiException.ERROR_PATH_NOT_FOUND, "The system cannot find the path specified: " + devicePath);
        }

        // Device wildcard match: "*" any run of characters, "?" one character, without regard to case.
        private static bool NameMatches(string name, string pattern)
        {
            string regex = "^" + Text.RegularExpressions.Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return Text.RegularExpressions.Regex.IsMatch(name, regex, Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
    }
}
