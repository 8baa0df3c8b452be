/*
 * Pulls the terminal's data set from the server into a local folder and builds uploader objects
 * for sending documents back. Download clears the folder and reads the last exchange package the
 * terminal left on the server, so it can reuse the device identity and the book and table
 * versions. It then fetches configuration, licenses, books, tables and pending documents, as
 * base64 strings or as zip archives unpacked by DownloadAndUnzip. The static synchronizer, extract
 * folder and lock are shared by every call. The per-thread failure flag is written by
 * DownloadAndUnzip and read right after each call by the document loop. GetUploaderDoc rebuilds
 * the same identity and returns an instance whose two properties SendDocument and AddLicense use.
 */
using Alnotor.DataCollection;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;
using Alnotor.ZalvaVik.Synchronizers;
using Alnotor.Security;
using Alnotor.Warehouse;
using Alnotor.Warehouse.Compact;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Alnotor.ZalvaVik.Synchronizers
{
    internal class ServerSynchronizer : IServerUploader
    {
        /// <summary>
        /// Set at the start of Download and of GetUploaderDoc. DownloadAndUnzip reads it for
        /// progress callbacks and for the connector's client authentication, so it must be set
        /// before any download.
        /// </summary>
        static Synchronizer synchr;
        static string extractFolder;
        /// <summary>
        /// Kept per thread so that each thread sees the outcome of its own last DownloadAndUnzip
        /// call. It is reset at the start of that method and set to true only in its catch.
        /// </summary>
        [ThreadStatic]
        static bool lastDownloadFailed;

        #region Download  ----------------------------------------------------



        /// <summary>
        /// Returns the app instance info, whose server address and Id may have been rewritten.
        /// userId is taken from a reused exchange package and stays null when a fresh DeviceInfo is
        /// built. Errors in the service calls before the document stage propagate to the caller.
        /// DownloadAndUnzip catches and reports its own errors, and the document stage logs and
        /// swallows the rest.
        /// </summary>
        internal static AppInstanceInfo Download(StorageConnector storageConnector, AppInstance appInstance, string defaultFolder, Synchronizer synchronizer, out string userId)
        {
            //remember synchronizer
            synchr = synchronizer;

            //1. Preparing
            if (Directory.Exists(defaultFolder)) EraseDir(defaultFolder, new string[] { "Archive" });

            //Identification
            userId = null;
            DeviceInfo deviceInfo = null;
            StorageConnector sc = storageConnector;
            AppInstance ai = appInstance;


            //2. Получаем настройки программы для обмена
            AppInstanceInfo appinfo = appInstance.CreateAppInstanceInfo(true, false);

            //2.1. грязные хаки чтобы использовать грязный хак с остальной частью хаков
            if (appinfo.MSServerAddress.StartsWith("http:", StringComparison.InvariantCultureIgnoreCase)
                || appinfo.MSServerAddress.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase))
                try
                {
                    Uri uri = new Uri(appinfo.MSServerAddress);
                    appinfo.MSServerAddress = uri.Host + ":" + uri.Port;
                }
                catch { }


            // When server-side settings are present, the local Id is replaced by the server's
            // instance id. The non-remote profile check below then compares against that replaced
            // value.
            if (appinfo.AppSettings != null)//Хаки на хаках, но что поделать, если архитектура такая
            {
                appinfo.Id = appinfo.AppSettings.ServerAppInstanceId;
            }
            //3. Пытаемся получить последний пакет обмена с сервера (/Documents/{id}/Last.zip
            string lastExchangeInfo = synchronizer.GetLastExchangeInfo("Documents/" + Synchronizer.GetTerminalDatabaseFolder(appinfo));
            Alnotor.Warehouse.Compact.ExchangeInfo exInfo = null;
            // A missing or empty package leaves exInfo null. Later this means a fresh DeviceInfo,
            // full book and table requests, and every book downloaded.
            if (!string.IsNullOrEmpty(lastExchangeInfo))
            {
                //Получили с сервера пакет обмена, сформированный нами при последней выгрузке
                //Присвоим параметры профиля из него, если в них нет проблем
                //Лучше всегда скачивать полные справочники, но иногда это может быть опасным, так что попробуем их откатить (т.е. если они совпадают с тем, что уже есть, то грузим полные версии)
                exInfo = (Alnotor.Warehouse.Compact.ExchangeInfo)sc.FromXml(lastExchangeInfo);

                //3.1. Проверка на совпадение профиля в пакете обмена с текущим профилем
                if (appinfo.AppSettings != null && appinfo.AppSettings.RemoteServerMode)
                {
                    // In remote server mode the package must match the server's instance id;
                    // otherwise it is compared with appinfo.Id.
                    if (exInfo.AppId != appinfo.AppSettings.ServerAppInstanceId)
                    {
                        exInfo = null;
                    }
                }
                else if (exInfo.AppId != appinfo.Id)
                {
                    exInfo = null; //Поменялся профиль, так что сбрасываем все накопившиеся версии
                }

            }


            //3.2 Проверяем, можно ли продолжать работу.

            if (!synchronizer.IsDeviceConnected)
                throw new Exception("ТСД не подключен. Загрузка данных с сервера прервана." + System.Environment.NewLine + Messages.Reconnect);


            // Получаем идентификатор пользователя с сервера (запросом настроек или из пакета обмена)
            if (exInfo != null && exInfo.Device != null)
            {
                // Device info, including the user id, is reused from the last package. Without a
                // package or its device, a fresh DeviceInfo is built and userId stays null.
                deviceInfo = exInfo.Device;
                userId = (exInfo.Device != null) ? exInfo.Device.UserId : null;
            }
            else
            {

                // Так как для терминала и профиля мы уже не используем идентификаторы андроида (чтобы отличить настройки для телефома, планшета и тд),
                // придется запрашивать MAC-адрес, чтобы не плодить профилей (в лицензии используется он же, так что в этом плане работать будет корректно)
                string macAddress = "";
				// A failure to read the terminal id is swallowed and treated like an empty id, so
				// the fixed fallback profile key below is used.
				try
				{
                    macAddress = synchronizer.GetTerminalId();
				}
				catch
				{					
				}
                if (string.IsNullOrEmpty(macAddress))
                {
                    macAddress = "@WIN-RDP"; //Конечно можно разрешить создавать профили для Win-терминалов, но это скорее исключения, так пусть у нес будет принудительный профиль на сервере
                }

                deviceInfo = new DeviceInfo();
                deviceInfo.DeviceId = macAddress;
                deviceInfo.WarehouseId = "1";
                deviceInfo.Fields["ClientVersion"] = "3.1.0.17904";

            }
            // Set on both paths. The device record is then serialized once, and that XML string is
            // the identity passed to every DataStorage call below.
            deviceInfo.Fields["UserAgent"] = "synchutil";
            string appInstanceInfo = sc.ToXml(deviceInfo);



            //Создание папки выгрузки
            if (!Directory.Exists(defaultFolder)) Directory.CreateDirectory(defaultFolder);

            //Сохранение текущего appInfo
            SaveXmlToFile(sc.ToXml(appinfo), defaultFolder, "appInfo.xml");

            DataStorage dataStorage = ai.GetDataStorage();
            InvokeResult exportSettings = null;
            // Update status is requested only when the package holds book versions. A null status
            // means every book is downloaded; an as-cast to InvokeResult that fails gives null
            // too. Because && binds tighter than ||, configuration is loaded when there is no
            // status, or when Environment or EnvironmentCells is present and true.
            if (exInfo != null && exInfo.BooksVersion != null)
                exportSettings = sc.FromXml(dataStorage.CheckUpdateStatus(sc.ToXml(exInfo.BooksVersion), appInstanceInfo)) as InvokeResult;
            //3.3. Выгрузка конфигурации
            if (exportSettings == null || exportSettings.Contains("Environment") && exportSettings.GetBoolean("Environment") || exportSettings.Contains("EnvironmentCells") && exportSettings.GetBoolean("EnvironmentCells"))
            {
                synchronizer.OnProgress(5, "Загрузка конфигурации с сервера", false);
                ExtractFromStringResponse(dataStorage.GetEnvironmentThingsAsZip(appInstanceInfo), defaultFolder);
            }

            // 3.4. Выгрузка файлов лицензий
            synchronizer.OnProgress(5, "Загрузка файлов лицензий с сервера", false);
            // Licenses are fetched on every run, whatever the update status says. An empty
            // response extracts nothing.
            ExtractFromStringResponse(dataStorage.GetLicenseFilesForDevice(appInstanceInfo, new string[0]), defaultFolder);

            // Each book below follows the same rule. It is loaded when there is no status, or when
            // its key is present and true; a missing key skips it.
            if (exportSettings == null || exportSettings.Contains("Pallets") && exportSettings.GetBoolean("Pallets"))
            {
                synchronizer.OnProgress(5, "Загрузка справочника паллет с сервера", false);
                SaveXmlToFile(dataStorage.GetPalletsBook(appInstanceInfo), defaultFolder, "Alnotor.Warehouse.PalletsBook.xml");
            }

            if (exportSettings == null || exportSettings.Contains("CashRegisters") && exportSettings.GetBoolean("CashRegisters"))
            {
                synchronizer.OnProgress(5, "Загрузка справочника касс с сервера", false);
                SaveXmlToFile(dataStorage.GetCashRegistersBook(), defaultFolder, "Alnotor.Warehouse.CashRegistersBook.xml");
            }

            if (exportSettings == null || exportSettings.Contains("LabelTemplates") && exportSettings.GetBoolean("LabelTemplates"))
            {
                string folder = Path.Combine(defaultFolder, "LabelTemplates");
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);

                synchronizer.OnProgress(5, "Загрузка этикеток с сервера", false);
                ExtractFromStringResponse(dataStorage.GetLabelTemplatesAsZip(appInstanceInfo), folder);
            }

            if (exportSettings == null || exportSettings.Contains("Products") && exportSettings.GetBoolean("Products"))
            {
                // NeedToLoadFullBook compares the server version with the one stored in the
                // package to choose between full and incremental. With no package, or no stored
                // version, the full book is requested.
                string serverVersion = dataStorage.GetProductsVersion();
                bool needFullBook = (exInfo == null || string.IsNullOrEmpty(exInfo.ProductsVersion) ||
                                                   NeedToLoadFullBook(serverVersion, exInfo.ProductsVersion));

                if (needFullBook)
                {
                    synchronizer.OnProgress(15, "Загрузка полного справочника номенклатуры с сервера", false);
                }
                else
                {
                    synchronizer.OnProgress(5, "Загрузка обновления справочника номенклатуры с сервера", false);
                }
                // The Begin call's string is used as the relative download address. End is called
                // after unpacking whatever the outcome, because DownloadAndUnzip does not throw.
                DownloadAndUnzip(dataStorage, dataStorage.BeginGetProductsBookZip(appInstanceInfo, needFullBook), defaultFolder);
                dataStorage.EndGetProductsBookZip(appInstanceInfo);
            }

            //4.7. Выгрузка таблиц (/Exchange/{id}/Tables_To_Device() - может быть несколько пакетов)
            {
                InvokeArgs verInfo = new InvokeArgs();
                Alnotor.Warehouse.Environment env = sc.GetEnvironment();

                // Stored table versions are reused from the package. Otherwise every device-side,
                // non-local table is listed with an empty version.
                if (exInfo != null && exInfo.TablesVersion != null)
                {
                    verInfo = exInfo.TablesVersion;
                }
                else
                {
                    FillVersionsForCheckNeedTables(verInfo, env);
                }
                // The full-tables flag is written on both paths and overwrites any value carried
                // in the stored versions.
                verInfo["#NeedFullTables:"] = "true";

                string directory = Path.Combine(defaultFolder, "Tables");
                if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);

                synchronizer.OnProgress(10, "Загрузка таблиц с сервера", false);

                // The server answers with newline-separated addresses, one archive each. An empty
                // entry, such as one left by a trailing newline, is skipped because
                // DownloadAndUnzip returns at once on empty input.
                foreach (string uri in GetWebFilesFromResponce(dataStorage.BeginGetTablesZip(sc.ToXml(verInfo), appInstanceInfo)))
                {
                    DownloadAndUnzip(dataStorage, uri, directory);
                }
                dataStorage.EndGetTablesZip(appInstanceInfo);
            }

            // Documents are fetched only when the device record has a user id.
            if (!string.IsNullOrEmpty(deviceInfo.UserId))
            {

                synchronizer.OnProgress(30, "Загрузка списка документов с сервера", false);
                // At most 500 rounds. Each round asks the server again for the ids that are still
                // pending.
                int docs_need_down_cn_limit = 500;
                int progressBarMaxValue = 35; //Чтобы не затирать уже указанный прогресс. Сначала грузим 30%, затем все остальное. Если остальные заливки способны заполнить полосу полностью - заблокируем это здесь
                // Progress example: with a step of 5 and a cap of 35, documents 1 to 7 report 5
                // each and documents from the 8th on report 0. After 2 documents, the closing call
                // adds the remaining 35 − 10 = 25.
                int progressFiled = 0;
                int progressStep = 5;
                try
                {
                    // Documents that failed in this run stay pending on the server and are not fetched again each round.
                    HashSet<string> failedDownload = new HashSet<string>();
                    while (docs_need_down_cn_limit > 0)
                    {
                        docs_need_down_cn_limit--;
                        StringCollection docIds = (StringCollection)sc.FromXml(dataStorage.GetDocumentIdsForProcessing(appInstanceInfo, false));
                        // The loop stops when the list is empty or holds only ids that already
                        // failed, so a set of persistently failing documents ends the loop early.
                        if ((docIds == null) || (docIds.Count == 0) || docIds.All(failedDownload.Contains)) break;

                        List<string> successDownload = new List<string>();
                        foreach (string id in docIds)
                        {
                            if (failedDownload.Contains(id)) continue;
                            try
                            {
                                int progress = progressFiled + progressStep > progressBarMaxValue ? progressBarMaxValue - progressFiled : progressStep;
                                synchronizer.OnProgress(progress, string.Format("Загрузка документа {0} с сервера", id), false);
                                progressFiled += progress;

                                string uri = dataStorage.BeginGetDocumentInZip(appInstanceInfo, id);
                                DownloadAndUnzip(dataStorage, uri, defaultFolder);
                                // The per-thread flag, reset by DownloadAndUnzip, tells whether
                                // this document's archive arrived. Errors inside DownloadAndUnzip
                                // never reach the catch below.
                                if (!lastDownloadFailed) successDownload.Add(id);
                                else failedDownload.Add(id);
                                // The End call runs even for a failed archive. SubmitDocuments
                                // receives the whole success list of this round, so earlier ids in
                                // the round are included again on each call.
                                dataStorage.EndGetDocumentInZip(appInstanceInfo, id);
                                dataStorage.SubmitDocuments(successDownload.ToArray(), appInstanceInfo);
                            }
                            catch (Exception e)
                            {
                                // A failing service call marks the id so that later rounds skip
                                // it.
                                failedDownload.Add(id);
                                Log.Write("Download Docs", e);
                                continue;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Fetching or deserializing the id list can throw here. The error is logged,
                    // and the method still reports progress and returns appinfo.
                    Log.Write(e);
                }
                // Fills the rest of the budget, so the document stage's progress always adds up to
                // 35.
                synchronizer.OnProgress(progressBarMaxValue - progressFiled, string.Format("Загрузка документов закончена"), false);
            }

            return appinfo;
        }

        /// <summary>
        /// Deletes every top-level file and every subdirectory whose name is not in excpt. Names
        /// are compared exactly and case-sensitively. A null list deletes all subdirectories, and
        /// the folder itself is kept.
        /// </summary>
        private static void EraseDir(string path, string[] excpt)
        {
            DirectoryInfo di = new DirectoryInfo(path);
            foreach (FileInfo fi in di.GetFiles()) fi.Delete();
            foreach (DirectoryInfo fi in di.GetDirectories())
                if (excpt == null || !excpt.Contains(fi.Name)) fi.Delete(true);
        }

        /// <summary>
        /// Examples: server "v7_upd_3" and local "v7" are both cut to "v7", so only the update is
        /// needed (false). Server "v8" against local "v7" needs the full book (true). An empty
        /// server version always returns true.
        /// </summary>
        private static bool NeedToLoadFullBook(string serverVersion, string local)
        {
            if (String.IsNullOrEmpty(serverVersion)) return true;
            if (serverVersion == local) return false;

            int serverIdx = serverVersion.IndexOf("_upd_");
            if (serverIdx > -1) serverVersion = serverVersion.Substring(0, serverIdx); //Добавление номенклатуры - удалим, это не полная заливка

            int localIdx = local.IndexOf("_upd_");
            if (localIdx > -1) local = local.Substring(0, localIdx); //Добавление номенклатуры - удалим, это не полная заливка

            if (serverVersion != local) return true;

            return false;
        }

        /// <summary>
        /// Lists only tables with DeviceSide set and OnlyLocal clear. Each is keyed "#Table:" plus
        /// the table name, with an empty version.
        /// </summary>
        private static void FillVersionsForCheckNeedTables(InvokeArgs verInfo, Alnotor.Warehouse.Environment env)
        {
            foreach (DocumentTableInfo table in env.Tables)
            {
                if (table.DeviceSide && !table.OnlyLocal)
                {
                    string verInf = "#Table:" + table.Name;
                    verInfo[verInf] = string.Empty;
                }
            }

        }

        /// <summary>
        /// Загружает zip-архив по URL и распаковывает его в папку defaultFolder
        /// </summary>
        /// <param name="DataStorage"></param>
        /// <param name="uril"></param>
        /// <param name="defaultFolder"></param>
        private static void DownloadAndUnzip(DataStorage DataStorage, string uril, string defaultFolder)
        {
            // Reset first, so an empty address, which returns at once, counts as a success in the
            // caller's check.
            lastDownloadFailed = false;
            if (string.IsNullOrEmpty(uril)) return;

            // Calls are serialized because extractFolder and synchr are static and shared.
            lock (objLock)
            {
                try
                {
                    extractFolder = defaultFolder;

                    string uri = Combine(GetBaseDownloadPath(DataStorage.Url), uril);
                    // The client authentication object from the remembered synchronizer's
                    // connector prepares the request and is then handed the response.
                    IClientAuthenticate clientAuthenticate = ((StorageConnector)(synchr.StorageConnector)).AuthenticateClient.ClientAuth;
                    HttpWebRequest request = GetWebRequest(clientAuthenticate, uri);
                    HttpWebResponse response = GetWebResponse(clientAuthenticate, request);

                    // HttpWebRequest.GetResponse throws WebException for error statuses, and that
                    // lands in the catch, so this branch sees only other non-200 codes. It reports
                    // the code and still goes on to unpack the body.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        Log.Write(MultiLang.TR.Translate("BDHMAg-285", "Error loading data from URL: ") + uri);
                        synchr?.OnProgress(0, response.StatusCode.ToString(), true);
                    }

                    using (Stream s = response.GetResponseStream())
                    {
                        extractZipData(s, extractFolder);
                    }
                    // Reported only after the archive has been unpacked.
                    synchr.OnDownloadStarted(MultiLang.TR.Translate("BDHMAg-286", "Loading: ") + uri);
                }
                catch (Exception e)
                {
                    // Every failure is caught here, so callers never see an exception and must
                    // check lastDownloadFailed instead.
                    lastDownloadFailed = true;
                    Log.Write(e.Message);
                    synchr?.OnProgress(0, e.Message, true);
                }
            }
        }

        /// <summary>
        /// Passes the response to the authentication object before returning it. On error statuses
        /// GetResponse throws before that step is reached.
        /// </summary>
        private static HttpWebResponse GetWebResponse(IClientAuthenticate clientAuthenticate, HttpWebRequest request)
        {
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            clientAuthenticate.Response(response);
            return response;
        }

        private static HttpWebRequest GetWebRequest(IClientAuthenticate clientAuth, string uri)
        {
            HttpWebRequest result = (HttpWebRequest)WebRequest.Create(uri);
            clientAuth.Request(result);
            return result;
        }

        private static object objLock = new object();

        private static string Combine(string uri1, string uri2)
        {
            uri1 = uri1.TrimEnd('/');
            uri2 = uri2.TrimStart('/');
            return String.Format("{0}/{1}", uri1, uri2);
        }

        /// <summary>
        /// Splits on '\n' only. Empty entries are kept and left for DownloadAndUnzip to skip.
        /// </summary>
        private static string[] GetWebFilesFromResponce(string response)
        {
            if (string.IsNullOrEmpty(response))
                return new string[0];
            string[] names = response.Split('\n');
            return names;
        }

        /// <summary>
        /// Lowercases the whole URL, path included. It then drops the leading 'z' of a zhttp or
        /// zhttps scheme and cuts off everything from datastorage.asmx onward. A URL without that
        /// name comes back lowercased and otherwise unchanged.
        /// </summary>
        private static string GetBaseDownloadPath(string uri)
        {
            uri = uri.ToLower();
            if (uri.StartsWith("zhttp") || uri.StartsWith("zhttps"))
                uri = uri.Substring(1);
            int pos = uri.IndexOf("datastorage.asmx");
            if (pos > 0) uri = uri.Substring(0, pos);
            return uri;
        }

        /// <summary>
        /// Overwrites any existing file, writing the text as UTF-8.
        /// </summary>
        private static void SaveXmlToFile(string xml, string defaultFolder, string filename)
        {
            File.WriteAllText(Path.Combine(defaultFolder, filename), xml);
        }

        /// <summary>
        /// Expects the base64 text of a zip archive. Null or empty responses are ignored, while
        /// invalid base64 throws FormatException to the caller.
        /// </summary>
        private static void ExtractFromStringResponse(string resp, string defaultFolder)
        {
            if (!string.IsNullOrEmpty(resp))
            {
                using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(resp)))
                {
                    extractZipData(ms, defaultFolder);
                }
            }
        }

        /// <summary>
        /// Извлекает файлы из потока zip-архива
        /// </summary>
        /// <param name="st"></param>
        /// <param name="defaultFolder"></param>
        /// <returns>Files listing</returns>		
        private static List<string> extractZipData(Stream st, string defaultFolder)
        {
            // Returns the full paths of the written files; the callers shown here ignore the list.
            // Entry names come from the Unicode name field when present, otherwise from the stored
            // name. Forward slashes become backslashes before the paths are joined.
            List<string> files = new List<string>();
            ZipInputStream zipinputstream = new ZipInputStream(st);
            ZipEntry zipentry;

            while ((zipentry = zipinputstream.GetNextEntry()) != null)
            {
                string name = GetNameFromExtraData(zipentry.ExtraData);
                if (string.IsNullOrEmpty(name)) name = zipentry.Name;
                name = name.Replace('/', '\\');
                string dirName = Path.GetDirectoryName(name);
                string fileName = Path.Combine(defaultFolder, name);

                // Entries that resolve outside the target, for example through .. segments or a
                // rooted name that Path.Combine keeps as is, are logged and skipped.
                if (!IsInsideFolder(defaultFolder, fileName))
                {
                    Log.Write("Zip entry is outside of the extraction folder and was skipped: " + name);
                    continue;
                }

                // Parent folders are created first, because an archive may list files without
                // separate directory entries.
                if (dirName.Length > 0)
                {
                    string dirPath = Path.Combine(defaultFolder, dirName);
                    if (!Directory.Exists(dirPath)) Directory.CreateDirectory(dirPath);
                }
                if (zipentry.IsDirectory)
                {
                    Directory.CreateDirectory(fileName);
                    continue;
                }

                // Copies the entry in 48 KiB chunks until Read returns 0. The running total is
                // used only for the debug log line.
                int size = 49152;
                byte[] data = new byte[size];
                int total = 0;
                // FileMode.Create replaces any existing file with the same name.
                using (FileStream fs = File.Open(fileName, FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
                {
                    while (true)
                    {
                        int read = zipinputstream.Read(data, 0, data.Length);
                        total += read;
                        if (read == 0)
                            break;
                        fs.Write(data, 0, read);
                    }
                }
                Log.Write("#Debug from zip to file " + fileName + " Length:" + total, Log.LogType.Debug);
                files.Add(fileName);
            }
            return files;
        }

        /// <summary>
        /// Resolves both paths to absolute form and adds a trailing separator to the root. So with
        /// folder C:\out, C:\out\a.txt passes but C:\outside\a.txt does not. An empty folder means
        /// the current directory, and the comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Looks up the extra field with the tag below. If it is found, its first five bytes are
        /// skipped and the rest is decoded as UTF-8 to give the entry's name.
        /// </summary>
        private static string GetNameFromExtraData(byte[] bEntryExtraData)
        {
            ZipExtraData entryExtraData = new ZipExtraData(bEntryExtraData);
            Stream infoZip = entryExtraData.GetStreamForTag(0x7075);
            //поля с Unicode-именем нет - используется обычное имя записи
            if (infoZip == null)
                return string.Empty;
            byte[] bUtf8Info = new byte[infoZip.Length];
            infoZip.Read(bUtf8Info, 0, (int)infoZip.Length);
            string s = Encoding.UTF8.GetString(bUtf8Info, 5, bUtf8Info.Length - 5);
            return s;
        }

        #endregion

        #region UPLOAD -------------------------------------------------

        /// <summary>
        /// Repeats Download's package lookup, but without the address rewrite or the Id
        /// replacement. Returns null when there is no package or the package belongs to another
        /// profile. Otherwise the returned instance carries the data storage and the package's
        /// device record as XML for later uploads.
        /// </summary>
        internal static IServerUploader GetUploaderDoc(StorageConnector storageConnector, AppInstance appInstance, string defaultFolder, Synchronizer synchronizer)
        {
            //remember synchronizer
            synchr = synchronizer;

            //Identification
            string userId;
            DeviceInfo deviceInfo = null;
            StorageConnector sc = storageConnector;
            AppInstance ai = appInstance;


            //2. Получаем настройки программы для обмена
            AppInstanceInfo appinfo = appInstance.CreateAppInstanceInfo(true, false);

            //3. Пытаемся получить последний пакет обмена с сервера (/Documents/{id}/Last.zip
            string lastExchangeInfo = synchronizer.GetLastExchangeInfo("Documents/" + Synchronizer.GetTerminalDatabaseFolder(appinfo));
            Alnotor.Warehouse.Compact.ExchangeInfo exInfo = null;
            if (!string.IsNullOrEmpty(lastExchangeInfo))
            {
                //Получили с сервера пакет обмена, сформированный нами при последней выгрузке
                //Присвоим параметры профиля из него, если в них нет проблем
                //Лучше всегда скачивать полные справочники, но иногда это может быть опасным, так что попробуем их откатить (т.е. если они совпадают с тем, что уже есть, то грузим полные версии)
                exInfo = (Alnotor.Warehouse.Compact.ExchangeInfo)sc.FromXml(lastExchangeInfo);

                //3.1. Проверка на совпадение профиля в пакете обмена с текущим профилем
                if (appinfo.AppSettings != null && appinfo.AppSettings.RemoteServerMode)
                {
                    if (exInfo.AppId != appinfo.AppSettings.ServerAppInstanceId)
                    {
                        exInfo = null;
                    }
                }
                else if (exInfo.AppId != appinfo.Id)
                {
                    exInfo = null; //Поменялся профиль, так что сбрасываем все накопившиеся версии
                }
            }
            if (exInfo == null) return null;
            {
                // Получаем идентификатор пользователя с сервера (запросом настроек или из пакета обмена)
                deviceInfo = exInfo.Device;
                userId = (exInfo.Device != null) ? exInfo.Device.UserId : null;

                string appInstanceInfo = sc.ToXml(deviceInfo);
                DataStorage dataStorage = ai.GetDataStorage();
                ServerSynchronizer ss = new ServerSynchronizer();
                ss.DataStorage = dataStorage;
                ss.DeviceInfo = appInstanceInfo;
                return ss;
            }
        }
        /// <summary>
        /// Takes a file path, reads the whole file as text and sends it with the stored device XML.
        /// The service's result is returned unchanged.
        /// </summary>
        public bool SendDocument(string document)
        {
            bool res = DataStorage.SetDocumentFromTerminal(File.ReadAllText(document), DeviceInfo);
            return res;
        }

        /// <summary>
        /// Sends the content as UTF-8 bytes and returns true whenever the call does not throw.
        /// </summary>
        public bool AddLicense(string licenseFileName, string licContent)
        {
            this.DataStorage.AddLicense(licenseFileName, Encoding.UTF8.GetBytes(licContent));
            return true;
        }
        #endregion

        /// <summary>
        /// Both properties are set only by GetUploaderDoc; the instance methods above depend on
        /// them.
        /// </summary>
        DataStorage DataStorage { get; set; }
        string DeviceInfo { get; set; }
    }
}
