// Stand-in for an Android device attached to adb (what SharpAdbClient reaches through the adb server): a folder
// on this machine, listed in the environment variable ADB_DEVICE (several folders separated by the path
// separator). Layout:
//   device.properties  "name=value" lines: "getprop" answers from them, and the shell expands $NAME from them
//                      (e.g. ro.build.version.sdk=30, EXTERNAL_STORAGE=/sdcard)
//   fs/                the device's file system: device path /sdcard/x is fs/sdcard/x
//   packages.txt       installed packages, "name<TAB>versionCode<TAB>versionName" (written by "pm install");
//                      the APK lands in fs/data/app/<name>/base.apk
//   running.txt        packages started by "am start" and not stopped by "am force-stop"
//   settings.txt       what "dpm", "pm grant" and "dumpsys deviceidle whitelist" set
//   shell.log          every shell command run on the device
// The shell understands getprop, echo, mv, rm, mkdir, pm install/uninstall/grant/list packages, dumpsys
// package/deviceidle, am start/force-stop and dpm set-device-owner/set-active-admin; quoting and $NAME follow sh.
// "pm install" reads the package name and version from the APK (ApkManifest.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SharpAdbClient
{
    internal class SimulatedDevice
    {
        internal const string DevicesVariable = "ADB_DEVICE";

        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        private readonly string folder;

        private SimulatedDevice(string folder)
        {
            this.folder = folder;
        }

        /// <summary>The device folders of ADB_DEVICE that exist.</summary>
        internal static IEnumerable<SimulatedDevice> Attached()
        {
            string list = Environment.GetEnvironmentVariable(DevicesVariable) ?? "";
            return list.Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries)
                .Where(Directory.Exists)
                .Select(f => new SimulatedDevice(Path.GetFullPath(f)))
                .ToList();
        }

        /// <summary>Desktop path of a device path (relative paths start at "/").</summary>
        internal string MapPath(string devicePath)
        {
            string path = Path.Combine(folder, "fs");
            foreach (string name in (devicePath ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (name == ".")
                    continue;
                if (name == "..")
                {
                    if (path.Length > Path.Combine(folder, "fs").Length)
                        path = Path.GetDirectoryName(path);
                    continue;
                }
                path = Path.Combine(path, name);
            }
            return path;
        }

        private Dictionary<string, string> Properties()
        {
            var properties = new Dictionary<string, string>();
            string file = Path.Combine(folder, "device.properties");
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file, Utf8))
                {
                    int index = line.IndexOf('=');
                    if (index > 0 && !line.TrimStart().StartsWith("#"))
                        properties[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            return properties;
        }

        /// <summary>Runs a shell command on the device; its output.</summary>
        internal string Shell(string command)
        {
            lock (typeof(SimulatedDevice))
            {
                File.AppendAllText(Path.Combine(folder, "shell.log"), command + "\n", Utf8);
                List<string> args = Split(command, Properties());
                if (args.Count == 0)
                    return "";
                switch (args[0])
                {
                    case "getprop":
                        return GetProp(args);
                    case "echo":
                        return string.Join(" ", args.Skip(1)) + "\n";
                    case "mv":
                        return Move(args);
                    case "rm":
                        return Remove(args);
                    case "mkdir":
                        return MakeDirectory(args);
                    case "pm":
                        return PackageCommand(args);
                    case "dumpsys":
                        return DumpSys(args);
                    case "am":
                        return ActivityCommand(args);
                    case "dpm":
                        return DevicePolicyCommand(args);
                    default:
                        return "/system/bin/sh: " + args[0] + ": not found\n";
                }
            }
        }

        // sh word splitting: '...' literal, "..." with $NAME and \ escapes, \ outside quotes, $NAME / ${NAME}.
        private static List<string> Split(string command, Dictionary<string, string> variables)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool inWord = false;
            char quote = '\0';
            for (int i = 0; i < command.Length; i++)
            {
                char c = command[i];
                if (quote == '\'')
                {
                    if (c == '\'')
                        quote = '\0';
                    else
                        word.Append(c);
                }
                else if (c == '\\' && i + 1 < command.Length && (quote == '\0' || "\"\\$`".IndexOf(command[i + 1]) >= 0))
                {
                    word.Append(command[++i]);
                    inWord = true;
                }
                else if (c == '$' && i + 1 < command.Length && (char.IsLetter(command[i + 1]) || command[i + 1] == '_' || command[i + 1] == '{'))
                {
                    int start = i + 1;
                    int end;
                    string name;
                    if (command[start] == '{')
                    {
                        end = command.IndexOf('}', start);
                        if (end < 0)
                            end = command.Length;
                        name = command.Substring(start + 1, end - start - 1);
                    }
                    else
                    {
                        end = start;
                        while (end < command.Length && (char.IsLetterOrDigit(command[end]) || command[end] == '_'))
                            end++;
                        name = command.Substring(start, end - start);
                        end--;
                    }
                    string value;
                    if (variables.TryGetValue(name, out value))
                        word.Append(value);
                    inWord = true;
                    i = end;
                }
                else if (quote == '"')
                {
                    if (c == '"')
                        quote = '\0';
                    else
                        word.Append(c);
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                    inWord = true;
                }
                else if (char.IsWhiteSpace(c))
                {
                    if (inWord || word.Length > 0)
                        words.Add(word.ToString());
                    word.Clear();
                    inWord = false;
                }
                else
                {
                    word.Append(c);
                    inWord = true;
                }
            }
            if (inWord || word.Length > 0)
                words.Add(word.ToString());
            return words;
        }

        private string GetProp(List<string> args)
        {
            Dictionary<string, string> properties = Properties();
            if (args.Count > 1)
            {
                string value;
                return (properties.TryGetValue(args[1], out value) ? value : "") + "\n";
            }
            var output = new StringBuilder();
            foreach (var property in properties.OrderBy(p => p.Key, StringComparer.Ordinal))
                output.Append("[" + property.Key + "]: [" + property.Value + "]\n");
            return output.ToString();
        }

        private string Move(List<string> args)
        {
            if (args.Count != 3)
                return "mv: need 2 arguments\n";
            string from = MapPath(args[1]);
            string to = MapPath(args[2]);
            if (Directory.Exists(to))
                to = Path.Combine(to, Path.GetFileName(from));
            if (File.Exists(from))
            {
                if (File.Exists(to))
                    File.Delete(to);
                File.Move(from, to);
            }
            else if (Directory.Exists(from))
                Directory.Move(from, to);
            else
                return "mv: " + args[1] + ": No such file or directory\n";
            return "";
        }

        private string Remove(List<string> args)
        {
            bool force = args.Any(a => a.StartsWith("-") && a.Contains("f"));
            bool recursive = args.Any(a => a.StartsWith("-") && (a.Contains("r") || a.Contains("R")));
            var output = new StringBuilder();
            foreach (string name in args.Skip(1).Where(a => !a.StartsWith("-")))
            {
                string path = MapPath(name);
                if (File.Exists(path))
                    File.Delete(path);
                else if (Directory.Exists(path))
                {
                    if (recursive)
                        Directory.Delete(path, true);
                    else
                        output.Append("rm: " + name + ": Is a directory\n");
                }
                else if (!force)
                    output.Append("rm: " + name + ": No such file or directory\n");
            }
            return output.ToString();
        }

        private string MakeDirectory(List<string> args)
        {
            bool parents = args.Contains("-p");
            var output = new StringBuilder();
            for (int i = 1; i < args.Count; i++)
            {
                if (args[i] == "-m")
                {
                    i++;
                    continue;
                }
                if (args[i].StartsWith("-"))
                    continue;
                string path = MapPath(args[i]);
                if (Directory.Exists(path) || File.Exists(path))
                {
                    if (!parents)
                        output.Append("mkdir: '" + args[i] + "': File exists\n");
                }
                else if (!parents && !Directory.Exists(Path.GetDirectoryName(path)))
                    output.Append("mkdir: '" + args[i] + "': No such file or directory\n");
                else
                    Directory.CreateDirectory(path);
            }
            return output.ToString();
        }

        private string PackagesFile
        {
            get { return Path.Combine(folder, "packages.txt"); }
        }

        // name -> { versionCode, versionName }
        private Dictionary<string, string[]> Packages()
        {
            var packages = new Dictionary<string, string[]>();
            if (File.Exists(PackagesFile))
                foreach (string line in File.ReadAllLines(PackagesFile, Utf8))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length >= 3)
                        packages[parts[0]] = new[] { parts[1], parts[2] };
                }
            return packages;
        }

        private void SavePackages(Dictionary<string, string[]> packages)
        {
            File.WriteAllLines(PackagesFile, packages.Select(p => p.Key + "\t" + p.Value[0] + "\t" + p.Value[1]), Utf8);
        }

        private void AddSetting(string line)
        {
            File.AppendAllText(Path.Combine(folder, "settings.txt"), line + "\n", Utf8);
        }

        private string PackageCommand(List<string> args)
        {
            string verb = args.Count > 1 ? args[1] : "";
            Dictionary<string, string[]> packages = Packages();
            switch (verb)
            {
                case "install":
                    {
                        bool reinstall = args.Skip(2).Any(a => a == "-r");
                        string apk = args.Skip(2).LastOrDefault(a => !a.StartsWith("-"));
                        if (apk == null)
                            return "Error: no package specified\n";
                        string path = MapPath(apk);
                        if (!File.Exists(path))
                            return "Failure [INSTALL_FAILED_INVALID_URI]\n";
                        Dictionary<string, string> manifest = ApkManifest.Read(path);
                        string name;
                        if (manifest == null || !manifest.TryGetValue("package", out name))
                            return "Failure [INSTALL_PARSE_FAILED_NOT_APK]\n";
                        if (packages.ContainsKey(name) && !reinstall)
                            return "Failure [INSTALL_FAILED_ALREADY_EXISTS: Attempt to re-install " + name + " without first uninstalling.]\n";
                        string code, versionName;
                        manifest.TryGetValue("versionCode", out code);
                        manifest.TryGetValue("versionName", out versionName);
                        string target = MapPath("/data/app/" + name + "/base.apk");
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(path, target, true);
                        packages[name] = new[] { code ?? "0", versionName ?? "" };
                        SavePackages(packages);
                        return "Success\n";
                    }
                case "uninstall":
                    {
                        string name = args.Skip(2).LastOrDefault(a => !a.StartsWith("-"));
                        if (name == null || !packages.ContainsKey(name))
                            return "Failure [DELETE_FAILED_INTERNAL_ERROR]\n";
                        packages.Remove(name);
                        SavePackages(packages);
                        string appFolder = MapPath("/data/app/" + name);
                        if (Directory.Exists(appFolder))
                            Directory.Delete(appFolder, true);
                        return "Success\n";
                    }
                case "grant":
                    if (args.Count < 4)
                        return "Error: no permission specified\n";
                    if (!packages.ContainsKey(args[2]))
                        return "Exception occurred while executing: java.lang.IllegalArgumentException: Unknown package: " + args[2] + "\n";
                    AddSetting("grant " + args[2] + " " + args[3]);
                    return "";
                case "list":
                    return string.Concat(packages.Keys.OrderBy(k => k, StringComparer.Ordinal).Select(k => "package:" + k + "\n"));
                default:
                    return "Unknown command: " + verb + "\n";
            }
        }

        private string DumpSys(List<string> args)
        {
            string service = args.Count > 1 ? args[1] : "";
            if (service == "package" && args.Count > 2)
            {
                string[] version;
                if (!Packages().TryGetValue(args[2], out version))
                    return "Unable to find package: " + args[2] + "\n";
                return "Packages:\n  Package [" + args[2] + "]:\n    versionCode=" + version[0] + "\n    versionName=" + version[1] + "\n";
            }
            if (service == "deviceidle" && args.Count > 3 && args[2] == "whitelist" && args[3].StartsWith("+"))
            {
                string name = args[3].Substring(1);
                if (!Packages().ContainsKey(name))
                    return "Package not found\n";
                AddSetting("deviceidle-whitelist " + name);
                return "Added: " + name + "\n";
            }
            return "Can't find service: " + service + "\n";
        }

        private string RunningFile
        {
            get { return Path.Combine(folder, "running.txt"); }
        }

        private string ActivityCommand(List<string> args)
        {
            string verb = args.Count > 1 ? args[1] : "";
            var running = File.Exists(RunningFile) ? File.ReadAllLines(RunningFile, Utf8).ToList() : new List<string>();
            if (verb == "start")
            {
                int index = args.IndexOf("-n");
                if (index < 0 || index + 1 >= args.Count)
                    return "Error: no component specified\n";
                string component = args[index + 1];
                string name = component.Split('/')[0];
                if (!Packages().ContainsKey(name))
                    return "Starting: Intent { cmp=" + component + " }\nError type 3\nError: Activity class {" + component + "} does not exist.\n";
                if (!running.Contains(name))
                    running.Add(name);
                File.WriteAllLines(RunningFile, running, Utf8);
                return "Starting: Intent { cmp=" + component + " }\n";
            }
            if (verb == "force-stop" && args.Count > 2)
            {
                running.Remove(args[2]);
                File.WriteAllLines(RunningFile, running, Utf8);
                return "";
            }
            return "Error: unknown command '" + verb + "'\n";
        }

        private string DevicePolicyCommand(List<string> args)
        {
            string verb = args.Count > 1 ? args[1] : "";
            if ((verb == "set-device-owner" || verb == "set-active-admin") && args.Count > 2)
            {
                string component = args[2];
                string name = component.Split('/')[0];
                if (!Packages().ContainsKey(name))
                    return "Exception occurred while executing: java.lang.IllegalArgumentException: Unknown admin: ComponentInfo{" + component + "}\n";
                AddSetting(verb.Substring(4) + " " + component);
                return verb == "set-device-owner"
                    ? "Success: Device owner set to package " + component + "\nActive admin set to component {" + component + "}\n"
                    : "Success: Active admin set to component {" + component + "}\n";
            }
            return "Error: unknown command '" + verb + "'\n";
        }
    }
}
