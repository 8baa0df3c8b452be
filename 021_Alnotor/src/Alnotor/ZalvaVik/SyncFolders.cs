/*
 * Resolves, caches and creates the folder tree the synchronizer works in. DataFolder lies under
 * the local application data folder in Alnotor\Synchronizer and is the root of the license,
 * conversion, upload and download folders. The log folder lies under the common application data
 * folder in Alnotor\Logs instead. Each path is built the first time it is read and then kept in a
 * static field, so changes on disk afterwards do not alter it. InitFolders reads the paths in turn
 * and creates any that are missing.
 */
using System;
using System.IO;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Создает папки, если они не созданы, иначе возвращает их
    /// </summary>
    public class SyncFolders
    {
		public const string VENDOR_FOLDER = "Alnotor";
        public const string SYNC_APP_FOLDER = "Synchronizer";
		/// <summary>
		/// Built again on each read; DataFolder joins it to the local application data folder,
		/// giving a path ending in Alnotor\Synchronizer.
		/// </summary>
		private static string SyncAppRelativePath => Path.Combine(VENDOR_FOLDER, SYNC_APP_FOLDER);
        /// <summary>
        /// Инициализация папок синхронизации с сервером
        /// </summary>
        private static void InitFolder(string folder)
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        /// <summary>
        /// Инициализация папок
        /// </summary>
        public static void InitFolders()
        {
            // An exception on any folder skips all folders after it. The exception is only logged,
            // so callers cannot assume every folder exists.
            try
            {
               
                // DataFolder comes first so it exists before its subfolders, although
                // CreateDirectory also builds missing parent folders.
                InitFolder(DataFolder);
                InitFolder(LicenseFolder);
                // Reading these two properties already creates their folders through
                // DirectorySwitcher, so InitFolder finds them present.
                InitFolder(UploadConvertFolder);
                InitFolder(DownloadConvertFolder);
                InitFolder(UploadFolder);
                InitFolder(DownloadFolder);
                // The archive path is built from UploadConvertFolder, so it sits inside whichever
                // conversion folder name was chosen there.
                InitFolder(UploadConvertArchiveFolder);
                InitFolder(UploadArchiveFolder);
                InitFolder(DownloadArchiveFolder);
                InitFolder(MainLogFolder);
            }
            catch (Exception e)
            {
                Log.Write("Создание папок", e);
            }
        }

		private static string _mainLogFolder;

		/// <summary>
		/// Папка журналов приложения
		/// </summary>
		public static string MainLogFolder
		{
			get
			{
				if (_mainLogFolder == null)
				{
                    _mainLogFolder = Path.Combine(
                            Path.Combine(
                                Environment.GetFolderPath(
                                    Environment.SpecialFolder.CommonApplicationData
                                    ), VENDOR_FOLDER), "Logs");
				}
				return _mainLogFolder;
			}
		}

		private static string _dataFolder;

		/// <summary>
		/// Рабочая директория приложения
		/// </summary>
		public static string DataFolder
		{
			get
			{
				if (_dataFolder == null)
				{
					_dataFolder = Path.Combine(
						Environment.GetFolderPath(
							Environment.SpecialFolder.LocalApplicationData
							), SyncAppRelativePath);
				}
				return _dataFolder;
			}
		}

		private static string _licenseAppFolder;
		/// <summary>
		/// Рабочая директория лицензий приложения
		/// </summary>
		public static string LicenseAppFolder
		{
			get
			{
				// Not cached here and not created by InitFolders; the path is fetched again on
				// every read.
				return Alnotor.Infrastructure.FolderInfo.GetPlatformLicenseDir();
			}
		}

		private static string _licenseFolder;

		/// <summary>
		/// Рабочая директория лицензий терминалов
		/// </summary>
		public static string LicenseFolder
		{
			get
			{
				if (_licenseFolder == null)
				{
					// The folder name is passed through LR.Get, unlike the fixed names of the
					// other subfolders.
					_licenseFolder = Path.Combine(DataFolder, LR.Get("Лицензии терминалов"));
				}
				return _licenseFolder;
			}
		}

		private static string _uploadConvertFolder;

		/// <summary>
		/// Рабочая директория преобразования выстановляемых данных
		/// </summary>
		public static string UploadConvertFolder
		{
			get
			{
				if (_uploadConvertFolder == null)
				{
					_uploadConvertFolder = DirectorySwitcher(DataFolder, "ToDevice", "На терминал");
				}
				return _uploadConvertFolder;
			}
		}

		private static string _downloadConvertFolder;

		/// <summary>
		/// Рабочая директория преобразования скачиваемых данных
		/// </summary>
		public static string DownloadConvertFolder
		{
			get
			{
				if (_downloadConvertFolder == null)
				{
					_downloadConvertFolder = DirectorySwitcher(DataFolder, "FromDevice", "С терминала");
				}
				return _downloadConvertFolder;
			}
		}

		private static string _uploadFolder;
		public static string UploadFolder
		{
			get
			{
				if (_uploadFolder == null)
				{
					_uploadFolder = Path.Combine(DataFolder, "UploadDocuments");
				}
				return _uploadFolder;
			}
		}

		private static string _downloadFolder;
		public static string DownloadFolder
		{
			get
			{
				if (_downloadFolder == null)
				{
					_downloadFolder = Path.Combine(DataFolder, "DownloadDocuments");
				}
				return _downloadFolder;
			}
		}

		private static string _uploadConvertArchiveFolder;
		public static string UploadConvertArchiveFolder
		{
			get
			{
				if (_uploadConvertArchiveFolder == null)
				{
					_uploadConvertArchiveFolder = DirectorySwitcher(UploadConvertFolder, "Archive", "Архив");
				}
				return _uploadConvertArchiveFolder;
			}
		}

		private static string _uploadArchiveFolder;
		public static string UploadArchiveFolder
		{
			get
			{
				if (_uploadArchiveFolder == null)
				{
					_uploadArchiveFolder = Path.Combine(UploadFolder, "Archive");
				}
				return _uploadArchiveFolder;
			}
		}

		private static string _downloadArchiveFolder;
		public static string DownloadArchiveFolder
		{
			get
			{
				if (_downloadArchiveFolder == null)
				{
					_downloadArchiveFolder = Path.Combine(DownloadFolder, "Archive");
				}
				return _downloadArchiveFolder;
			}
		}

		/// <summary>
		/// Проверяет какого типа папка кэтаголга (старая, новая или создает новую)
		/// </summary>
		private static string DirectorySwitcher(string basePath, string folderNameA, string folderNameB)
		{
			// Picks folderNameA if it exists, otherwise folderNameB if it exists, otherwise falls
			// back to folderNameA. For example, if DataFolder contains only "На терминал",
			// UploadConvertFolder resolves to that folder. If it contains both, "ToDevice" is
			// used.
			var folder = Directory.Exists(System.IO.Path.Combine(basePath, folderNameA))
				? Path.Combine(basePath, folderNameA)
				: Directory.Exists(Path.Combine(basePath, folderNameB))
					? Path.Combine(basePath, folderNameB)
					: Path.Combine(basePath, folderNameA);
			// The chosen folder is created here when it is missing, so reading a property that
			// uses this method creates a directory even outside InitFolders.
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}

			return folder;
		}
    }
}
