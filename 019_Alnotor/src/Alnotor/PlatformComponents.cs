using System;
using System.Diagnostics;
using System.IO;
using Alnotor.Infrastructure;
using Microsoft.Win32;

namespace Alnotor
{
    /// <summary>
    /// Версии установленных компонентов платформы и запуск её программ из папки установки.
    /// </summary>
    public static class PlatformComponents
    {
        const string PLATFORM_KEY_X64 = @"SOFTWARE\Wow6432Node\Alnotor Soft\ZalvaVik";
        const string PLATFORM_KEY_X86 = @"SOFTWARE\Alnotor Soft\ZalvaVik";

        static Version _msiVersion;

        /// <summary>
        /// Версия платформы, в которой работает процесс сервера.
        /// </summary>
        public static Version GetServerVersionFromServerProcess()
        {
            return typeof(PlatformComponents).Assembly.GetName().Version;
        }

        /// <summary>
        /// Версия установленной платформы: значение Version ключа платформы в реестре,
        /// иначе версия библиотеки инфраструктуры.
        /// </summary>
        public static Version GetMsiPlatformVersion(bool useCache)
        {
            if (useCache && _msiVersion != null)
                return _msiVersion;
            Version version = null;
            foreach (string keyName in new[] { PLATFORM_KEY_X64, PLATFORM_KEY_X86 })
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName, false))
                {
                    string value = key == null ? null : key.GetValue("Version") as string;
                    if (!string.IsNullOrEmpty(value) && Version.TryParse(value, out version))
                        break;
                }
            }
            _msiVersion = version ?? GetInfrastuctureComponentVersion();
            return _msiVersion;
        }

        public static Version GetInfrastuctureComponentVersion()
        {
            return typeof(AppsManager).Assembly.GetName().Version;
        }

        static string ConnectivityDir
        {
            get { return Path.Combine(FolderInfo.GetPlatformInstallDir(), "Connectivity"); }
        }

        static Version GetFileVersion(string path)
        {
            if (!File.Exists(path))
                return new Version(0, 0);
            return new Version(FileVersionInfo.GetVersionInfo(path).FileVersion ?? "0.0");
        }

        public static Version GetConnectorComponentVersion()
        {
            return GetFileVersion(Path.Combine(ConnectivityDir, "Alnotor.ZalvaVik.ComConnector.dll"));
        }

        public static Version GetOneCComponentVersion(bool x86)
        {
            return GetFileVersion(Path.Combine(ConnectivityDir, x86 ? "Alnotor.ZalvaVik.OneC.dll" : "Alnotor.ZalvaVik.OneC.x64.dll"));
        }

        public static bool IsServerInstalled
        {
            get { return File.Exists(FolderInfo.GetPlatformServerExe()); }
        }

        /// <summary>
        /// Запускает программу платформы из папки инфраструктуры; false - программы нет.
        /// </summary>
        static bool Run(string exeName, string args)
        {
            string path = Path.Combine(FolderInfo.GetPlatformInfrastructureDir(), exeName);
            if (!File.Exists(path))
                return false;
            Process.Start(new ProcessStartInfo(path, args) { UseShellExecute = false });
            return true;
        }

        static string IdArgs(AppInstance instance)
        {
            return instance == null ? string.Empty : "/id " + instance.Id;
        }

        public static bool RunSupportUtility(AppInstance instance, string args)
        {
            return Run("Support.exe", (IdArgs(instance) + " " + args).Trim());
        }

        public static bool RunWinClient(AppInstance instance)
        {
            return Run("Alnotor.ZalvaVik.WinClient.exe", IdArgs(instance));
        }

        public static bool RunLicenseManager(AppInstance instance)
        {
            return Run("Alnotor.LicenseManager.exe", IdArgs(instance));
        }

        public static bool RunXlsCsvUtility(AppInstance instance)
        {
            return Run("XlsCsvUtil.exe", IdArgs(instance));
        }

        public static bool RunDesktopUtility(AppInstance instance)
        {
            return Run("Alnotor.ZalvaVik.DesktopMain.exe", IdArgs(instance));
        }
    }
}
