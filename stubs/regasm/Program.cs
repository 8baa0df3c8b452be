// Stand-in for the .NET Framework's regasm.exe, which Mono does not have.
// Registers an assembly's COM-visible classes (ProgId, CLSID, codebase) in a text file that plays the
// registry's part: $REGASM_REGISTRY, else ~/.regasm/registry.txt. "/u" removes them again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace RegAsmStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Options start with "/" and hold no other "/", which tells them from Unix paths.
            var options = args.Where(a => a.StartsWith("/") && a.IndexOf('/', 1) < 0 && !File.Exists(a)).ToList();
            bool unregister = options.Any(a => a.Equals("/u", StringComparison.OrdinalIgnoreCase) || a.Equals("/unregister", StringComparison.OrdinalIgnoreCase));
            bool codebase = options.Any(a => a.Equals("/codebase", StringComparison.OrdinalIgnoreCase));
            string path = args.Except(options).FirstOrDefault();
            if (path == null)
            {
                Console.Error.WriteLine("RegAsm : error RA0000 : No input file has been specified");
                return 100;
            }
            path = Path.GetFullPath(path);
            string registry = Environment.GetEnvironmentVariable("REGASM_REGISTRY");
            if (string.IsNullOrEmpty(registry))
                registry = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".regasm", "registry.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(registry));
            var lines = File.Exists(registry) ? File.ReadAllLines(registry).ToList() : new List<string>();
            try
            {
                Assembly asm = Assembly.LoadFrom(path);
                string name = asm.GetName().Name;
                lines.RemoveAll(l => l.Split('\t')[0] == name);
                if (!unregister)
                {
                    foreach (Type t in ComClasses(asm))
                    {
                        string progId = Marshal.GenerateProgIdForType(t);
                        lines.Add(string.Join("\t", name, progId, t.GUID.ToString("B").ToUpperInvariant(), codebase ? new Uri(path).AbsoluteUri : ""));
                    }
                }
                File.WriteAllLines(registry, lines);
                Console.WriteLine(unregister ? "Types un-registered successfully" : "Types registered successfully");
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("RegAsm : error RA0000 : " + ex.Message);
                return 100;
            }
        }

        static IEnumerable<Type> ComClasses(Assembly asm)
        {
            Type[] types;
            try { types = asm.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
            var assemblyVisible = asm.GetCustomAttribute<ComVisibleAttribute>();
            foreach (Type t in types)
            {
                bool register;
                try
                {
                    // a type whose references can't be loaded here is not registered, as regasm would fail on it
                    var visible = t.IsClass && t.IsPublic && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null ? t.GetCustomAttribute<ComVisibleAttribute>(false) : null;
                    register = t.IsClass && t.IsPublic && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null
                        && (visible != null ? visible.Value : assemblyVisible != null && assemblyVisible.Value);
                }
                catch (Exception)
                {
                    register = false;
                }
                if (register)
                    yield return t;
            }
        }
    }
}
