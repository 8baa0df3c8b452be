using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Ресурсы клиента: встроенные в сборки (RegisterEmbedded) и папки ресурсов (appres) рядом с программой или в папке базы
    /// </summary>
    public class ResourcesManager
    {
        private static readonly Dictionary<string, ResourceManager> embedded = new Dictionary<string, ResourceManager>();
        private readonly string _folder;

        private ResourcesManager(string folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// Регистрирует встроенные ресурсы сборки (имя - базовое имя .resources)
        /// </summary>
        public static void RegisterEmbedded(string baseName, Assembly assembly)
        {
            if (assembly.GetManifestResourceInfo(baseName + ".resources") == null)
                return;
            lock (embedded)
                embedded[baseName] = new ResourceManager(baseName, assembly);
        }

        /// <summary>
        /// Папка ресурсов name рядом с программой; null, если её нет
        /// </summary>
        public static ResourcesManager GetAccessor(string name)
        {
            return GetAccessorByPath(PathConfiguration.MainPath, name);
        }

        /// <summary>
        /// Папка ресурсов name в папке path; null, если её нет
        /// </summary>
        public static ResourcesManager GetAccessorByPath(string path, string name)
        {
            string folder = Path.Combine(path, name);
            return Directory.Exists(folder) ? new ResourcesManager(folder) : null;
        }

        /// <summary>
        /// Картинка name.png (или .jpg, .bmp, .gif) папки, иначе из встроенных ресурсов; mustExist - нет картинки - исключение
        /// </summary>
        public Image GetImage(string name, bool mustExist)
        {
            Image image = Rebranding.TryGetImageFile(name, _folder);
            if (image == null)
            {
                lock (embedded)
                {
                    foreach (ResourceManager rm in embedded.Values)
                    {
                        image = rm.GetObject(name) as Image;
                        if (image != null)
                            break;
                    }
                }
            }
            if (image == null && mustExist)
                throw new FileNotFoundException(name, Path.Combine(_folder, name));
            return image;
        }

        public void ReleaseResources()
        {
        }
    }
}
