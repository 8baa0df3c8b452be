// Stand-in for SharpAdbClient's SyncService, FileStatistics, UnixFileMode and LinuxPath: file transfer to and
// from an Android device and its paths. The device is a folder on this machine (SimulatedDevice.cs): a push
// writes a file under its fs/ folder, a pull reads one, a listing or stat looks at what is there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace SharpAdbClient
{
    /// <summary>Unix file type bits of a device file.</summary>
    [Flags]
    public enum UnixFileMode
    {
        Directory = 0x4000,
        Regular = 0x8000
    }

    /// <summary>What the device tells of a file; FileMode 0 when the file does not exist.</summary>
    public class FileStatistics
    {
        public string Path { get; set; }

        public UnixFileMode FileMode { get; set; }

        public int Size { get; set; }

        public DateTime Time { get; set; }
    }

    /// <summary>Moves files to and from a device.</summary>
    public class SyncService : IDisposable
    {
        private const int ChunkSize = 64 * 1024;

        private readonly IAdbSocket socket;
        private readonly DeviceData device;

        public SyncService(DeviceData device)
            : this(Factories.AdbSocketFactory(AdbClient.Instance.EndPoint), device)
        {
        }

        public SyncService(IAdbSocket socket, DeviceData device)
        {
            if (device == null)
                throw new ArgumentNullException("device");
            this.socket = socket;
            this.device = device;
        }

        /// <summary>
        /// Writes the stream to a device file (its folders are made where missing), reporting progress in percent.
        /// </summary>
        public void Push(Stream stream, string remotePath, int permissions, DateTime timestamp, IProgress<int> progress, CancellationToken cancellationToken)
        {
            string path = device.Device.MapPath(remotePath);
            if (Directory.Exists(path))
                throw new IOException("Failed to push " + remotePath + ": Is a directory");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Copy(stream, path, null, progress, cancellationToken);
            File.SetLastWriteTime(path, timestamp);
        }

        /// <summary>Reads a device file into the stream, reporting progress in percent.</summary>
        public void Pull(string remotePath, Stream stream, IProgress<int> progress, CancellationToken cancellationToken)
        {
            string path = device.Device.MapPath(remotePath);
            if (!File.Exists(path))
                throw new FileNotFoundException("Failed to pull " + remotePath + ": No such file or directory", remotePath);
            Copy(null, path, stream, progress, cancellationToken);
        }

        /// <summary>The entries of a device folder, "." and ".." first; empty when it does not exist.</summary>
        public IEnumerable<FileStatistics> GetDirectoryListing(string remotePath)
        {
            var result = new List<FileStatistics>();
            string path = device.Device.MapPath(remotePath);
            if (!Directory.Exists(path))
                return result;
            result.Add(Stat(path, "."));
            result.Add(Stat(path, ".."));
            foreach (string entry in Directory.GetFileSystemEntries(path).OrderBy(e => e, StringComparer.Ordinal))
                result.Add(Stat(entry, System.IO.Path.GetFileName(entry)));
            return result;
        }

        internal FileStatistics Stat(string remotePath)
        {
            return Stat(device.Device.MapPath(remotePath), remotePath);
        }

        public void Dispose()
        {
            if (socket != null)
                socket.Dispose();
        }

        private static FileStatistics Stat(string path, string name)
        {
            var stat = new FileStatistics { Path = name };
            if (Directory.Exists(path))
            {
                stat.FileMode = UnixFileMode.Directory | (UnixFileMode)Convert.ToInt32("771", 8);
                stat.Time = Directory.GetLastWriteTime(path);
            }
            else if (File.Exists(path))
            {
                stat.FileMode = UnixFileMode.Regular | (UnixFileMode)Convert.ToInt32("660", 8);
                stat.Size = (int)new FileInfo(path).Length;
                stat.Time = File.GetLastWriteTime(path);
            }
            return stat;
        }

        // Copies the stream to the file (source given) or the file to the stream (target given).
        private static void Copy(Stream source, string path, Stream target, IProgress<int> progress, CancellationToken cancellationToken)
        {
            using (Stream file = source != null ? File.Create(path) : File.OpenRead(path))
            {
                Stream from = source ?? file;
                Stream to = target ?? file;
                long length = from.CanSeek ? from.Length - from.Position : 0;
                long done = 0;
                byte[] buffer = new byte[ChunkSize];
                int count;
                while ((count = from.Read(buffer, 0, buffer.Length)) > 0)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    to.Write(buffer, 0, count);
                    done += count;
                    if (progress != null && length > 0)
                        progress.Report((int)(done * 100 / length));
                }
                if (progress != null && length == 0)
                    progress.Report(100);
            }
        }
    }

    /// <summary>Paths on the device (Unix style).</summary>
    public static class LinuxPath
    {
        private const char Separator = '/';

        /// <summary>Joins path parts with "/"; a rooted part starts over.</summary>
        public static string Combine(params string[] paths)
        {
            var result = new StringBuilder();
            foreach (string part in paths)
            {
                if (string.IsNullOrEmpty(part))
                    continue;
                if (IsPathRooted(part))
                    result.Clear();
                else if (result.Length > 0 && result[result.Length - 1] != Separator)
                    result.Append(Separator);
                result.Append(part);
            }
            return result.ToString();
        }

        /// <summary>The folder part of a path: "/a/b/c" gives "/a/b", "/a" gives "/", "a" gives "".</summary>
        public static string GetDirectoryName(string path)
        {
            if (path == null)
                return null;
            string trimmed = path.Length > 1 ? path.TrimEnd(Separator) : path;
            int index = trimmed.LastIndexOf(Separator);
            if (index < 0)
                return string.Empty;
            return index == 0 ? "/" : trimmed.Substring(0, index);
        }

        /// <summary>The name after the last "/".</summary>
        public static string GetFileName(string path)
        {
            if (path == null)
                return null;
            return path.Substring(path.LastIndexOf(Separator) + 1);
        }

        public static bool IsPathRooted(string path)
        {
            return !string.IsNullOrEmpty(path) && path[0] == Separator;
        }

        /// <summary>The path quoted for the device shell.</summary>
        public static string Quote(string path)
        {
            return "'" + path.Replace("'", "'\\''") + "'";
        }
    }
}
