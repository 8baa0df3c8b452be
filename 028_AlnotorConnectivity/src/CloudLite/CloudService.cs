/*
 * Client for a remote HTTP API that registers servers and client devices, exchanges key material
 * and moves encrypted files to and from devices. Every call goes through Invoke or
 * InvokeInsisting, which join a relative path onto the instance address, add the Token header in
 * PrepareRequest, write a JSON or multipart body, and either hand back the response stream or
 * deserialize the body. The instance address is resolved lazily from the router created by AirUrl,
 * so AirUrl must be assigned before any request. A 301 answer clears the cached address and
 * repeats the call. The key-exchange and file methods zip or encrypt data with a key built from a
 * peer's public key text and the PrivateKey or CommonKey held in Params.
 */
using Alnotor.Connectivity.CloudLite.Models;
using Alnotor.Connectivity.CloudLite.Models.Request;
using Alnotor.Connectivity.CloudLite.Models.Response;
using Alnotor.Connectivity.Security;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Alnotor.Connectivity.CloudLite
{
    public class CloudService
    {
        /// <summary>
        /// Credentials and key texts used by every request; the Token, ServerToken, PrivateKey and
        /// CommonKey properties of the service read and write straight through to this object, so
        /// replacing Params swaps them all at once.
        /// </summary>
        public class CloudServiceParameters
        {
            public string Token { get; set; }
            public string ServerLogin { get; set; }
            public string ServerToken { get; set; }
            public string PrivateKey { get; set; }
            public string PublicKey { get; set; }
            public string CommonKey { get; set; }
        }

        /// <summary>
        /// Exact character count GetTempUidZipFileFromCloudLite accepts; a body of any other length
        /// makes it return null.
        /// </summary>
        public const int TEMPUID_LENGTH = 12;
        public CloudService()
        {
            Params = new CloudServiceParameters();
        }
        /// <summary>
        /// Keeps the passed object itself, so later writes through Token, ServerToken or the key
        /// properties land in that same shared instance.
        /// </summary>
        internal CloudService(CloudServiceParameters param)
        {
            Params = param;
        }

        public CloudServiceParameters Params { get; set; }

        /// <summary>
        /// Created only by the AirUrl setter and null until then, so reading AirUrl or InstanceUrl
        /// first throws NullReferenceException.
        /// </summary>
        private ApiInstanceRouter router;
        /// <summary>
        /// Cached instance address; null means the next InstanceUrl read asks the router again. It
        /// is cleared when AirUrl changes and before every 301 repeat in Invoke and
        /// InvokeInsisting.
        /// </summary>
        private string instnaceUrl;

        public string AirUrl
        {
            get
            {
                return router.apiInstanceRouterUrl;
            }
            set
            {
                // Assigning the same URL again keeps the existing router and the cached instance
                // address, so no new lookup happens.
                if (router == null || router.apiInstanceRouterUrl != value)
                {
                    router = new ApiInstanceRouter(value);
                    // Drops the cached address so the next InstanceUrl read resolves it through
                    // the new router.
                    instnaceUrl = null;
                }
            }
        }

        internal string InstanceUrl
        {
            get
            {
                if (instnaceUrl == null)
                {
                    // Resolved once with the Token current at that moment; changing Token later
                    // does not clear this cache.
                    instnaceUrl = router.GetActualCloudInstanceAddress(Token).Url;
                }
                return instnaceUrl;
            }
        }

        public string Token
        {
            get
            {
                return Params.Token;
            }

            set
            {
                Params.Token = value;
            }
        }

        public string ServerToken
        {
            get
            {
                return Params.ServerToken;
            }

            set
            {
                Params.ServerToken = value;
            }
        }


        public string PrivateKey
        {
            get
            {
                return Params.PrivateKey;
            }

            set
            {
                Params.PrivateKey = value;
            }
        }
        public string CommonKey
        {
            get
            {
                return Params.CommonKey;
            }

            set
            {
                Params.CommonKey = value;
            }
        }

        /// <summary>
        /// Returns true with the server version on success. A negative recommended delay, or any
        /// failure, falls back to 120000 ms, so rd = -1 gives 120000 while rd = 0 is kept as 0.
        /// </summary>
        public bool Ping(out string version, out int recommendedDelayMilliseconds)
        {
            try
            {
                var pRsp = Invoke<PingResponse>("ping", "POST");
                version = pRsp.Version;
                var rd = pRsp.RecommendedDelayMilliseconds;
                recommendedDelayMilliseconds = (rd >= 0) ? rd : 120 * 1000;
                return true;
            }
            catch (Exception ex)
            {
                Log.Write("CloudService.Ping failed: ", ex, Log.LogType.Debug);
                version = null;
                recommendedDelayMilliseconds = 120 * 1000;
                // Matches the CloudException that ProcessError throws with the WebException as its
                // inner exception; only a 401 in that wrapped form becomes
                // UnauthorizedAccessException, and any other failure returns false.
                if (ex.InnerException is WebException && (ex.InnerException as WebException).Response is HttpWebResponse && ((HttpWebResponse)(ex.InnerException as WebException).Response).StatusCode == HttpStatusCode.Unauthorized)
                    throw new UnauthorizedAccessException("UnauthorizedAccess", ex);

                return false;
            }
        }

        /// <summary>
        /// Builds a URL from the scheme, host and port of AirUrl with Token as the path, dropping
        /// any path AirUrl had; a tempuid query is added only when the request succeeds.
        /// </summary>
        public string GetTempuidConnectionString()
        {
            Uri uri = new Uri(this.AirUrl);
            UriBuilder builder = new UriBuilder();
            builder.Scheme = uri.Scheme;
            builder.Host = uri.Host;
            builder.Port = uri.Port;
            builder.Path = Token;

            try
            {
                string tempuid = this.Invoke<string>("tempuid/get", "GET");
                if (tempuid != null)
                {
                    // Invoke<string> returns the raw body, so a JSON string arrives with its
                    // quotes; a body of "\"123\"" becomes the query tempuid=123.
                    builder.Query = "tempuid=" + tempuid.Trim('"');
                }
            }
            catch (Exception ex)
            {
                // A failed lookup is only logged; the URL is still returned, just without the
                // tempuid query.
                Log.Write(string.Format(LR.Get("Can not get tempuid {0}."), ex.Message), Log.LogType.Info);
            }

            return builder.Uri.ToString();
        }

        public string GetRegisterData(string dataId)
        {
            // The body comes back as raw text, with any JSON quotes left in place.
            return Invoke<string>("BarcodeRegisterData/" + dataId, "GET");
        }

        public void SetRegisterData(string dataId, string regData)
        {
            Log.Write(LR.GetLog("Изменение информации регистрации (gate id)"), Log.LogType.Warning);

            // Wraps the value in a BarcodeData JSON object and PUTs it; the response is read as a
            // bool and discarded.
            var req = new BarcodeData();
            req.Data = regData;
            var testData = Serialize(req);
            using (var stream = new MemoryStream(testData))
            {
                Invoke<bool>("BarcodeRegisterData/" + dataId, "PUT", data: stream);
            }
        }

        public void ClearRegisterData(string dataId)
        {
        }

        public ServerInfo RegisterServer(ServerRegInfo info)
        {
            // Sent with isAdmin false, so the Token header carries the plain Token without the
            // server token suffix.
            var testData = Serialize(info);
            using (var stream = new MemoryStream(testData))
                return Invoke<ServerInfo>("Register/server", "POST", false, stream);
        }

        public AppInfo GetAppInfo()
        {
            return Invoke<AppInfo>("Register/server", "GET");
        }

        public List<DeviceInfo> GetNewDeviceList()
        {
            // Every returned device is flagged IsNew before the list is handed back.
            var list = Invoke<List<DeviceInfo>>("Register/clients", "GET");
            foreach (var item in list)
            {
                item.IsNew = true;
            }
            return list;
        }

        public void UnRegisterClient(string deviceId)
        {
            Invoke<string>("Register/clients/" + deviceId, "DELETE");
        }

        public void RegisterNewClient(DeviceInfo info)
        {
            var testData = Serialize(info);
            using (var stream = new MemoryStream(testData))
                Invoke<string>("Register/clients/", "POST", false, stream);
        }

        public void RegisterClient(string deviceId, string commonKey, string publicKey)
        {
            // Packs the common key into an in-memory zip holding a single common.key entry,
            // encrypts the whole archive with a key built from the device's public key and
            // PrivateKey, and posts the result as a multipart upload.
            using (var data = new MemoryStream())
            {
                using (var oos = new MemoryStream())
                {
                    using (var zipOs = new ZipOutputStream(oos))
                    {
                        Log.Write("CloudService.RegisterClient pack common key", Log.LogType.Debug);
                        zipOs.UseZip64 = UseZip64.On;
                        zipOs.PutNextEntry(new ZipEntry("common.key"));
                        var commonKeyBytes = Encoding.UTF8.GetBytes(commonKey);
                        zipOs.Write(commonKeyBytes, 0, commonKeyBytes.Length);
                        zipOs.CloseEntry();
                        // The zip stream must not close oos when disposed, because oos is rewound
                        // and read right after the using block.
                        zipOs.IsStreamOwner = false;
                    }

                    oos.Position = 0;
                    var key = SecurityHelper.ECCAgreementFromText(publicKey, PrivateKey);
                    var encData = SecurityHelper.EncryptBytes(oos.ToArray(), key);
                    data.Write(encData, 0, encData.Length);
                    data.Position = 0;
                    // folder is null here, so Invoke copies data as the file part; pubKey only
                    // takes effect in Invoke when a folder is given.
                    Invoke<string>("Register/clients/" + deviceId + "/confirm", "POST", true, data, contentType: "multipart/form-data", pubKey: publicKey);
                }
            }
        }

        public DeviceInfo GetClientInfo(string deviceId)
        {
            return Invoke<DeviceInfo>("Register/clients/" + deviceId, "GET");
        }

        public ConfirmationState GetConfirmationState(string deviceId)
        {
            return Invoke<ConfirmationState>("DelayedConfirmation/" + deviceId, "GET");
        }

        public string RetryConfirmationRequest(string retryUrl)
        {
            try
            {
                Invoke<string>(retryUrl, "GET");
                return "";
            }
            catch (Exception ex)
            {
                return string.Format(LR.Get("Failed to send a confirmation request repeatedly: {0}."), ex.Message);
            }
        }

        public void DeletePublicKey(string deviceId)
        {
            Invoke<string>("PublicKey/" + deviceId, "DELETE");
        }

        /// <summary>
        /// Sends a two-entry zip: public.pem with our public key as plain UTF-8, and
        /// random_data.enc with the session key encrypted under a key built from serverPub and
        /// PrivateKey. GetPublicKey reads the same entry names back.
        /// </summary>
        public void SendPublicKey(string deviceId, KeyInfo key, string serverPub)
        {
            using (var data = new MemoryStream())
            {
                using (var zipOs = new ZipOutputStream(data))
                {
                    Log.Write("CloudService.SendPublicKey pack pub to pem: " + serverPub, Log.LogType.Debug);
                    zipOs.UseZip64 = UseZip64.On;
                    zipOs.PutNextEntry(new ZipEntry("public.pem"));
                    var publicKeyBytes = Encoding.UTF8.GetBytes(key.PublicKey);
                    zipOs.Write(publicKeyBytes, 0, publicKeyBytes.Length);
                    zipOs.CloseEntry();

                    Log.Write("CloudService.SendPublicKey Encrypt random_data", Log.LogType.Debug);
                    zipOs.PutNextEntry(new ZipEntry("random_data.enc"));
                    var ecc = SecurityHelper.ECCAgreementFromText(serverPub, PrivateKey);
                    publicKeyBytes = SecurityHelper.EncryptBytes(Encoding.UTF8.GetBytes(key.SessionKey), ecc);
                    zipOs.Write(publicKeyBytes, 0, publicKeyBytes.Length);
                    zipOs.CloseEntry();

                    // Keeps data open after the zip stream is disposed so it can be rewound and
                    // uploaded.
                    zipOs.IsStreamOwner = false;
                }
                data.Position = 0;
                Invoke<string>("PublicKey/" + deviceId, "POST", false, data, contentType: "multipart/form-data");
            }
        }

        public KeyInfo GetPublicKey(string deviceId)
        {
            // Asks for an octet-stream response with isAdmin true and reads it as a zip archive;
            // disposing the stream at the end releases the response.
            using (var stream = Invoke<Stream>("PublicKey/" + deviceId, "GET", true, null, 0, "application/json", "application/octet-stream"))
            {
                Log.Write("CloudService.GetPublicKey Decrypt PublicKey: ", Log.LogType.Debug);

                KeyInfo key = new KeyInfo();
                using (var zipStream = new ZipInputStream(stream))
                {
                    ZipEntry entry;
                    while ((entry = zipStream.GetNextEntry()) != null)
                    {
                        var name = entry.Name;
                        using (var ms = new MemoryStream())
                        {
                            // Each entry is copied into memory before its name is checked, so
                            // unknown entries are consumed and ignored.
                            StreamUtils.Copy(zipStream, ms, new byte[4096]);
                            byte[] unzippedContent = ms.ToArray();

                            if (name == ("public.pem"))
                            {
                                key.PublicKey = Encoding.UTF8.GetString(unzippedContent);
                                Log.Write("CloudService.GetPublicKey PublicKey: " + key.PublicKey, Log.LogType.Debug);
                            }
                            else if (name == ("random_data.enc"))
                                key.Enc = unzippedContent;
                        }
                    }
                }
                // Returns a key only when PrivateKey is set and both public.pem and a non-empty
                // random_data.enc arrived; an archive holding only public.pem gives null. The
                // session key is decrypted with a key built from the received public key and
                // PrivateKey.
                if (!string.IsNullOrEmpty(PrivateKey) && !string.IsNullOrEmpty(key.PublicKey) && key.Enc != null && key.Enc.Length > 0)
                {
                    var ecc = SecurityHelper.ECCAgreementFromText(key.PublicKey, PrivateKey);
                    var decEnc = SecurityHelper.DecryptBytes(key.Enc, ecc);
                    key.SessionKey = Encoding.UTF8.GetString(decEnc);
                    Log.Write("CloudService.GetPublicKey Decrypt random_data", Log.LogType.Debug);
                    return key;
                }
                else
                    return null;
            }
        }

        public List<DeviceInfo> GetFromDeviceList()
        {
            return Invoke<List<DeviceInfo>>("FromDevice", "GET", false);
        }

        public List<ContentFileInfo> GetFromDeviceContentList(string deviceId)
        {
            return Invoke<List<ContentFileInfo>>("FromDevice/" + deviceId, "GET", false);
        }

        /// <summary>
        /// Without a publicKey the body is saved raw as folder/FileName and that path is returned.
        /// With one, the stream is decrypted as a zip into folder and folder is returned; a
        /// decryption failure is logged and null is returned.
        /// </summary>
        public string GetFromDeviceContentFile(string deviceId, ContentFileInfo fileInfo, string publicKey, string folder)
        {
            using (var stream = Invoke<Stream>(GetRelativeUri("FromDevice", deviceId, fileInfo.DownloadPath), "GET", false, null, 0, "application/json", "application/octet-stream"))
            {
                if (string.IsNullOrEmpty(publicKey))
                {
                    // Throws IOException if FileName resolves outside folder, for example through
                    // "..".
                    var file = CombineInsideFolder(folder, fileInfo.FileName);
                    Log.Write("CloudService.GetFromDeviceContentFile save file to : " + file, Log.LogType.Debug);
                    using (Stream outputStream = File.Create(file))
                    {
                        var buffer = new byte[1024 * 8];
                        int bytesRead;
                        while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            outputStream.Write(buffer, 0, bytesRead);
                        }
                    }
                    return file;
                }
                else
                    try
                    {
                        var key = SecurityHelper.ECCAgreementFromText(publicKey, PrivateKey);
                        var fileList = new List<string>();
                        SecurityHelper.DecryptZipStream(stream, folder, key, fileList, null, null);
                        return folder;
                    }
                    catch (Exception ex)
                    {
                        Log.Write("CloudService Не удалось расшифровать файл с устройства, возможно файлы остались от старого подключения: " + folder, ex, Log.LogType.Error);
                    }
            }
            return null;
        }

        public void DeleteFromDeviceContentFile(string deviceId, string fileName)
        {
            Invoke<string>(GetRelativeUri("FromDevice", deviceId, fileName), "DELETE");
        }

        /// <summary>
        /// The upload name is the first file in folder without its extension plus ".zip.enc", so a
        /// folder holding report.pdf posts to FromDevice/&lt;id&gt;/report.zip.enc. InvokeInsisting
        /// encrypts the folder contents on the way out.
        /// </summary>
        public void PostFromDeviceContentFolder(string deviceId, string folder, string publicKey, string metadata = null)
        {
            string uri = GetRelativeUri("FromDevice", deviceId, folder);
            var filename = Path.GetFileNameWithoutExtension(Directory.GetFiles(folder).FirstOrDefault());
            var url = "FromDevice/" + deviceId + "/" + filename + ".zip.enc";
            // The response stream is disposed at once without being read; only a thrown exception
            // signals failure.
            using (var res = InvokeInsisting<Stream>(url, "POST", false, null, contentType: "multipart/form-data", folder: folder, pubKey: publicKey, metadata: metadata))
            {
            }
        }

        public void PostToDeviceContentFile(string deviceId, string folder, string publicKey, string filename, string metadata = null, long uploadPartSize = 0)
        {
            // Uploads for the "SHARE" device get the ".zip.sym" suffix; GetToDeviceContentFile
            // decrypts names ending in ".sym" with CommonKey rather than PrivateKey.
            var symSufix = (deviceId == "SHARE") ? ".zip.sym" : ".zip.enc";            
            using (var res = InvokeInsisting<Stream>(GetRelativeUri("ToDevice", deviceId, filename) + symSufix, "POST", false, null, contentType: "multipart/form-data", folder: folder, pubKey: publicKey, metadata: metadata, uploadPartSize: uploadPartSize))
            {
            }
        }

        public void DeleteToDeviceContentFile(string deviceId, string fileName)
        {
            Invoke<string>(GetRelativeUri("ToDevice", deviceId, fileName), "DELETE", false);
        }

        public void GetToDeviceContentFile(string deviceId, string fileName, string publicKey, string folder, List<string> fileList, Action<string> beforeWrite = null, Action<string> afterWrite = null)
        {
            // For a GET of Stream, InvokeInsisting returns a WebRangeStream over the prepared
            // request instead of reading the response itself.
            using (var stream = InvokeInsisting<Stream>(GetRelativeUri("ToDevice", deviceId, fileName), "GET", false))
                try
                {
                    Log.Write("CloudService.GetToDeviceContentFile decrypt to folder: " + folder, Log.LogType.Debug);
                    // Names ending in ".sym" or ".sym.link" use CommonKey as the private half of
                    // the key; all other names use PrivateKey.
                    var symKey = fileName.EndsWith(".sym.link") || fileName.EndsWith(".sym"); //.zip.sym.link, 
                    var key = SecurityHelper.ECCAgreementFromText(publicKey, symKey ? CommonKey : PrivateKey);
                    SecurityHelper.DecryptZipStream(stream, folder, key, fileList, beforeWrite, afterWrite);
                }
                catch (Exception ex)
                {
                    Log.Write("CloudService Не удалось расшифровать файл с сервера, возможно файлы остались от старого подключения" + folder, ex, Log.LogType.Error);
                    // Unlike GetFromDeviceContentFile, a decryption failure is logged and then
                    // rethrown to the caller.
                    throw ex;
                }
        }

        public List<ContentFileInfo> GetToDeviceContentList(string deviceId)
        {
            return Invoke<List<ContentFileInfo>>("ToDevice/" + deviceId, "GET", false);
        }

        public string GetServerInternetExchangeMode(string token)
        {
            // Sent with isAdmin false; the quotes around the returned JSON string are trimmed.
            var mode = Invoke<string>("ServerInfo/mode/" + token, "GET", false);
            return mode.Trim('"');
        }
        public string GetToDeviceCommonKey(string deviceId, string publicKey)
        {
            string res = null;
            // Fetches the encrypted common.key archive for the device. Request failures propagate,
            // while decryption failures are logged and yield null.
            using (var stream = Invoke<Stream>(Path.Combine("ToDevice/" + deviceId, "common.key.zip.enc"), "GET", false, null, 0, "application/json", "application/octet-stream"))
                try
                {
                    var key = SecurityHelper.ECCAgreementFromText(publicKey, PrivateKey);
                    // The body is decrypted as a single-file archive with a key from publicKey and
                    // PrivateKey, and the file's bytes are read as UTF-8 text.
                    var ms = SecurityHelper.DecryptZipSingleFile(stream, key);
                    res = Encoding.UTF8.GetString(ms.ToArray());
                }
                catch (Exception ex)
                {
                    Log.Write("CloudService Не удалось расшифровать файл с облака, возможно файлы остались от старого подключения", ex, Log.LogType.Error);
                }
            return res;
        }        

        public async Task<string> GetTempUidZipFileFromCloudLite(string deviceId)
        {
            string zippedContent = null;
            // The request sits outside the try, so HTTP failures propagate to the caller; only
            // read errors and a length other than TEMPUID_LENGTH produce null.
            using (var stream = Invoke<Stream>(Path.Combine("ToDevice/" + deviceId, "tempuid.zip.enc"), "GET", false, null, 0, "application/json", "application/octet-stream"))
            {
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        await stream.CopyToAsync(ms);
                        // The whole body is read as UTF-8 text and returned as is once its length
                        // checks out.
                        zippedContent = Encoding.UTF8.GetString(ms.ToArray());
                        if (zippedContent.Length != TEMPUID_LENGTH)
                        {
                            Log.Write(LR.Get("The length of the tempuid read is not correct."), Log.LogType.Error);
                            return null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(LR.Get("CloudService failed to decrypt the file from the cloud, perhaps the files were left over from an old connection"), ex, Log.LogType.Error);
                    return null;
                }
            }            
            return zippedContent;
        }

        public void DeleteCommonKey(string deviceId)
        {
            try
            {
                // A failed delete is logged and swallowed, so callers get no signal.
                DeleteToDeviceContentFile(deviceId, "common.key.zip.enc");
            }
            catch (Exception ex)
            {
                Log.Write("CloudService Не удалось удалить общий ключ на облаке", ex, Log.LogType.Error);
            }
        }

        public void DeleteTables()
        {
            Invoke<string>("ToDevice/DeleteTables", "DELETE", false);
        }

        public List<BackupEntryInfo> GetDeletedDocumentList(GetDeletedDocumentsRequest req)
        {
            var data = Serialize(req);
            using (var stream = new MemoryStream(data))
            {
                // Posts the request as JSON and maps each returned backup through
                // MapToBackupEntryInfo.
                var res = Invoke<AvaliableBackups>("Backup/get_backups", "POST", false, stream);
                var bookmarksInfos = res.backups.Select(s => s.MapToBackupEntryInfo()).ToList();
                return bookmarksInfos;
            }
        }

        public void RestoreDocuments(IEnumerable<Guid> documents)
        {
            // The GUIDs are serialized as a JSON array.
            var data = Serialize(documents);
            using (var stream = new MemoryStream(data))
            {
                Invoke<string>("Backup/restore", "POST", false, stream);
            }
        }

        public List<string> GetFilesInStatus(string deviceid, FileOperationStatusType status)
        {
            // The status enum is interpolated by its member name, since ToString on an enum yields
            // the name.
            return Invoke<List<string>>($"FromDevice/{deviceid}/file_operations?status={status}", "GET", false);
        }

        protected Uri CombineUri(string relativeUri)
        {
            // Any path starting with "http" is used as an absolute URL and skips the instance
            // lookup.
            if (relativeUri.StartsWith("http")) return new Uri(relativeUri);
            // Joins the pieces with exactly one slash, so an InstanceUrl ending in "/api/" plus
            // "/ping" gives ".../api/ping".
            return new Uri(InstanceUrl.TrimEnd('/') + "/" + relativeUri.TrimStart('/'));
        }

        public async Task PostDeviceInfoAsync(Alnotor.Warehouse.DeviceInfo deviceInfo)
        {
            // Bypasses Invoke: the Token header holds only Token, never "@ServerToken", errors do
            // not pass through ProcessError, and any status other than 200 throws CloudException.
            var baseAddress = this.CombineUri("DeviceInfo");
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.BaseAddress = baseAddress;
                httpClient.DefaultRequestHeaders.Add("Token", this.Token);
                var content = new StringContent(SerializeToString(deviceInfo), Encoding.UTF8, "application/json");
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, baseAddress) { Content = content };
                using (var response = await httpClient.SendAsync(request))
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new CloudException(string.Format("Response has status code {0}", response.StatusCode));
                    }
                }
            }
        }

        /// <summary>
        /// A 200 answer is deserialized, 204 returns null, and every other status throws
        /// CloudException.
        /// </summary>
        public async Task<List<Alnotor.Warehouse.DeviceInfo>> GetDeviceInfoListAsync()
        {
            var GetUri = this.CombineUri("DeviceInfo");
            using (HttpClient httpClient = new HttpClient() { DefaultRequestHeaders = { { "Token", this.Token } } })
            using (var response = await httpClient.GetAsync(GetUri))
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var result = await response.Content.ReadAsStringAsync();
                return DeserializeFromString<List<Alnotor.Warehouse.DeviceInfo>>(result);
            }
            else if (response.StatusCode == HttpStatusCode.NoContent)
            {
                return null;
            }
            else
            {
                throw new CloudException(string.Format("Response has status code {0}", response.StatusCode));
            }
        }
        /// <typeparam name="T">T should be string for text and json response or Stream for encoded file</typeparam>
        /// <param name="isAdmin">Custom field. If false - remove server code from Token</param>
        public T Invoke<T>(string url, string method, bool isAdmin = true, Stream data = null, int timeout = 0, string contentType = "application/json;charset=UTF-8", string accept = "application/json", string folder = null, string pubKey = null, string metadata = null)
        {
            // Used after a 301: clears the cached instance address so CombineUri asks the router
            // again, rewinds data and repeats the whole call with the same arguments.
            Func<T> InvokeAgain = () =>
            {
                instnaceUrl = null;
                data.Position = 0;
                return Invoke<T>(url, method, isAdmin, data, timeout, contentType, accept, folder, pubKey, metadata);
            };

            var uri = CombineUri(url);
            Log.Write("CloudService.Invoke: " + uri.ToString(), Log.LogType.Debug);

            var webRequest = WebRequest.Create(uri) as HttpWebRequest;
            // A URI that does not produce an HttpWebRequest returns default(T) without sending
            // anything.
            if (webRequest == null) return default(T);

            PrepareRequest(webRequest, method, accept, isAdmin, timeout, contentType);

            try
            {
                // A body is written only when a data stream or a folder is given; multipart gets a
                // framed file part, and any other content type gets the stream copied raw.
                if (data != null || !string.IsNullOrEmpty(folder))
                {
                    if (contentType == "multipart/form-data")
                    {
                        // The boundary is the current tick count in hex after ten dashes; it must
                        // not appear inside the payload.
                        string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
                        webRequest.KeepAlive = true;
                        webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
                        using (Stream requestStream = webRequest.GetRequestStream())
                        {
                            // The file part's filename is the last URL segment, so
                            // "Register/clients/abc/confirm" sends filename "confirm".
                            var name = url.Split('/').Last();
                            var binData = Encoding.UTF8.GetBytes("--" + boundary + "\r\n");
                            requestStream.Write(binData, 0, binData.Length);

                            binData = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\";\r\nContent-Type: {2}\r\n\r\n", "file", name, "application/octet-stream"));
                            requestStream.Write(binData, 0, binData.Length);

                            // A folder takes precedence over data: a path ending in ".zip" is
                            // encrypted as one file, anything else as a folder, straight into the
                            // request stream with a key from pubKey and PrivateKey.
                            if (!string.IsNullOrEmpty(folder))
                            {
                                var key = SecurityHelper.ECCAgreementFromText(pubKey, PrivateKey);
                                if (folder.EndsWith(".zip"))
                                {
                                    Log.Write("CloudService.Invoke EncryptFile zip: " + folder, Log.LogType.Debug);
                                    SecurityHelper.EncryptFile(folder, requestStream, key);
                                }
                                else
                                {
                                    Log.Write("CloudService.Invoke EncryptZip folder: " + folder, Log.LogType.Debug);
                                    SecurityHelper.EncryptZip(folder, key, requestStream);
                                }
                            }
                            else
                                data.CopyTo(requestStream);

                            // Metadata, when present, goes in a second part named "metadata" after
                            // the file part.
                            if (metadata != null)
                            {
                                binData = Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\n");
                                requestStream.Write(binData, 0, binData.Length);

                                binData = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\";\r\nContent-Type: {2}\r\n\r\n", "metadata", "metadata", "application/octet-stream"));
                                requestStream.Write(binData, 0, binData.Length);

                                binData = Encoding.UTF8.GetBytes(metadata);
                                requestStream.Write(binData, 0, binData.Length);
                            }

                            // The closing boundary ends with "--", marking the end of the
                            // multipart body.
                            binData = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
                            requestStream.Write(binData, 0, binData.Length);
                        }
                    }
                    else
                    {
                        using (Stream requestStream = webRequest.GetRequestStream())
                            data.CopyTo(requestStream);
                    }
                }

                else if (method.Equals("POST", StringComparison.OrdinalIgnoreCase))
                {
                    // A POST with no body gets an explicit zero Content-Length.
                    webRequest.ContentLength = 0;
                }

                // A Stream result is the live response stream, returned without disposal; the
                // caller owns it and must dispose it to release the connection.
                if (typeof(T) == typeof(Stream))
                {
                    Log.Write("CloudService.Invoke return stream", Log.LogType.Debug);

                    var response = (HttpWebResponse)webRequest.GetResponse();

                    if (response.StatusCode == HttpStatusCode.MovedPermanently)
                        return InvokeAgain();

                    return (T)(object)response.GetResponseStream();
                }
                else
                {
                    var response = (HttpWebResponse)webRequest.GetResponse();

                    if (response.StatusCode == HttpStatusCode.MovedPermanently)
                        return InvokeAgain();

                    // Any other T reads the whole body as text; an empty or missing body returns
                    // default(T), otherwise DeserializeFromString converts it.
                    using (var stream = response.GetResponseStream())
                        if (stream != null && stream != Stream.Null)
                        {
                            using (var reader = new StreamReader(stream))
                            {
                                var result = reader.ReadToEnd();
                                Log.Write("CloudService.Invoke GetResponse: " + result, Log.LogType.Debug);
                                if (!string.IsNullOrEmpty(result))
                                    return DeserializeFromString<T>(result);
                            }
                        }
                }
                return default(T);
            }
            catch (WebException we)
            {
                // ProcessError throws CloudException when the error response has a body; otherwise
                // the original WebException is rethrown here.
                ProcessError(webRequest, we);
                throw;
            }
        }

        /// <summary>
        /// Same contract as Invoke, but multipart uploads are encrypted fully into memory and sent
        /// through WebRepost with uploadPartSize, and a GET of Stream returns a WebRangeStream
        /// instead of reading a response here.
        /// </summary>
        public T InvokeInsisting<T>(string url, string method, bool isAdmin = true, Stream data = null, int timeout = 0, string contentType = "application/json;charset=UTF-8", string accept = "application/json", string folder = null, string pubKey = null, string metadata = null, long uploadPartSize = 0)
        {
            Func<T> InvokeAgain = () =>
            {
                instnaceUrl = null;
                data.Position = 0;
                return InvokeInsisting<T>(url, method, isAdmin, data, timeout, contentType, accept, folder, pubKey, metadata, uploadPartSize);
            };

            var uri = CombineUri(url);
            Log.Write("CloudService.Invoke: " + uri.ToString(), Log.LogType.Debug);

            var webRequest = WebRequest.Create(uri) as HttpWebRequest;
            if (webRequest == null) return default(T);

            PrepareRequest(webRequest, method, accept, isAdmin, timeout, contentType);

            try
            {
                if (data != null || !string.IsNullOrEmpty(folder))
                {
                    if (contentType == "multipart/form-data")
                    {
                        // The multipart body is built from folder and pubKey only; a data stream
                        // is not used in this branch.
                        webRequest.KeepAlive = true;
                        WebRepost repost;
                        // The encoded stream is disposed as soon as the WebRepost constructor
                        // returns, and the response is read from repost afterwards.
                        using (var encodeStream = EncodeFolder(folder, pubKey))
                        {
                            repost = new WebRepost(webRequest, encodeStream, metadata == null ? null : Encoding.UTF8.GetBytes(metadata), uploadPartSize);
                        }
                        var response2 = (HttpWebResponse)repost.WebResponse;
                        if (response2.StatusCode == HttpStatusCode.MovedPermanently)
                            return InvokeAgain();
                        return (T)(object)response2.GetResponseStream();
                    }
                } 
                else if (method.Equals("POST", StringComparison.OrdinalIgnoreCase))
                {
                    webRequest.ContentLength = 0;
                }

                if (typeof(T) == typeof(Stream))
                {
                    Log.Write("CloudService.Invoke return stream", Log.LogType.Debug);
                    // No response is requested here, so the 301 check below does not apply to GET
                    // streams.
                    if (method.Equals("GET", StringComparison.OrdinalIgnoreCase))
                        return (T)(object)new WebRangeStream(webRequest);

                    var response = (HttpWebResponse)webRequest.GetResponse();
                    if (response.StatusCode == HttpStatusCode.MovedPermanently)
                        return InvokeAgain();

                    return (T)(object)webRequest.GetResponse().GetResponseStream();
                }
                else
                {
                    var response = (HttpWebResponse)webRequest.GetResponse();

                    if (response.StatusCode == HttpStatusCode.MovedPermanently)
                        return InvokeAgain();

                    using (var stream = response.GetResponseStream())
                        if (stream != null && stream != Stream.Null)
                        {
                            using (var reader = new StreamReader(stream))
                            {
                                var result = reader.ReadToEnd();
                                Log.Write("CloudService.Invoke GetResponse: " + result, Log.LogType.Debug);
                                if (!string.IsNullOrEmpty(result))
                                    return DeserializeFromString<T>(result);
                            }
                        }
                }
                return default(T);
            }
            catch (WebException we)
            {
                ProcessError(webRequest, we);
                throw;
            }
        }

        private void PrepareRequest(HttpWebRequest webRequest, string method, string accept, bool isAdmin, int timeout, string contentType)
        {
            // A timeout of 0 leaves the HttpWebRequest default in place.
            if (timeout != 0)
                webRequest.Timeout = timeout;

            if (!string.IsNullOrEmpty(Token))
            {
                // With isAdmin set and a ServerToken present, the header becomes
                // "Token@ServerToken", so "abc" and "srv" give "abc@srv"; otherwise it is the
                // plain Token. With no Token at all, no header is added.
                var token = Token + ((isAdmin && !string.IsNullOrEmpty(ServerToken)) ? '@' + ServerToken : "");
                Log.Write("CloudService.Invoke Token header set", Log.LogType.Debug);
                webRequest.Headers.Add("Token", token);
            }

            //e.g.multipart/form-data
            webRequest.ContentType = contentType;
            webRequest.Accept = accept;
            Log.Write("CloudService.Invoke ContentType/Accept: " + contentType + "/" + accept, Log.LogType.Debug);
            webRequest.Method = method;
        }

        /// <summary>
        /// Builds a dump of the request URI and headers, with the Token value masked as "***". If
        /// the error response has a body, the dump plus that body is thrown as CloudException with
        /// the WebException as inner; otherwise it only logs and returns, so the caller rethrows
        /// the WebException.
        /// </summary>
        private void ProcessError(HttpWebRequest webRequest, WebException we)
        {
            Log.Write("CloudService.InvokeInsisting WebException: ", we, Log.LogType.Debug);
            var sb = new StringBuilder();
            sb.Append("Request: ").Append(webRequest.RequestUri).AppendLine();
            foreach (var key in webRequest.Headers.AllKeys)
            {
                sb.Append(key).Append(": ").Append(key == "Token" ? "***" : webRequest.Headers.Get(key)).AppendLine();
            }
            var response = we.Response as HttpWebResponse;
            if (response != null)
            {
                using (Stream responseStream = response.GetResponseStream())
                    if (responseStream != Stream.Null)
                    {
                        using (var reader = new StreamReader(responseStream))
                        {
                            sb.Append(reader.ReadToEnd());
                            var text = sb.ToString();
                            Log.Write("CloudService.Invoke parse WebException: " + text, Log.LogType.Debug);
                            throw new CloudException(text, we);
                        }
                    }
            }
            Log.Write("CloudService.Invoke parse WebException: " + sb.ToString(), we, Log.LogType.Debug);
        }

        /// <summary>
        /// Chooses the encryption by path: a ".zip" suffix is encrypted as one file, another
        /// existing file goes through EncryptZipFile, and anything else is treated as a directory.
        /// The result is held wholly in memory, rewound to the start, and owned by the caller.
        /// </summary>
        private Stream EncodeFolder(string folder, string pubKey)
        {
            Stream encodeStream = new MemoryStream();
            byte[] key = SecurityHelper.ECCAgreementFromText(pubKey, PrivateKey);
            if (folder.EndsWith(".zip"))
            {
                Log.Write("CloudService.Invoke EncryptFile zip: " + folder, Log.LogType.Debug);
                SecurityHelper.EncryptFile(folder, encodeStream, key);
            }
            else if (File.Exists(folder))
            {
                Log.Write("CloudService.Invoke EncryptZipFile zip: " + folder, Log.LogType.Debug);
                SecurityHelper.EncryptZipFile(folder, key, encodeStream);
            }
            else
            {
                Log.Write("CloudService.Invoke EncryptZip folder: " + folder, Log.LogType.Debug);
                SecurityHelper.EncryptZip(folder, key, encodeStream);
            }
            encodeStream.Seek(0, SeekOrigin.Begin);
            return encodeStream;
        }

        private static string CombineInsideFolder(string folder, string fileName)
        {
            var file = Path.Combine(folder, fileName);
            // An empty folder resolves against the current directory.
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator stops a sibling that shares the prefix from passing, so
            // "C:\data" with "..\data2\x" resolves to "C:\data2\x", which fails against
            // "C:\data\".
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                baseFull += Path.DirectorySeparatorChar;
            var fileFull = Path.GetFullPath(file);
            // The comparison ignores case, and any path that lands outside the base throws
            // IOException.
            if (!fileFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                throw new IOException("File name points outside of the target folder: " + fileName);
            return file;
        }

        private string GetRelativeUri(string type, string deviceId, string fileName)
        {
            var uri = fileName;
            // Absolute URLs and names already prefixed with type and deviceId (with either slash)
            // pass unchanged; others are joined with Path.Combine, which on Windows gives
            // "ToDevice\d1\a.zip".
            if (!fileName.StartsWith("http") && !fileName.StartsWith(type + "/" + deviceId) && !fileName.StartsWith(type + "\\" + deviceId))
                uri = Path.Combine(type, deviceId, fileName);
            return uri;
        }

        public T DeserializeFromString<T>(string data)
        {
            Log.Write("CloudLite Deserialize:" + data, Log.LogType.Debug);
            // An empty or null input returns default(T).
            if (string.IsNullOrEmpty(data))
                return default(T);
            // For string, the text is returned unparsed, so JSON strings keep their quotes;
            // callers such as GetServerInternetExchangeMode trim them.
            if (typeof(T) == typeof(string))
                return (T)(object)data;

            return JsonConvert.DeserializeObject<T>(data);
        }
        public byte[] Serialize<T>(T data)
        {
            var str = SerializeToString(data);
            Log.Write("CloudLite serialize:" + str, Log.LogType.Debug);
            // The JSON text is encoded as UTF-8 bytes for use as a request body.
            return Encoding.UTF8.GetBytes(str);
        }

        public string SerializeToString<T>(T data)
        {
            // Compact JSON with enums written as their names and null properties left out.
            var serialized = JsonConvert.SerializeObject(data, Formatting.None
                , new JsonSerializerSettings()
                {
                    Converters = new List<JsonConverter>() { new StringEnumConverter() },
                    NullValueHandling = NullValueHandling.Ignore
                });
            Log.Write("CloudLite SerializeToString:" + serialized, Log.LogType.Debug);
            return serialized;
        }
    }
}
