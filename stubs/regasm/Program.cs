// Stand-in for the .NET Framework's regasm.exe, which Mono does not have.
// Registers an assembly's COM-visible classes (ProgId, CLSID, codebase) in a text file that plays the
// registry's part: $REGASM_REGISTRY, else ~/.regasm/registry.txt. "/u" removes them again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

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
                        lines.Add(string.Join("\t", name, progId, ClassId(t).ToString("B").ToUpperInvariant(), codebase ? new Uri(path).AbsoluteUri : ""));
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

        // Name space ID of the CLSIDs made here. .NET does not document its own name space ID nor the exact name it
        // hashes, so these CLSIDs are made the same way but are not the very values .NET computes.
        static readonly Guid ClassIdNameSpace = new Guid("5A4F43FA-BCF9-4023-8494-2E1C6E14C5DD");

        /// <summary>
        /// The class's [Guid], else a name-based GUID as .NET gives a class without one (Mono's Type.GUID is empty
        /// then): an RFC 4122 name-based UUID, version 3 (MD5), of the class's namespace-qualified name and its
        /// assembly's identity (name, version, culture, public key token). Each class so has a CLSID of its own, the
        /// same at each registration, that changes with the assembly's version.
        /// </summary>
        static Guid ClassId(Type t)
        {
            if (t.GetCustomAttribute<GuidAttribute>(false) != null)
                return t.GUID;
            byte[] id;
            using (var md5 = MD5.Create())
                id = md5.ComputeHash(NetworkOrder(ClassIdNameSpace.ToByteArray()).Concat(Encoding.UTF8.GetBytes(t.FullName + ", " + t.Assembly.FullName)).ToArray());
            id[6] = (byte)((id[6] & 0x0F) | 0x30);
            id[8] = (byte)((id[8] & 0x3F) | 0x80);
            return new Guid(NetworkOrder(id));
        }

        // Guid's bytes hold its first three fields least significant byte first; RFC 4122 puts them most significant first.
        static byte[] NetworkOrder(byte[] guid)
        {
            Array.Reverse(guid, 0, 4);
            Array.Reverse(guid, 4, 2);
            Array.Reverse(guid, 6, 2);
            return guid;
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
