using System.Diagnostics;
using System.Reflection;

namespace Alnotor.Common
{
    public static class AssemblyFileInfo
    {
        /// <summary>
        /// Версия файла сборки; withRevision = false - без номера ревизии.
        /// </summary>
        public static string GetFileVersion(Assembly assembly, bool withRevision)
        {
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(assembly.Location);
            if (withRevision)
                return info.FileVersion;
            return string.Format("{0}.{1}.{2}", info.FileMajorPart, info.FileMinorPart, info.FileBuildPart);
        }
    }
}
