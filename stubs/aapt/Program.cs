// Stand-in for the Android SDK's aapt.exe, of which the handheld installer (021's AndroidDeviceAdbManager) runs
// "aapt dump badging <file.apk>" to learn an APK's package. It prints the "package:" line from the APK's
// AndroidManifest.xml (read by ../SharpAdbClient/ApkManifest.cs); words after the APK path are ignored.
using System;
using System.Collections.Generic;
using System.IO;

namespace AaptStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3 || args[0] != "dump" || args[1] != "badging")
            {
                Console.Error.WriteLine("Usage: aapt dump badging <file.apk>");
                return 2;
            }
            if (!File.Exists(args[2]))
            {
                Console.Error.WriteLine("ERROR: dump failed because assets could not be loaded");
                return 1;
            }
            Dictionary<string, string> manifest = SharpAdbClient.ApkManifest.Read(args[2]);
            string name;
            if (manifest == null || !manifest.TryGetValue("package", out name))
            {
                Console.Error.WriteLine("ERROR: dump failed because no AndroidManifest.xml found");
                return 1;
            }
            string code, version;
            manifest.TryGetValue("versionCode", out code);
            manifest.TryGetValue("versionName", out version);
            Console.WriteLine("package: name='{0}' versionCode='{1}' versionName='{2}'", name, code ?? "", version ?? "");
            return 0;
        }
    }
}
