using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Конфигурация базы для устройств
    /// </summary>
    public class EnvironmentManager
    {
        static readonly string[] Files = { "environment.json", "productschema.json", "users.json" };

        /// <summary>
        /// Файлы конфигурации и пользователей базы одним zip
        /// </summary>
        public byte[] CreateEnvironmentThingsAsZip(string formatVersion, string deviceId)
        {
            using (var result = new MemoryStream())
            {
                using (var zip = new ZipOutputStream(result) { IsStreamOwner = false })
                {
                    foreach (var name in Files)
                    {
                        string path = StorageManager.GetPath(name);
                        if (!File.Exists(path))
                            continue;
                        zip.PutNextEntry(new ZipEntry(name));
                        byte[] data = File.ReadAllBytes(path);
                        zip.Write(data, 0, data.Length);
                    }
                }
                return result.ToArray();
            }
        }
    }
}
