using System;
using System.IO;
using System.Reflection;

namespace Alnotor.Common
{
    /// <summary>
    /// Ищет не найденные сборки в общей папке программы (Common рядом с исполняемым файлом)
    /// </summary>
    public static class AssemblyCommonPathResolver
    {
        private static bool _registered;

        public static void Register()
        {
            if (_registered)
                return;
            _registered = true;
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Common", new AssemblyName(args.Name).Name + ".dll");
            return File.Exists(file) ? Assembly.LoadFrom(file) : null;
        }
    }
}
