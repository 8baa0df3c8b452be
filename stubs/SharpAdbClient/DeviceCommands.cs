// Stand-in for SharpAdbClient.DeviceCommands: the device extension methods (shell command, stat, properties)
// and PackageManager, which installs, uninstalls and looks up packages through the device's "pm" and "dumpsys"
// shell commands, as the real one does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace SharpAdbClient
{
    /// <summary>A package could not be installed or removed; the message is the device's answer.</summary>
    public class PackageInstallationException : Exception
    {
        public PackageInstallationException(string message)
            : base(message)
        {
        }
    }
}

namespace SharpAdbClient.DeviceCommands
{
    /// <summary>Commands on a device.</summary>
    public static class DeviceExtensions
    {
        /// <summary>Runs a shell command on the device.</summary>
        public static void ExecuteShellCommand(this DeviceData device, string command, IShellOutputReceiver receiver)
        {
            AdbClient.Instance.ExecuteRemoteCommand(command, device, receiver);
        }

        /// <summary>What the device tells of a file; FileMode 0 when it does not exist.</summary>
        public static FileStatistics Stat(this DeviceData device, string path)
        {
            using (var service = new SyncService(device))
                return service.Stat(path);
        }

        /// <summary>The device's properties, from the output of "getprop".</summary>
        public static Dictionary<string, string> GetProperties(this DeviceData device)
        {
            var receiver = new ConsoleOutputReceiver();
            device.ExecuteShellCommand("getprop", receiver);
            var properties = new Dictionary<string, string>();
            foreach (Match match in Regex.Matches(receiver.ToString(), @"^\[([^\]]+)\]:\s*\[(.*)\]\r?$", RegexOptions.Multiline))
                properties[match.Groups[1].Value] = match.Groups[2].Value;
            return properties;
        }
    }

    /// <summary>Version of an installed package.</summary>
    public class VersionInfo
    {
        public VersionInfo(int versionCode, string versionName)
        {
            VersionCode = versionCode;
            VersionName = versionName;
        }

        public int VersionCode { get; private set; }

        public string VersionName { get; private set; }
    }

    /// <summary>Installs, removes and looks up the device's packages.</summary>
    public class PackageManager
    {
        private readonly DeviceData device;

        public PackageManager(DeviceData device)
        {
            if (device == null)
                throw new ArgumentNullException("device");
            this.device = device;
        }

        /// <summary>Version of an installed package ("dumpsys package"); null when it is not installed.</summary>
        public VersionInfo GetVersionInfo(string packageName)
        {
            var receiver = new ConsoleOutputReceiver();
            device.ExecuteShellCommand("dumpsys package " + packageName, receiver);
            string output = receiver.ToString();
            Match code = Regex.Match(output, @"versionCode=(\d+)");
            Match name = Regex.Match(output, @"versionName=(.*?)\r?$", RegexOptions.Multiline);
            if (!code.Success || !name.Success)
                return null;
            return new VersionInfo(int.Parse(code.Groups[1].Value), name.Groups[1].Value);
        }

        /// <summary>Pushes a desktop APK to /data/local/tmp, installs it from there and deletes the copy.</summary>
        public void InstallPackage(string packageFilePath, bool reinstall)
        {
            string remotePath = LinuxPath.Combine("/data/local/tmp", Path.GetFileName(packageFilePath));
            using (var service = new SyncService(device))
            using (var stream = File.OpenRead(packageFilePath))
                service.Push(stream, remotePath, 644, File.GetLastWriteTime(packageFilePath), null, CancellationToken.None);
            try
            {
                InstallRemotePackage(remotePath, reinstall);
            }
            finally
            {
                device.ExecuteShellCommand("rm " + LinuxPath.Quote(remotePath), null);
            }
        }

        /// <summary>Installs an APK that is on the device ("pm install").</summary>
        public void InstallRemotePackage(string remoteFilePath, bool reinstall)
        {
            Run("pm install " + (reinstall ? "-r " : "") + LinuxPath.Quote(remoteFilePath));
        }

        /// <summary>Removes a package ("pm uninstall").</summary>
        public void UninstallPackage(string packageName)
        {
            Run("pm uninstall " + packageName);
        }

        // The device answers "Success" or "Failure [REASON]".
        private void Run(string command)
        {
            var receiver = new ConsoleOutputReceiver();
            device.ExecuteShellCommand(command, receiver);
            string output = receiver.ToString().Trim();
            if (!output.StartsWith("Success"))
                throw new PackageInstallationException(output);
        }
    }
}
