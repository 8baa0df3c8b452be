using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Alnotor.Tests.PocketSetup
{
    /// <summary>
    /// 033 handheld installer started as its user starts it (no argument, Common mode) under Xvfb, beside a
    /// docked stand-in terminal (RAPI_DEVICE folder) and a platform folder made for the run.
    /// </summary>
    public class PocketSetupStartTests
    {
        // The program project is built only once MainFormAdb compiles (see the README row of the installer).

        static string Platform(string presetXml)
        {
            string dir = ProgramRunner.TempDir();
            foreach (var f in new[] { "Alnotor.PocketSetup.exe", "CEAPPMGR.exe", "aapt.exe", "adb.exe" })
                File.Copy(Path.Combine(ProgramRunner.Dir, f), Path.Combine(dir, f));
            File.WriteAllText(Path.Combine(dir, "ZalvaVik.exe.config"), "<configuration><appSettings><add key=\"culture\" value=\"ru-RU\" /></appSettings></configuration>");
            Directory.CreateDirectory(Path.Combine(dir, "Presets"));
            File.WriteAllText(Path.Combine(dir, "Presets", "CK3.config"), "<configuration><appSettings /></configuration>");
            File.WriteAllText(Path.Combine(dir, "Presets", "CK3.xml"), presetXml);
            File.WriteAllText(Path.Combine(dir, "getsysinfo.dll"), "getsysinfo");
            // Setup step: ActiveSync registers its application manager under App Paths.
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\CEAPPMGR.EXE"))
                key.SetValue("", Path.Combine(dir, "CEAPPMGR.exe"));
            return dir;
        }

        static string Device()
        {
            string dev = ProgramRunner.TempDir();
            Directory.CreateDirectory(Path.Combine(dev, "Files", "Windows"));
            File.WriteAllText(Path.Combine(dev, "Registry.xml"),
                "<Registry><Key Name=\"HKEY_LOCAL_MACHINE\"><Key Name=\"Ident\"><Value Name=\"Name\" Type=\"String\">CK3</Value></Key>" +
                "<Key Name=\"Security\"><Key Name=\"Policies\"><Key Name=\"Policies\" /></Key></Key></Key></Registry>");
            File.WriteAllText(Path.Combine(dev, "SysInfo.txt"), "SPI_GETOEMINFO=Intermec CK3\n");
            return dev;
        }

        static bool RunUntil(string dir, string dev, Func<bool> done, bool windowManager = false)
        {
            var psi = new ProcessStartInfo("mono", "Alnotor.PocketSetup.exe") { UseShellExecute = false, WorkingDirectory = dir };
            psi.EnvironmentVariables["RAPI_DEVICE"] = dev;
            psi.EnvironmentVariables["MONO_PATH"] = ProgramRunner.Dir;
            // a desktop's window manager (twm) makes the shown window active itself
            var twm = new ProcessStartInfo("twm") { UseShellExecute = false };
            twm.EnvironmentVariables["LC_ALL"] = "C";   // no warnings about fonts of other charsets
            using (var wm = windowManager ? Process.Start(twm) : null)
            using (var p = Process.Start(psi))
            {
                try { return ProgramRunner.WaitFor(done, 40000); }
                finally
                {
                    if (!p.HasExited) p.Kill();
                    if (wm != null) wm.Kill();
                }
            }
        }

        [Fact] // under a window manager
        public void DockedTerminalIsFoundAndItsSecurityPolicyOpened()
        {
            string dev = Device();
            string dir = Platform("<preset><modelKeys><key path=\"HKEY_LOCAL_MACHINE\\Ident\" valueName=\"Name\" value=\"CK3\" /></modelKeys></preset>");
            Assert.True(RunUntil(dir, dev, () => File.ReadAllText(Path.Combine(dev, "Registry.xml")).Contains("00001001"), true));
        }

        [Fact]
        public void ModelDetectionByOemInfoPutsGetSysInfoOnTheDevice()
        {
            string dev = Device();
            string dir = Platform("<preset><modelKeys><key path=\"getsysinfo\" oemInfo=\"Intermec\" /></modelKeys></preset>");
            Assert.True(RunUntil(dir, dev, () => File.Exists(Path.Combine(dev, "Files", "Windows", "getsysinfo.dll"))));
        }
    }
}
