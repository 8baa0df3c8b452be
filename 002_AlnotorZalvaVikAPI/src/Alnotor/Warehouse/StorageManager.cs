using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Хранилище базы: папка базы и её файлы. Open загружает базу из папки, остальные классы
    /// сохраняют свои данные в файлы этой папки.
    /// </summary>
    public class StorageManager
    {
        private static readonly object _fileLock = new object();
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        private StorageManager(string folder)
        {
            Folder = folder;
            DocumentStorage = new DocumentStorage();
        }

        public static StorageManager Instance { get; private set; }

        /// <summary>
        /// Папка базы
        /// </summary>
        public string Folder { get; private set; }

        public DocumentStorage DocumentStorage { get; private set; }

        /// <summary>
        /// Открывает базу в папке (создаёт папку, если её нет) и загружает все данные; коннекторы базы
        /// запускаются для instance (без него - для базы с именем папки)
        /// </summary>
        public static StorageManager Open(string folder, Infrastructure.AppInstance instance = null)
        {
            folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(folder);
            Instance = new StorageManager(folder);
            Environment.Load();
            Authorization.Load();
            MessageCenter.Load();
            TableStorage.Clear();
            DocumentStorage.Load();
            ProductsBook.Load();
            BaseRuntimeContext.Current = new BaseRuntimeContext();
            BaseRuntimeContext.Current.AppInstance = instance ?? new Infrastructure.AppInstance { Id = Path.GetFileName(folder), Name = Path.GetFileName(folder), Folder = folder };
            BaseRuntimeContext.Current.PluginManager.Start();
            return Instance;
        }

        internal static string GetPath(string relative)
        {
            if (Instance == null)
                throw new InvalidOperationException("База не открыта");
            return Path.Combine(Instance.Folder, relative);
        }

        internal static T ReadFile<T>(string relative) where T : class
        {
            string path = GetPath(relative);
            lock (_fileLock)
            {
                if (!File.Exists(path))
                    return null;
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(path, Encoding.UTF8), _settings);
            }
        }

        internal static void WriteFile(string relative, object value)
        {
            string path = GetPath(relative);
            lock (_fileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                string temp = path + ".tmp";
                File.WriteAllText(temp, JsonConvert.SerializeObject(value, _settings), Encoding.UTF8);
                if (File.Exists(path))
                    File.Delete(path);
                File.Move(temp, path);
            }
        }

        internal static void DeleteFile(string relative)
        {
            string path = GetPath(relative);
            lock (_fileLock)
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
        }

        /// <summary>
        /// Имя файла из идентификатора объекта
        /// </summary>
        internal static string ToFileName(string id)
        {
            return Uri.EscapeDataString(id ?? "") + ".json";
        }
    }
}
