/*
 * Lets the runtime load assemblies it cannot find by itself, looking for them in a "Common" folder
 * under the install directory named by the InstallDir registry value. Register hooks
 * CommonPathLoader onto AppDomain.AssemblyResolve. The handler cuts the requested name down to its
 * simple name and gets a path from FindFileInPlatformDirs, which uses the FileFinder delegate when
 * one is set and CommonPath otherwise. It then loads that file and records the simple name in the
 * shared loaded set. Logging stays off until "Alnotor.Common" has been recorded in that set.
 * ProgramFilesDirectoryScanner is a separate lookup that searches the whole install tree.
 */
using System;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Win32;
using Alnotor.Mivanix.PassthroughDriver;

namespace Alnotor.Common
{public class AssemblyAllPathsResolver//to fix driver function when unmanaged
{
const string COMMON_DIR_NAME = "Common";
const string DEFAULT_PLATFORM_PATH_X86 = @"SOFTWARE\Alnotor Soft\ZalvaVik";
const string DEFAULT_PLATFORM_PATH_X64 = @"SOFTWARE\Wow6432Node\Alnotor Soft\ZalvaVik";
static string _commonPath;
public static string CommonPath
{
    get
    {
        try
        {
            if (_commonPath == null)
            {
                // The Wow6432Node key is tried first and the plain key second, both opened
                // read-only; whichever opens first supplies InstallDir.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(DEFAULT_PLATFORM_PATH_X64, false);//x64?
                if (rk == null)//not x64?
                    rk = Registry.LocalMachine.OpenSubKey(DEFAULT_PLATFORM_PATH_X86, false);//try x32
                // A missing key is cached as "", so the registry is read only once and later
                // callers get an empty path rather than null.
                if (rk == null)
                    _commonPath = "";
                else
                {
                    string iDir;
                    using (rk)
                        iDir = rk.GetValue("InstallDir") as string;
                    if (string.IsNullOrEmpty(iDir))
                        _commonPath = "";
                    else
                    _commonPath= Path.Combine(iDir, COMMON_DIR_NAME);// "c:\\program files(x86)\\Alnotor Soft\\ZalvaVik\\Common" hard fixed to Common subfolder
                }
            }
            return _commonPath;
        }
        catch (Exception e)
        {
            // The fallback path is returned without being stored in _commonPath, so the next read
            // tries the registry again.
            LogWrite(MultiLang.TR.Translate("AWXeOQ-8","Ошибка получения InstallDir"), e);
            return Path.Combine(@"c:\program files (x86)\Alnotor soft\zalvavik", COMMON_DIR_NAME);
        }
    }
}
static string[] validExtensions = new string[] { "dll", "exe" };

public static string ProgramFilesDirectoryScanner(string arg)
{
    // An empty CommonPath (no registry entry) is shorter than "Common", so the scan is skipped and
    // null is returned.
    if (CommonPath.Length < COMMON_DIR_NAME.Length)
        return null;
    // Cuts the trailing "Common" off the path, e.g. "D:\App\Common" becomes "D:\App\", and the
    // scan covers the whole install tree.
    return ScanDirectory(CommonPath.Remove(CommonPath.Length - COMMON_DIR_NAME.Length), arg);
}

/// <summary>
/// Depth-first search: it checks arg.dll and then arg.exe in the current folder, then recurses into
/// each subfolder in enumeration order, and the first match wins.
/// </summary>
static string ScanDirectory(string platformPath,string arg)
{
    foreach (string ext in validExtensions)
        {
            if (File.Exists(Path.Combine(platformPath,arg+"."+ext)))
                return Path.Combine(platformPath, arg + "." + ext);
        }
        foreach (var dir in Directory.EnumerateDirectories(platformPath))
        {
            string ssff = ScanDirectory(dir, arg);
            if (!string.IsNullOrEmpty(ssff))
                return ssff;
        }
        return null;
}

/// <summary>
/// Simple names of assemblies this resolver has loaded. Every read and write locks on the set
/// itself.
/// </summary>
static HashSet<string> loaded = new HashSet<string>();//the only flaw we don't check if our version was correct:(
static bool gotLog = false;

//current searcher
public static Assembly CommonPathLoader(object sender, ResolveEventArgs args)
{
    LogWrite(string.Format(MultiLang.TR.Translate("AWXe9A-22","resolving {0}"), args.Name));
    string ssss = getSimpleName(args.Name);
    LogWrite(string.Format(MultiLang.TR.Translate("AWXfAw-28","short name is {0}"), ssss));
    string sff = FindFileInPlatformDirs(ssss);
    LogWrite(string.Format(MultiLang.TR.Translate("AWXfAQ-27","found {0}"), sff));
    
        // The standard finder builds a path without checking that it exists, so the file is
        // checked here before loading.
        if (!string.IsNullOrEmpty(sff) && File.Exists(sff))
        {
            try
            {
                LogWrite($"going to load  {sff}");
                var asasas = Assembly.LoadFrom(sff);
                lock (loaded)
                    loaded.Add(ssss);
                return asasas;
            }
            catch (Exception e)
            {
                // Returning null lets the runtime try any other resolve handlers or report the
                // load failure.
                LogWrite(string.Format(MultiLang.TR.Translate("AWXe5w-19","Error {0}: {1}"), e.GetType(), e.Message));
                return null;
            }
        }
        else
        {
            LogWrite(string.Format(MultiLang.TR.Translate("AWXe9A-22","resolving {0}"), args.Name));
            return null;
        }
}

static void LogWrite(string v)
{
    CheckLogAssembly();
    if (gotLog)
        LogWrapper.Log(v);
}

static void LogWrite(string v, Exception ex)
{
    CheckLogAssembly();
    if (gotLog)
        LogWrapper.Log(v, ex);
}

/// <summary>
/// One-way latch: once "Alnotor.Common" is in loaded, gotLog becomes true and stays true.
/// </summary>
static void CheckLogAssembly()
{
    lock (loaded)
        if ((!gotLog) && (loaded.Contains("Alnotor.Common")))
            gotLog = true;
}

/// <summary>
/// When set, this replaces the standard lookup and must return a full path, or null when nothing is
/// found.
/// </summary>
public static Func<string, string> FileFinder = null;

public static string FindFileInPlatformDirs(string shortFileName)
{
    try
    {
        if (FileFinder != null)
        {
            LogWrite(MultiLang.TR.Translate("AWXe7g-21","Custom finder"));
            return FileFinder(shortFileName);
        }
        else
        {
            LogWrite(MultiLang.TR.Translate("AWXe7A-20","Standard finder"));
            // For example, CommonPath "D:\App\Common" and "Foo" give "D:\App\Common\Foo.dll". An
            // empty CommonPath gives the relative "Foo.dll".
            return Path.Combine(CommonPath, shortFileName) + ".dll";
        }
    }
    catch (Exception e)
    {
        LogWrite(string.Format(MultiLang.TR.Translate("AWXe5w-19","Error {0}: {1}"), e.GetType(), e.Message));
        return null;
    }
}

static char[] splitter = { ',' };
/// <summary>
/// If the name has only commas, Split yields nothing and the whole name is returned unchanged.
/// </summary>
static string getSimpleName(string name)
{
    string[] names = name.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
    if (names.Length == 0)
        return name;
    return names[0];
}

/// <summary>
/// Event semantics apply: registering twice adds the handler twice, and each Unregister removes one
/// of them.
/// </summary>
public static void Register()
{
    AppDomain.CurrentDomain.AssemblyResolve += CommonPathLoader;
}

public static void Unregister()
{
    AppDomain.CurrentDomain.AssemblyResolve -= CommonPathLoader;
}
}
}
