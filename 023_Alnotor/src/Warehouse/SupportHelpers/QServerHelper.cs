/*
 * Uploads a set of files to a remote support server as one server-side session. A GET to the base
 * address returns a session id, and each file is POSTed in one or more parts under that id. The
 * session is then committed, or cancelled if a file failed or BreakUpload was called. Each part is
 * sent with UploadDataAsync and waited on through a ManualResetEvent, so progress events fire
 * while the caller stays blocked. All state lives in static fields shared by the entry point, the
 * per-file sender and the WebClient event handlers.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using Alnotor;
using Alnotor.Requirements;

namespace Alnotor.Warehouse.SupportHelpers
{
    /// <summary>
    /// Has only static members, so every call works on the same shared upload state.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class QServerHelper
    {
        /// <summary>
        /// Used when neither the environment variable nor the appSettings key gives a non-empty
        /// value; session ids are appended directly after this base address, with no separator
        /// added.
        /// </summary>
        private const string DefaultServerUrl = "http://logs.vendor.example/api/Support/Upload/";

        /// <summary>
        /// Upload address: appSettings "SupportUploadUrl" or the ALNOTOR_SUPPORT_UPLOAD_URL variable, else the vendor's server.
        /// </summary>
        private static string ServerUrl
        {
            // Re-read on every access, so each request of an upload picks up the current
            // environment and configuration.
            get
            {
                // The environment variable is checked first; appSettings is consulted only when it
                // is null or empty.
                string url = System.Environment.GetEnvironmentVariable("ALNOTOR_SUPPORT_UPLOAD_URL");
                if (string.IsNullOrEmpty(url))
                    url = System.Configuration.ConfigurationManager.AppSettings["SupportUploadUrl"];
                return string.IsNullOrEmpty(url) ? DefaultServerUrl : url;
            }
        }
        /// <summary>
        /// Part size and buffer cap of 5 × 1024 × 1024 = 5,242,880 bytes; a 12 MiB file becomes
        /// parts at offsets 0, 5 and 10 MiB of 5, 5 and 2 MiB.
        /// </summary>
        private const int MAX_UPLOAD_SIZE = 5 * 1024 * 1024;

        /// <summary>
        /// Name of the file being sent, passed as the sender of progress, completion and break
        /// events.
        /// </summary>
        private static string currentUploadingFile = string.Empty;
        private static long currentUploadingFileTotalLength = 0;
        /// <summary>
        /// Length of the part now in flight; the progress handler uses it to drop reports that
        /// reach the part's end.
        /// </summary>
        private static long currentUploadingFilePartLength = 0;
        /// <summary>
        /// Bytes of the current file in parts already finished, added to the in-flight part's count
        /// to give whole-file progress.
        /// </summary>
        private static long currentUploadingFileBytesSent = 0;
        /// <summary>
        /// Created per file and closed in SendFileToQServer's finally block; set by the completion
        /// handler to release the thread waiting on each part.
        /// </summary>
        private static ManualResetEvent uploadComplete;
        /// <summary>
        /// Set by BreakUpload and polled between stages; once set, no further parts or files are
        /// sent and the session is cancelled. SendFilesToQServer clears it before returning, so a
        /// break requested while nothing runs makes the next call return empty at once.
        /// </summary>
        private static bool breaked = false;
        /// <summary>
        /// Set when any part's async upload reports an error; reset per file and folded into
        /// SendFileToQServer's result.
        /// </summary>
        private static bool partFailed = false;
        /// <summary>
        /// Last percentage raised, so UploadingFileProgress fires only when the whole-number
        /// percentage changes; -1 lets the first report, even 0%, fire.
        /// </summary>
        private static int oldProgress = -1;

        public static event EventHandler UploadFileStarted;

        public class UploadProgressChangedEventArgs1
        {
            public UploadProgressChangedEventArgs1(long bytesSent, long bytesTotal)
            {
                this.BytesSent = bytesSent;
                this.TotalBytesToSend = bytesTotal;
                // Integer percentage of the whole file: 7.5 MiB sent of 12 MiB gives 750 / 12 =
                // 62. bytesTotal must be non-zero, which holds here because the handler builds
                // this only while a part still has bytes to send.
                this.ProgressPercentage = (int)((bytesSent * 100) / bytesTotal);
            }

            public long BytesSent { get; }

            public long TotalBytesToSend { get; }

            public int ProgressPercentage { get; }
        }

        public delegate void UploadProgressChangedEventHandler1(object sender, UploadProgressChangedEventArgs1 e);

        public static event UploadProgressChangedEventHandler1 UploadingFileProgress;

        public static event EventHandler UploadFileComplete;

        public static event EventHandler UploadFileBreaked;

        public static event EventHandler UploadFileError;

        /// <summary>
        /// Only requests a stop; the running upload notices it at its next check and cancels the
        /// session.
        /// </summary>
        public static void BreakUpload()
        {
            breaked = true;
        }

        /// <summary>
        /// Runs when a part's UploadDataAsync finishes; records a failure and, if an event exists,
        /// releases the waiting thread so the part loop continues.
        /// </summary>
        private static void Client_UploadDataCompleted(object sender, UploadDataCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                partFailed = true;
            }
            if (uploadComplete != null)
            {
                uploadComplete.Set();
            }
        }

        private static void Client_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            // Skips reports at or past the part's full length, so the end of a part is never
            // reported from here; for an empty file the part length is 0 and every report is
            // skipped.
            if (e.BytesSent >= currentUploadingFilePartLength)
            {
                return;
            }

            // Whole-file progress is the bytes of finished parts plus the bytes of the current
            // part, over the file length.
            var progress = new UploadProgressChangedEventArgs1(
                currentUploadingFileBytesSent + e.BytesSent,
                currentUploadingFileTotalLength);

            if (progress.ProgressPercentage != oldProgress)
            {
                UploadingFileProgress?.Invoke(currentUploadingFile, progress);
                oldProgress = progress.ProgressPercentage;
            }
        }

        /// <summary>
        /// POSTs an empty body to the session's Cancel address; failures are logged and not
        /// rethrown.
        /// </summary>
        private static void CancelUploadFilesToQServer(WebClient client, string uploadId)
        {
            try
            {
                client.UploadData(string.Format("{1}{0}/Cancel", uploadId, ServerUrl), "POST", new byte[0]);
            }
            catch (Exception ex)
            {
                Log.Write(MultiLang.TR.Translate("AV43NQ-282", "Error while sending files to quality server"), ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// Same request shape as the cancel, to the Commit address, but it rethrows after logging
        /// so SendFilesToQServer clears the id it returns.
        /// </summary>
        private static void CommitUploadFilesToQServer(WebClient client, string uploadId)
        {
            try
            {
                client.UploadData(string.Format("{1}{0}/Commit", uploadId, ServerUrl), "POST", new byte[0]);
            }
            catch (Exception ex)
            {
                Log.Write(MultiLang.TR.Translate("AV43NQ-282", "Error while sending files to quality server"), ex, Log.LogType.Error);
                throw;
            }
        }

        /// <summary>
        /// The GET response body, read as UTF-8, is used as the session id as-is; any exception is
        /// logged and gives an empty string, which SendFilesToQServer treats as no session.
        /// </summary>
        private static string GetIdUploadFilesToQServer(WebClient client)
        {
            try
            {
                byte[] response = client.DownloadData(ServerUrl);
                if (response != null)
                {
                    return Encoding.UTF8.GetString(response);
                }
            }
            catch (Exception ex)
            {
                Log.Write(MultiLang.TR.Translate("AV43NQ-282", "Error while sending files to quality server"), ex, Log.LogType.Error);
            }
            return string.Empty;
        }

        /// <summary>
        /// Blocks until every file has been handled. Returns the committed session id, or an empty
        /// string when no session was opened, a file failed, the upload was broken off, or the
        /// commit threw.
        /// </summary>
        public static string SendFilesToQServer(IEnumerable<string> fileNames)
        {
            var failed = false;
            var uploadId = string.Empty;
            WebClient client = null;

            try
            {
                client = new WebClient();

                if (!breaked)
                {
                    uploadId = GetIdUploadFilesToQServer(client);

                    if (!string.IsNullOrEmpty(uploadId) && !breaked)
                    {
                        // Raised only once a session id exists, before any file is sent.
                        UploadFileStarted?.Invoke(null, EventArgs.Empty);

                        try
                        {
                            if (!breaked)
                            {
                                // Handlers are attached for this run only and removed in the
                                // finally block, even if sending throws.
                                client.UploadProgressChanged += Client_UploadProgressChanged;
                                client.UploadDataCompleted += Client_UploadDataCompleted;

                                // A failed file does not stop the loop; the remaining files are
                                // still sent, and the whole session is then cancelled.
                                foreach (var fileName in fileNames)
                                {
                                    if (breaked)
                                    {
                                        break;
                                    }

                                    if (!SendFileToQServer(client, uploadId, fileName))
                                    {
                                        failed = true;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            client.UploadProgressChanged -= Client_UploadProgressChanged;
                            client.UploadDataCompleted -= Client_UploadDataCompleted;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Write(MultiLang.TR.Translate("AV43NQ-282", "Error while sending files to quality server"), ex, Log.LogType.Error);
                // Clearing the id here means the finally block sends neither commit nor cancel,
                // and the caller gets an empty string.
                uploadId = string.Empty;
            }
            finally
            {
                if (!string.IsNullOrEmpty(uploadId))
                {
                    try
                    {
                        // A cancel also clears the id, so the caller never receives the id of a
                        // cancelled session.
                        if (failed || breaked)
                        {
                            CancelUploadFilesToQServer(client, uploadId);
                            uploadId = string.Empty;
                        }
                        else
                        {
                            CommitUploadFilesToQServer(client, uploadId);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(MultiLang.TR.Translate("AV43RQ-283", "Error while commiting/canceling upload files to quality server"), ex, Log.LogType.Error);
                        uploadId = string.Empty;
                    }
                }

                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }

            if (breaked)
            {
                // Raised with an empty sender, after SendFileToQServer may already have raised it
                // for the file in progress.
                UploadFileBreaked?.Invoke(string.Empty, EventArgs.Empty);
            }

            breaked = false;
            return uploadId;
        }

        /// <summary>
        /// Returns true when the file was read and every part finished without error. A path that
        /// does not exist also returns true, without sending anything or raising events.
        /// </summary>
        private static bool SendFileToQServer(WebClient client, string uploadId, string fileName)
        {
            bool sent = true;
            // Resets the shared per-file state, since the progress handler reads these fields
            // while this file's parts upload.
            partFailed = false;
            oldProgress = -1;
            currentUploadingFile = string.Empty;
            currentUploadingFileTotalLength = 0;
            currentUploadingFilePartLength = 0;
            currentUploadingFileBytesSent = 0;

            try
            {
                var fileInfo = new FileInfo(fileName);
                if (fileInfo.Exists)
                {
                    long totalLength = fileInfo.Length;

                    var parts = new Dictionary<string, long>();
                    long totalLengthCounter = 0;
                    // Split files get a fresh GUID per part and single-part files the literal key
                    // "one"; the key becomes the part segment of the URL.
                    if (totalLength > MAX_UPLOAD_SIZE)
                    {
                        // Adds one offset per 5 MiB step while the offset stays within the file
                        // length.
                        while (totalLengthCounter <= totalLength)
                        {
                            parts.Add(Guid.NewGuid().ToString(), totalLengthCounter);
                            totalLengthCounter += MAX_UPLOAD_SIZE;
                        }
                    }
                    else
                    {
                        parts.Add("one", 0);
                    }

                    if (!breaked)
                    {
                        // Start Transfer
                        using (var fileStream = fileInfo.OpenRead())
                        {
                            currentUploadingFile = fileInfo.Name;
                            currentUploadingFileTotalLength = totalLength;
                            currentUploadingFileBytesSent = 0;
                            currentUploadingFilePartLength = 0;
                            // Sized to one full part, or to the whole file when it is smaller.
                            byte[] fileBuffer = new byte[totalLength >= MAX_UPLOAD_SIZE ? MAX_UPLOAD_SIZE : totalLength];

                            foreach (var part in parts)
                            {
                                if (breaked)
                                {
                                    break;
                                }

                                // Adds the previous part's length before the new one replaces it;
                                // on the first part this adds 0.
                                currentUploadingFileBytesSent += currentUploadingFilePartLength;
                                var url = string.Format("{2}{0}/Parts/{1}?fileName={3}", uploadId, part.Key, ServerUrl, fileInfo.Name);

                                // Each part seeks to its own offset, so the read position does not
                                // depend on earlier reads.
                                fileStream.Seek(part.Value, SeekOrigin.Begin);

                                // A single part takes the whole file; otherwise a part is 5 MiB or
                                // whatever remains, for example 2 MiB for the part at offset 10
                                // MiB of a 12 MiB file.
                                currentUploadingFilePartLength = part.Key == "one"
                                    ? totalLength
                                    : (totalLength - part.Value >= MAX_UPLOAD_SIZE ? MAX_UPLOAD_SIZE : totalLength - part.Value);

                                // Typically only the last, shorter part triggers a resize, so the
                                // posted array length matches the part exactly.
                                if (fileBuffer.Length != currentUploadingFilePartLength)
                                {
                                    Array.Resize(ref fileBuffer, (int)currentUploadingFilePartLength);
                                }

                                Array.Clear(fileBuffer, 0, fileBuffer.Length);
                                fileStream.Read(fileBuffer, 0, (int)currentUploadingFilePartLength);

                                if (uploadComplete == null)
                                {
                                    uploadComplete = new ManualResetEvent(false);
                                }
                                // Reset before each part so that WaitOne blocks until this part's
                                // completion handler sets it.
                                uploadComplete.Reset();

                                if (!breaked)
                                {
                                    // The async upload plus a blocking wait keeps this call
                                    // synchronous while still producing UploadProgressChanged
                                    // callbacks.
                                    client.UploadDataAsync(new Uri(url), fileBuffer);
                                    uploadComplete.WaitOne();
                                }
                            }
                        }

                        if (!breaked)
                        {
                            UploadFileComplete?.Invoke(currentUploadingFile, EventArgs.Empty);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Marks the file failed and releases any waiter; errors after a break are not
                // logged or raised as errors, and the break is reported through UploadFileBreaked
                // instead.
                sent = false;
                uploadComplete?.Set();
                if (!breaked)
                {
                    Log.Write(MultiLang.TR.Translate("AV43NQ-282", "Error while sending files to quality server"), ex, Log.LogType.Error);
                    UploadFileError?.Invoke(ex, EventArgs.Empty);
                }
            }
            finally
            {
                // Closed after every file, so the next file creates a new event.
                uploadComplete?.Close();
                uploadComplete = null;
            }

            if (breaked)
            {
                UploadFileBreaked?.Invoke(currentUploadingFile, EventArgs.Empty);
            }
            // False if reading or sending threw, or if any part's upload reported an error.
            return sent && !partFailed;
        }
    }
}
