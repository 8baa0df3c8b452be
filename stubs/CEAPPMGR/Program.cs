// Stand-in for ActiveSync/WMDC's application manager CEAPPMGR.EXE and the device's CAB installer (wceload), which
// the handheld installer (033) starts with an install .ini and whose exit code 1 means the install went through.
// The .ini ([CEAppManager] Component=Name, [Name] CabFiles=a.cab,b.cab; paths beside the .ini) names the CABs;
// each is unpacked (Microsoft.Deployment.Compression.Cab stand-in) and its _setup.xml carried out on the docked
// device (System.Devices stand-in, RAPI_DEVICE) as wceload does: the Install characteristic's AppName and
// InstallDir, FileOperation (MakeDir, and Extract of a CAB file under its device name), Registry (keys and
// values with datatype string, integer, multiplestring or binary); macros %CE1%..%CE17% and %InstallDir% are
// expanded. Then HKLM\SOFTWARE\Apps\<AppName> gets InstallDir and Instl=1. Exit codes: 1 installed, 2 bad
// arguments or .ini, 3 no device docked, 4 the install failed.
using System;
using System.Collections.Generic;
using System.Devices;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Deployment.Compression.Cab;

namespace CeAppMgrStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            var cabs = new List<string>();
            foreach (string ini in args)
            {
                if (!File.Exists(ini))
                {
                    Console.Error.WriteLine("CEAPPMGR: the file " + ini + " does not exist.");
                    return 2;
                }
                Dictionary<string, Dictionary<string, string>> sections = ReadIni(ini);
                Dictionary<string, string> manager;
                string components;
                if (!sections.TryGetValue("CEAppManager", out manager) || !manager.TryGetValue("Component", out components))
                {
                    Console.Error.WriteLine("CEAPPMGR: " + ini + " has no [CEAppManager] Component.");
                    return 2;
                }
                foreach (string component in components.Split(',').Select(c => c.Trim()))
                {
                    Dictionary<string, string> section;
                    string files;
                    if (!sections.TryGetValue(component, out section) || !section.TryGetValue("CabFiles", out files))
                    {
                        Console.Error.WriteLine("CEAPPMGR: " + ini + " has no CabFiles for " + component + ".");
                        return 2;
                    }
                    cabs.AddRange(files.Split(',').Select(f => Path.Combine(Path.GetDirectoryName(Path.GetFullPath(ini)), f.Trim())));
                }
            }
            if (cabs.Count == 0)
            {
                Console.Error.WriteLine("Usage: CEAPPMGR <install.ini> ...");
                return 2;
            }

            using (var manager = new RemoteDeviceManager())
            using (RemoteDevice device = manager.Devices.FirstConnectedDevice)
            {
                if (device == null)
                {
                    Console.Error.WriteLine("CEAPPMGR: no mobile device is connected.");
                    return 3;
                }
                try
                {
                    foreach (string cab in cabs)
                        Install(device, cab);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("CEAPPMGR: installation failed: " + e.Message);
                    return 4;
                }
            }
            return 1;
        }

        private static Dictionary<string, Dictionary<string, string>> ReadIni(string path)
        {
            var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> current = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    sections[line.Substring(1, line.Length - 2).Trim()] = current;
                }
                else if (current != null && line.Contains("="))
                {
                    int index = line.IndexOf('=');
                    current[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }
            return sections;
        }

        // What wceload does with a CAB on the device.
        private static void Install(RemoteDevice device, string cabPath)
        {
            string folder = Path.Combine(Path.GetTempPath(), "ceappmgr-" + Guid.NewGuid().ToString("N"));
            try
            {
                new CabInfo(cabPath).Unpack(folder);
                string setup = Path.Combine(folder, "_setup.xml");
                if (!File.Exists(setup))
                    throw new InvalidDataException(Path.GetFileName(cabPath) + " has no _setup.xml.");
                var doc = new XmlDocument();
                doc.Load(setup);

                var macros = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { "%CE1%", @"\Program Files" }, { "%CE2%", @"\Windows" }, { "%CE3%", @"\Windows\Desktop" },
                    { "%CE4%", @"\Windows\StartUp" }, { "%CE5%", @"\My Documents" }, { "%CE6%", @"\Program Files\Accessories" },
                    { "%CE7%", @"\Program Files\Communication" }, { "%CE8%", @"\Program Files\Games" },
                    { "%CE11%", @"\Windows\Start Menu\Programs" }, { "%CE12%", @"\Windows\Start Menu\Programs\Accessories" },
                    { "%CE13%", @"\Windows\Start Menu\Programs\Communications" }, { "%CE14%", @"\Windows\Start Menu\Programs\Games" },
                    { "%CE15%", @"\Windows\Fonts" }, { "%CE17%", @"\Windows\Start Menu" }
                };
                XmlElement install = Characteristics(doc.DocumentElement).FirstOrDefault(c => c.GetAttribute("type") == "Install");
                string appName = install == null ? null : Parm(install, "AppName");
                string installDir = install == null ? null : Parm(install, "InstallDir");
                if (string.IsNullOrEmpty(appName) || string.IsNullOrEmpty(installDir))
                    throw new InvalidDataException("_setup.xml names no AppName or InstallDir.");
                installDir = Expand(installDir, macros);
                macros["%InstallDir%"] = installDir;

                foreach (XmlElement operations in Characteristics(doc.DocumentElement).Where(c => c.GetAttribute("type") == "FileOperation"))
                    foreach (XmlElement directory in Characteristics(operations))
                    {
                        string path = Expand(directory.GetAttribute("type"), macros);
                        foreach (XmlElement item in Characteristics(directory))
                        {
                            if (item.GetAttribute("type") == "MakeDir")
                                MakeDirectories(device, path);
                            XmlElement extract = Characteristics(item).FirstOrDefault(c => c.GetAttribute("type") == "Extract");
                            if (extract == null)
                                continue;
                            string source = Path.Combine(folder, Parm(extract, "Source") ?? "");
                            if (!File.Exists(source))
                                throw new InvalidDataException("The CAB has no file " + Parm(extract, "Source") + ".");
                            MakeDirectories(device, path);
                            device.CopyFileToDevice(source, path.TrimEnd('\\') + "\\" + item.GetAttribute("type"), true);
                        }
                    }

                foreach (XmlElement registry in Characteristics(doc.DocumentElement).Where(c => c.GetAttribute("type") == "Registry"))
                    foreach (XmlElement key in Characteristics(registry))
                    {
                        string keyPath = Expand(key.GetAttribute("type"), macros);
                        int separator = keyPath.IndexOf('\\');
                        string hive = separator < 0 ? keyPath : keyPath.Substring(0, separator);
                        RemoteDevice.DeviceRegistryKey root = Hive(device, hive);
                        RemoteDevice.DeviceRegistryKey target = separator < 0 ? root : root.CreateSubKey(keyPath.Substring(separator + 1));
                        foreach (XmlElement parm in key.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "parm"))
                            target.SetValue(parm.GetAttribute("name"), Value(parm, macros));
                    }

                RemoteDevice.DeviceRegistryKey app = device.DeviceRegistryLocalMachine.CreateSubKey(@"SOFTWARE\Apps\" + appName);
                app.SetValue("InstallDir", installDir);
                app.SetValue("Instl", 1);
            }
            finally
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        private static IEnumerable<XmlElement> Characteristics(XmlElement parent)
        {
            return parent.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "characteristic");
        }

        private static string Parm(XmlElement parent, string name)
        {
            XmlElement parm = parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.Name == "parm" && e.GetAttribute("name") == name);
            return parm == null ? null : parm.GetAttribute("value");
        }

        private static string Expand(string text, Dictionary<string, string> macros)
        {
            foreach (var macro in macros)
            {
                int index;
                while ((index = text.IndexOf(macro.Key, StringComparison.OrdinalIgnoreCase)) >= 0)
                    text = text.Substring(0, index) + macro.Value + text.Substring(index + macro.Key.Length);
            }
            return text;
        }

        private static object Value(XmlElement parm, Dictionary<string, string> macros)
        {
            string value = parm.GetAttribute("value");
            switch (parm.GetAttribute("datatype").ToLowerInvariant())
            {
                case "integer":
                    return int.Parse(value);
                case "multiplestring":
                    return value.Split(new[] { '\uF000' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Expand(s, macros)).ToArray();
                case "binary":
                    return Convert.FromBase64String(value);
                default:
                    return Expand(value, macros);
            }
        }

        private static RemoteDevice.DeviceRegistryKey Hive(RemoteDevice device, string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "HKLM":
                case "HKEY_LOCAL_MACHINE":
                    return device.DeviceRegistryLocalMachine;
                case "HKCU":
                case "HKEY_CURRENT_USER":
                    return device.DeviceRegistryCurrentUser;
                case "HKCR":
                case "HKEY_CLASSES_ROOT":
                    return device.DeviceRegistryClassesRoot;
                default:
                    throw new InvalidDataException("Unknown registry root " + name + ".");
            }
        }

        private static void MakeDirectories(RemoteDevice device, string path)
        {
            string current = "";
            foreach (string name in path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                current += "\\" + name;
                if (!device.DeviceFileExists(current))
                    device.CreateDirectory(current);
            }
        }
    }
}
