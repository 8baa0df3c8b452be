/*
 * Gathers support data: it switches a temporary debug log level on and off, copies or deletes
 * platform log files, and packs platform folders into zip archives. Every Compress method goes
 * through CompressFolder, which writes to a temporary file and moves it to the target only when no
 * break was requested. The static breaked flag is shared by all calls: BreakCompression sets it,
 * and CompressFolder clears it at start and end. BackupLogs stores its folder in
 * SupportData.BackupLogsFolder, which CompressPlatformOldLogs packs later, so those two must run
 * in that order.
 */
using Alnotor.Infrastructure;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using MultiLang;
using Alnotor.ZalvaVik.Desktop.Support;
using static Alnotor.Log;


namespace Alnotor.Warehouse.SupportHelpers
{
	[ComVisible(false)]
	public class MSSupportHelper
	{
		/// <summary>
		/// Происходит перед началом процесса упаковки папки
		/// В качестве параметра sender передается путь к обрабатываемой папке
		/// </summary>
		public static event EventHandler ProcessingBegan;
		/// <summary>
		/// Происходит при успешном завершении процесса упаковки папки
		/// В качестве параметра sender передается путь к обрабатываемой папке
		/// </summary>
		public static event EventHandler ProcessingComplete;
		/// <summary>
		/// Происходит если во время процесса упаковки папки произошла ошибка
		/// В качестве параметра sender передается путь к обрабатываемой папке
		/// </summary>
		public static event EventHandler ProcessingError;
		/// <summary>
		/// Происходит если во время процесса упаковки папки был получен сигнал о необходимости прервать процесс
		/// В качестве параметра sender передается путь к обрабатываемой папке
		/// </summary>
		public static event EventHandler ProcessingBreaked;

		/// <summary>
		/// Records whether this helper raised the data storage to the temporary debug level, so Set
		/// acts only once and Reset undoes only that change.
		/// </summary>
		private static bool tempDebug = false;
		private static bool breaked = false;

		#region LogLevel
		/// <summary>
		/// Returns true when the level was set now or earlier, and false only when opening the
		/// storage or setting the level throws; that failure is logged.
		/// </summary>
		public static bool SetBaseTempDebugLoggingLevel(AppInstance appInstance)
		{
			bool ret = false;
			try {
				if (!tempDebug) {
					using(var dataStorage = appInstance.GetDataStorage())
						dataStorage.SetTemporaryLogLevelDebug();
					tempDebug = true;
				}
				ret = true;
			}
			catch (Exception ex) {
				Log.Write(LR.GetLog(""), ex, LogType.Error);
			}
			return ret;
		}

		public static bool ResetBaseTempDebugLoggingLevel(AppInstance appInstance)
		{
			bool ret = false;

			try {
				// The level stays raised while SupportData.CommonArchiveFileName is non-empty, and
				// the method still returns true in that case. Exceptions are swallowed and give
				// false.
				if (tempDebug && string.IsNullOrEmpty(SupportData.CommonArchiveFileName)) {
					using(var dataStorage = appInstance.GetDataStorage())
						dataStorage.ResetTemporaryLogLevelDebug();
					tempDebug = false;
				}
				ret = true;
			}
			catch (Exception) {
			}

			return ret;
		}
		#endregion

		#region Logs
		/// <summary>
		/// Builds BackupLogs/&lt;timestamp&gt; under the platform support folder, using a 12-hour
		/// hhmm time, and appends _1, _2 and so on until the name is free. For example, if X and
		/// X_1 exist, X_2 is returned. The folder itself is not created, and an empty support path
		/// gives an empty result.
		/// </summary>
		private static string CreateBackupLogsFolderPath()
		{
			string backupPath = string.Empty;
			string folder = FolderInfo.GetPlatformSupportDir();
			if (!string.IsNullOrEmpty(folder))
			{
				string backupFolder = Path.Combine(folder, "BackupLogs");
				backupFolder = Path.Combine(backupFolder, DateTime.Now.ToString("yyyyMMdd-hhmm"));
				int n = 0;
				string baseBackupFolder = backupFolder;
				while (Directory.Exists(backupFolder))
				{
					backupFolder = baseBackupFolder + "_" + (++n);
				}
				backupPath = backupFolder;
			}
			return backupPath;
		}

		public static string CreateTempTicketFolder()
		{
			// Only this random parent folder is created; the TicketsData<timestamp> path returned
			// below it is left for the caller to create.
			string tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(tempFolder);

			string ticketDataDir = Path.Combine(tempFolder, "TicketsData" + DateTime.Now.ToString("yyyyMMdd-hhmm"));
			int n = 0;
			string ticketDataDirBase = ticketDataDir;
			while (Directory.Exists(ticketDataDir)) {
				ticketDataDir = ticketDataDirBase + "_" + (++n);
			}

			return ticketDataDir;
		}

		/// <summary>
		/// Returns an empty string for an empty ticket number, an empty support folder or any
		/// failure. Otherwise it makes sure TicketsData exists and returns
		/// TicketsData/&lt;ticket&gt;_&lt;timestamp&gt; with a 24-hour time, without creating that
		/// last path.
		/// </summary>
		public static string CreateSupportTicketFileName(string ticketNumber)
		{
			string archivePath = string.Empty;
			if (!string.IsNullOrEmpty(ticketNumber)) {
				try {
					string tempFolder = FolderInfo.GetPlatformSupportDir();
					if (!string.IsNullOrEmpty(tempFolder)) {
						string ticketsFolder = Path.Combine(tempFolder, "TicketsData");
						if (!Directory.Exists(ticketsFolder)) {
							Directory.CreateDirectory(ticketsFolder);
						}
						ticketsFolder = Path.Combine(ticketsFolder, ticketNumber + "_" + DateTime.Now.ToString("yyyyMMdd-HHmm"));
						archivePath = ticketsFolder;
					}
				}
				catch (Exception ex) {
					Log.Write(TR.Translate("AV47DA-391", "Failed to create a folder for a copy of the sent archive"), ex, LogType.Error);
				}
			}

			return archivePath;
		}

		/// <summary>
		/// Returns true when at least one log file was copied or when the logs folder does not
		/// exist; an empty logs folder, an empty path or an outer failure give false. A file that
		/// fails to copy is logged and skipped, and existing copies are overwritten.
		/// </summary>
		public static bool BackupLogs(string backupFolder = "")
		{
			bool ret = false;
			try {
				if (string.IsNullOrEmpty(backupFolder)) {
					backupFolder = CreateBackupLogsFolderPath();
				}
				if (!string.IsNullOrEmpty(backupFolder))
				{
					string folder = FolderInfo.GetPlatformLogsDir();
					if (!string.IsNullOrEmpty(folder))
					{
						if (Directory.Exists(folder)) {
							string[] ff = GetFilteredFiles(folder);
							if (ff != null && ff.FirstOrDefault() != null)
							{
								if (!Directory.Exists(backupFolder))
								{
									Directory.CreateDirectory(backupFolder);
								}

								// Set before copying, so CompressPlatformOldLogs packs this folder
								// even if some copies fail.
								SupportData.BackupLogsFolder = backupFolder;

								bool haveSomeData = false;
								foreach (var file in ff)
								{
									FileInfo fi = new FileInfo(file);
									try
									{
										File.Copy(file, Path.Combine(backupFolder, fi.Name), true);
										haveSomeData = true;
									}
									catch (Exception ex)
									{
										Log.Write(ex, LogType.Error);
									}
								}
								ret = haveSomeData;
							}
						}
						else
						{
							ret = true;
						}
					}
				}
			}
			catch (Exception ex) {
				Log.Write(TR.Translate("AV47fg-392", "Error while backing logs up"), ex, LogType.Error);
			}

			return ret;
		}

		/// <summary>
		/// Deletes every filtered log file and logs and skips any that fail. Returns true once
		/// files were found, even if some deletions failed, and also when the logs folder is
		/// missing; an empty folder gives false.
		/// </summary>
		public static bool ClearLogs()
		{
			bool ret = false;
			try {
				string folder = FolderInfo.GetPlatformLogsDir();
				if (!string.IsNullOrEmpty(folder))
				{
					if (Directory.Exists(folder))
					{
						string[] ff = GetFilteredFiles(folder);
						if (ff != null && ff.FirstOrDefault() != null)
						{
							foreach (var file in ff)
							{
								try
								{
									File.Delete(file);
								}
								catch (Exception ex)
								{
									Log.Write(ex, LogType.Error);
								}
							}
							ret = true;
						}
					}
					else
					{
						ret = true;
					}
				}
			}
			catch (Exception ex) {
				Log.Write(TR.Translate("AV47gw-393", "Error while clearing logs"), ex, LogType.Error);
			}

			return ret;
		}
		#endregion

		#region Files util
		/// <summary>
		/// Lists files in all subfolders and drops any path that contains the Logs and V4 folder
		/// pair joined by the platform separator.
		/// </summary>
		private static string[] GetFilteredFiles(string folder)
		{
			return Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories)
				.Where(file => { return !file.Contains(Path.Combine("Logs", "V4"));}).ToArray();
		}
		#endregion

		#region Compression
		/// <summary>
		/// Прерывает процесс упаковки всех обрабатываемых папок.
		/// Сами папки при этом не удаляются
		/// </summary>
		public static void BreakCompression()
		{
			// Only sets the shared flag. CompressFolder checks it before listing, before writing,
			// before each file and before the final move.
			breaked = true;
		}

		/// <summary>
		/// Упаковывает указанную папку и все ее содержимое в zip-архив
		/// </summary>
		/// <param name="folder">Упаковываемая папка</param>
		/// <param name="resultFileName">Полное имя файла архива</param>
		/// <param name="filter">Фильтр для файлов при упаковки</param>
		/// <returns>Возвращает true если упаковка была выполнена успешно</returns>
		public static bool CompressFolder(string folder, string resultFileName, Func<string, bool> filter = null, int compressLevel = 6)
		{
			bool ret = false;

			// Clearing the flag here means a break requested before this call has no effect on it.
			breaked = false;
			if (ProcessingBegan != null) ProcessingBegan(folder, new EventArgs());
			string tempFile = null;

			// For a missing folder the result is false and no completion or error event is raised.
			if (Directory.Exists(folder))
			{
				try
				{
					if (filter == null)
					{
						filter = delegate(string fileName) { return true; };
					}

					if (!breaked)
					{
						string[] files = GetFilteredFiles(folder);
						if (files != null)
						{
							// The archive is built in a temporary file first, so an existing
							// result file is replaced only by a finished archive.
							tempFile = Path.GetTempFileName();
							if (!breaked)
							{
								using (FileStream fs = new FileStream(tempFile, FileMode.Create, FileAccess.Write)) 
								{
									using (ZipOutputStream zipOutput = new ZipOutputStream(fs))
									{
										zipOutput.SetLevel(compressLevel);
										zipOutput.UseZip64 = UseZip64.Off;

										// Disposing the zip stream then finishes the archive
										// without closing fs; the outer using block closes fs.
										zipOutput.IsStreamOwner = false;

										foreach (string fileName in files)
										{
											if (breaked) { break; }
											if (filter(fileName))
											{
												try
												{
													// A file that cannot be packed, for example one held
													// open for writing elsewhere, is logged and left
													// out, and packing continues with the rest.
													AddZipEntryFile(zipOutput, fileName, folder);
												}
												catch (Exception ex)
												{
													Log.Write("Error while compressing file " + fileName, ex, LogType.Error);
												}
											}
										}
									}
								}
                                if (!breaked)
                                {
                                    // File.Move fails when the target exists, so any old archive
                                    // is deleted and the target directory is created first.
                                    if (File.Exists(resultFileName))
                                    {
                                        File.Delete(resultFileName);
                                    }

                                    FileInfo fi = new FileInfo(resultFileName);
                                    if (!fi.Directory.Exists) fi.Directory.Create();

                                    File.Move(tempFile, resultFileName);

                                    ret = true;

                                    if (ProcessingComplete != null) ProcessingComplete(folder, new EventArgs());
                                }
                            }
						}
					}
				}
				catch (Exception ex)
				{
                    Log.Write(string.Format(TR.Translate("AV47hg-394", "Error while compressing folder {0}."), folder), ex, LogType.Error);
					if (ProcessingError != null) ProcessingError(folder, new EventArgs());
				}
				finally
				{
					try
					{
						// Also runs after a successful move, but by then the temporary file no
						// longer exists, so only an unused or abandoned archive is deleted.
						if (tempFile != null && File.Exists(tempFile)) File.Delete(tempFile);
					}
					catch (Exception ex)
					{
						Log.Write(ex, LogType.Error);
					}
				}
			}
			
			// ProcessingBreaked is raised whenever the flag is set at this point, and the flag is
			// then cleared for the next call.
			if (breaked)
			{
				if (ProcessingBreaked != null) ProcessingBreaked(folder, new EventArgs());
			}
			breaked = false;
			return ret;
		}

		public static bool CompressMSAppBaseFiles(AppInstance appInstance, string backupFileName)
		{
			bool ret = false;
			// Returns false without packing for a null instance or one in remote server mode;
			// otherwise files in any directory whose full path contains Backup are left out.
			if (appInstance != null && !appInstance.GetSettings().RemoteServerMode)
			{
				var folder = appInstance.Folder;
				Func<string, bool> filter = fileName =>
					{
						FileInfo info = new FileInfo(fileName);
						return !info.Directory.FullName.Contains("Backup");
					};

				if (CompressFolder(folder, backupFileName, filter))
				{
                    Log.Write(string.Format(TR.Translate("AV47jQ-395", "Folder {0} compressed successful."), folder), LogType.Debug);
					ret = true;
				}
			}
			return ret;
		}

		public static bool CompressPlatformOldLogs(string backupFileName)
		{
			bool ret = false;

			try
			{
				// All the Compress methods below follow this pattern: an empty target name or
				// folder path gives false, a missing folder gives true with nothing packed, and
				// otherwise CompressFolder decides the result.
				if (!string.IsNullOrEmpty(backupFileName))
				{
					// BackupLogs sets this value once it finds log files; while the value is empty
					// this method returns false.
					string folder = SupportData.BackupLogsFolder;
					if (!string.IsNullOrEmpty(folder))
					{
						if (Directory.Exists(folder))
						{
							if (CompressFolder(folder, backupFileName, null))
							{
								Log.Write(string.Format(TR.Translate("AV47jQ-395", "Folder {0} compressed successful."), folder), LogType.Debug);
								ret = true;
							}
						}
						else
						{
							ret = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write(TR.Translate("AV47kA-396", "Error while compressing logs"), ex, LogType.Error);
			}

			return ret;
		}

		public static bool CompressPlatformLogs(string backupFileName)
		{
			bool ret = false;

			try
			{
				if (!string.IsNullOrEmpty(backupFileName))
				{
					string folder = FolderInfo.GetPlatformLogsDir();
					if (!string.IsNullOrEmpty(folder))
					{
						if (Directory.Exists(folder))
						{
							if (CompressFolder(folder, backupFileName, null))
							{
								Log.Write(string.Format(TR.Translate("AV47jQ-395", "Folder {0} compressed successful."), folder), LogType.Debug);
								ret = true;
							}
						}
						else
						{
							ret = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write(TR.Translate("AV47kA-396", "Error while compressing logs"), ex, LogType.Error);
			}

			return ret;
		}

		public static bool CompressPlatformLicenses(string backupFileName)
		{
			bool ret = false;

			try
			{
				if (!string.IsNullOrEmpty(backupFileName))
				{
					string folder = FolderInfo.GetPlatformLicenseDir();
					if (!string.IsNullOrEmpty(folder))
					{
						if (Directory.Exists(folder))
						{
							if (CompressFolder(folder, backupFileName, null))
							{
								Log.Write(string.Format(TR.Translate("AV47jQ-395", "Folder {0} compressed successful."), folder), LogType.Debug);
								ret = true;
							}
						}
						else
						{
							ret = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write(TR.Translate("AV47lg-397", "Error while compressing licenses"), ex, LogType.Error);
			}

			return ret;
		}

		public static bool CompressPlatformCommonFiles(string backupFileName)
		{
			bool ret = false;

			try
			{
				if (!string.IsNullOrEmpty(backupFileName))
				{
					string folder = FolderInfo.GetPlatformInfrastructureDir();
					if (!string.IsNullOrEmpty(folder))
					{
						if (Directory.Exists(folder))
						{
							// Leaves out files in any directory whose full path contains
							// Templates, at any depth.
							Func<string, bool> filter = fileName =>
							{
								FileInfo info = new FileInfo(fileName);
								return !info.Directory.FullName.Contains("Templates");
							};
							if (CompressFolder(folder, backupFileName, filter))
							{
								Log.Write(string.Format(TR.Translate("AV47jQ-395", "Folder {0} compressed successful."), folder), LogType.Debug);
								ret = true;
							}
						}
						else
						{
							ret = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write(TR.Translate("AV47nw-398", "Error while compressing common files"), ex, LogType.Error);
			}

			return ret;
		}
		#endregion

		#region zip
		private static void AddZipEntryStream(ZipOutputStream zipOutput, string zipEntryName, Stream streamData, DateTime zipDate)
		{
			// The entry size comes from the stream length before writing, and IsUnicodeText stores
			// the entry name as UTF-8. The data is copied through a 32 KB buffer.
			byte[] buffer = new byte[32768];
			ZipEntry zipEntry = new ZipEntry(zipEntryName);
			zipEntry.Size = streamData.Length;
			zipEntry.DateTime = zipDate;
			zipEntry.IsUnicodeText = true;
			zipOutput.PutNextEntry(zipEntry);
			ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(streamData, zipOutput, buffer);
			zipOutput.CloseEntry();
		}

		private static void AddZipEntryFileWithEntryName(ZipOutputStream zipOutput, string fileName, string entryName)
		{
			// A file that disappeared after listing is skipped without error, so the rest of the
			// archive is still written.
			if (!File.Exists(fileName)) {
				return;
			}

			// Each entry keeps the file's last write time in UTC.
			var zipDate = File.GetLastWriteTimeUtc(fileName);
			using (FileStream inStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
				AddZipEntryStream(zipOutput, entryName, inStream, zipDate);
			}
		}

		private static void AddZipEntryFile(ZipOutputStream zipOutput, string fileName, string strBasePath)
		{
			// The entry name is the path relative to the base folder: base C:\a and file
			// C:\a\b\c.txt give b\c.txt. The base is expected without a trailing separator, since
			// exactly one character after it is cut.
			string zipEntryName = fileName.Substring(strBasePath.Length + 1);
			AddZipEntryFileWithEntryName(zipOutput, fileName, zipEntryName);
		}
		#endregion
	}
}
