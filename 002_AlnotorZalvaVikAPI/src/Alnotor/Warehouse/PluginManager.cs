using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Alnotor.Warehouse.Plugins;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Модули сервера: классы IPlugin из сборок папки Plugins базы
    /// </summary>
    public class PluginManager
    {
        private List<IPlugin> _plugins;

        public IEnumerable<IPlugin> AllPlugins
        {
            get
            {
                if (_plugins == null)
                    _plugins = Load();
                return _plugins;
            }
        }

        private static List<IPlugin> Load()
        {
            var result = new List<IPlugin>();
            string folder = StorageManager.GetPath("Plugins");
            if (!Directory.Exists(folder))
                return result;
            foreach (var file in Directory.GetFiles(folder, "*.dll"))
            {
                try
                {
                    var assembly = Assembly.LoadFrom(file);
                    foreach (var type in assembly.GetTypes().Where(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
                        result.Add((IPlugin)Activator.CreateInstance(type));
                }
                catch (Exception ex)
                {
                    Log.Write("Ошибка загрузки модуля " + file, ex);
                }
            }
            return result;
        }
    }
}
