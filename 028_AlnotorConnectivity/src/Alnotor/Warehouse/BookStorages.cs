using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Шаблоны этикеток: файлы папки Labels базы
    /// </summary>
    public class LabelsStorage : ILabelsStorage
    {
        public event EventHandler LabelFilesChanged;

        static string Folder
        {
            get { return StorageManager.GetPath("Labels"); }
        }

        /// <summary>
        /// Версия: число файлов и время последней записи
        /// </summary>
        public string GetVersion()
        {
            if (!Directory.Exists(Folder))
                return string.Empty;
            var files = new DirectoryInfo(Folder).GetFiles();
            return files.Length == 0 ? string.Empty : files.Length + "." + files.Max(f => f.LastWriteTimeUtc.Ticks);
        }

        public void WriteAllLabelsZip(Stream stream, bool withPreview)
        {
            using (var zip = new ZipOutputStream(stream) { IsStreamOwner = false })
            {
                if (!Directory.Exists(Folder))
                    return;
                foreach (var file in Directory.GetFiles(Folder))
                {
                    if (!withPreview && file.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                        continue;
                    zip.PutNextEntry(new ZipEntry(Path.GetFileName(file)));
                    byte[] data = File.ReadAllBytes(file);
                    zip.Write(data, 0, data.Length);
                }
            }
        }
    }

    /// <summary>
    /// Справочник касс (файл PathConfiguration.CashRegistersBookPath)
    /// </summary>
    public class CashRegistersStorage : ICashRegistersStorage
    {
        public event EventHandler CashRegisterBookChanged;

        public string GetVersion()
        {
            return PathConfiguration.GetBookVersion(PathConfiguration.CashRegistersBookPath);
        }

        public bool WriteBookZip(Stream stream)
        {
            return PathConfiguration.WriteBookZip(PathConfiguration.CashRegistersBookPath, stream);
        }
    }

    /// <summary>
    /// Справочник палет (файл PathConfiguration.PalletsBookPath)
    /// </summary>
    public class PalletsStorage : IPalletsStorage
    {
        public event EventHandler PalletsChanged;

        public string GetVersion()
        {
            return PathConfiguration.GetBookVersion(PathConfiguration.PalletsBookPath);
        }

        public bool WriteBookZip(Stream stream)
        {
            return PathConfiguration.WriteBookZip(PathConfiguration.PalletsBookPath, stream);
        }
    }
}
