using System;
using System.Collections.Generic;
using System.IO;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Список баз платформы.
    /// </summary>
    public class AppInstanceCollection : List<AppInstance>
    {
        public AppInstanceCollection()
        {
        }

        public AppInstanceCollection(IEnumerable<AppInstance> items)
            : base(items)
        {
        }

        public AppInstance FindById(string id)
        {
            return Find(i => string.Equals(i.Id, id, StringComparison.OrdinalIgnoreCase));
        }

        public AppInstanceCollection FindByName(string name)
        {
            return new AppInstanceCollection(FindAll(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// База, лежащая в папке (или, если includeSubFolders, папка которой содержит эту папку).
        /// </summary>
        public AppInstance FindByFolder(string folder, bool includeSubFolders)
        {
            string target = NormalizePath(folder);
            foreach (AppInstance inst in this)
            {
                if (string.IsNullOrEmpty(inst.Folder))
                    continue;
                string instFolder = NormalizePath(inst.Folder);
                if (string.Equals(instFolder, target, StringComparison.OrdinalIgnoreCase))
                    return inst;
                if (includeSubFolders && target.StartsWith(instFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    return inst;
            }
            return null;
        }

        static string NormalizePath(string path)
        {
            return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
