using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Собирает файл конфигурации веб-приложения в каталоге базы из частей: серверной (каталог сервера) и общей (каталог платформы).
    /// </summary>
    public static class WebConfigInitializer
    {
        /// <summary>
        /// Дополняет файл fileName каталога target элементами одноимённых файлов каталогов sources, которых в нём ещё нет.
        /// Уже заданные в target значения сохраняются.
        /// </summary>
        public static void Initialize(string target, string[] sources, string fileName)
        {
            string targetFile = Path.Combine(target, fileName);
            XDocument result = File.Exists(targetFile) ? XDocument.Load(targetFile) : null;
            bool changed = false;

            foreach (string source in sources)
            {
                if (string.IsNullOrEmpty(source))
                    continue;
                string sourceFile = Path.Combine(source, fileName);
                if (!File.Exists(sourceFile) || Path.GetFullPath(sourceFile) == Path.GetFullPath(targetFile))
                    continue;

                XDocument part = XDocument.Load(sourceFile);
                if (result == null)
                {
                    result = part;
                    changed = true;
                    continue;
                }
                changed |= Merge(result.Root, part.Root);
            }

            if (changed)
            {
                Directory.CreateDirectory(target);
                result.Save(targetFile);
            }
        }

        static bool Merge(XElement target, XElement source)
        {
            bool changed = false;
            foreach (XElement item in source.Elements())
            {
                XElement same = target.Elements(item.Name).FirstOrDefault(e => Key(e) == Key(item));
                if (same == null)
                {
                    target.Add(new XElement(item));
                    changed = true;
                }
                else
                {
                    changed |= Merge(same, item);
                }
            }
            return changed;
        }

        static string Key(XElement e)
        {
            XAttribute a = e.Attribute("key") ?? e.Attribute("name") ?? e.Attribute("path") ?? e.Attribute("verb");
            return a == null ? null : a.Value;
        }
    }
}
