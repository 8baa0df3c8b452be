// Stand-in for WiX DTF's Microsoft.Deployment.Compression.Cab.CabInfo, which packs and unpacks Microsoft
// cabinet (.cab) files through Windows' cabinet.dll. This one reads and writes the cabinet format itself:
//   header "MSCF" (36 bytes: sizes, offset of the first file entry, version 1.3, folder and file counts, flags),
//   folder entries (offset of the first data block, block count, compression type), file entries (size, offset in
//   the folder's data, folder index, DOS date and time, attributes, name ending in 0), then data blocks
//   (checksum, stored size, size, bytes) of at most 32 KB of a folder's data each.
// Unpack reads one-cabinet archives stored uncompressed or in MSZIP (each block "CK" + deflate, the history of
// earlier blocks carried over); PackFiles writes one folder stored uncompressed (CompressionLevel.None).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Microsoft.Deployment.Compression.Cab
{
    /// <summary>A cabinet file.</summary>
    public class CabInfo
    {
        private const int BlockSize = 32768;
        private const ushort CompressNone = 0;
        private const ushort CompressMsZip = 1;

        private readonly string path;

        public CabInfo(string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            this.path = path;
        }

        /// <summary>Extracts every file of the cabinet into the folder (made where missing).</summary>
        public void Unpack(string destDirectory)
        {
            byte[] cab = File.ReadAllBytes(path);
            if (cab.Length < 36 || Encoding.ASCII.GetString(cab, 0, 4) != "MSCF")
                throw new InvalidDataException("Not a cabinet file: " + path);
            int filesOffset = BitConverter.ToInt32(cab, 16);
            int folderCount = BitConverter.ToUInt16(cab, 26);
            int fileCount = BitConverter.ToUInt16(cab, 28);
            int flags = BitConverter.ToUInt16(cab, 30);
            if ((flags & 0x0003) != 0)
                throw new NotSupportedException("Cabinets spanning several files are not supported: " + path);
            int position = 36;
            int folderReserve = 0;
            int dataReserve = 0;
            if ((flags & 0x0004) != 0)
            {
                int headerReserve = BitConverter.ToUInt16(cab, 36);
                folderReserve = cab[38];
                dataReserve = cab[39];
                position = 40 + headerReserve;
            }

            var folders = new List<byte[]>();
            for (int i = 0; i < folderCount; i++)
            {
                int dataOffset = BitConverter.ToInt32(cab, position);
                int blockCount = BitConverter.ToUInt16(cab, position + 4);
                int compression = BitConverter.ToUInt16(cab, position + 6) & 0x000F;
                folders.Add(ReadFolder(cab, dataOffset, blockCount, compression, dataReserve));
                position += 8 + folderReserve;
            }

            Directory.CreateDirectory(destDirectory);
            position = filesOffset;
            for (int i = 0; i < fileCount; i++)
            {
                int size = BitConverter.ToInt32(cab, position);
                int offset = BitConverter.ToInt32(cab, position + 4);
                int folder = BitConverter.ToUInt16(cab, position + 8);
                int date = BitConverter.ToUInt16(cab, position + 10);
                int time = BitConverter.ToUInt16(cab, position + 12);
                int attributes = BitConverter.ToUInt16(cab, position + 14);
                int nameStart = position + 16;
                int nameEnd = Array.IndexOf(cab, (byte)0, nameStart);
                Encoding encoding = (attributes & 0x80) != 0 ? Encoding.UTF8 : Encoding.Default;
                string name = encoding.GetString(cab, nameStart, nameEnd - nameStart);
                position = nameEnd + 1;

                string target = Path.Combine(destDirectory, name.Replace('\\', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                using (var stream = File.Create(target))
                    stream.Write(folders[folder], offset, size);
                File.SetLastWriteTime(target, FromDosTime(date, time));
            }
        }

        /// <summary>
        /// Writes the cabinet anew from files of <paramref name="sourceDirectory"/>: sourceFileNames[i] is stored
        /// under fileNames[i] (the source names when null), in that order, uncompressed. The handler, if any, is
        /// called after each file.
        /// </summary>
        public void PackFiles(string sourceDirectory, IList<string> sourceFileNames, IList<string> fileNames, CompressionLevel compLevel, EventHandler progressHandler)
        {
            if (fileNames == null)
                fileNames = sourceFileNames;
            if (fileNames.Count != sourceFileNames.Count)
                throw new ArgumentOutOfRangeException("fileNames", "The name lists differ in length.");

            var data = new MemoryStream();
            var entries = new MemoryStream();
            var entryWriter = new BinaryWriter(entries);
            for (int i = 0; i < sourceFileNames.Count; i++)
            {
                string source = Path.Combine(sourceDirectory, sourceFileNames[i]);
                byte[] content = File.ReadAllBytes(source);
                DateTime modified = File.GetLastWriteTime(source);
                byte[] name = Encoding.UTF8.GetBytes(fileNames[i].Replace('/', '\\'));
                bool ascii = Array.TrueForAll(name, b => b < 0x80);
                entryWriter.Write((uint)content.Length);
                entryWriter.Write((uint)data.Length);
                entryWriter.Write((ushort)0);
                entryWriter.Write((ushort)(((modified.Year - 1980) << 9) | (modified.Month << 5) | modified.Day));
                entryWriter.Write((ushort)((modified.Hour << 11) | (modified.Minute << 5) | (modified.Second / 2)));
                entryWriter.Write((ushort)(0x20 | (ascii ? 0 : 0x80)));
                entryWriter.Write(name);
                entryWriter.Write((byte)0);
                data.Write(content, 0, content.Length);
                if (progressHandler != null)
                    progressHandler(this, EventArgs.Empty);
            }

            byte[] folderData = data.ToArray();
            int blockCount = (folderData.Length + BlockSize - 1) / BlockSize;
            int filesOffset = 36 + 8;
            int dataOffset = filesOffset + (int)entries.Length;
            int total = dataOffset + blockCount * 8 + folderData.Length;

            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("MSCF"));
                writer.Write(0u);
                writer.Write((uint)total);
                writer.Write(0u);
                writer.Write((uint)filesOffset);
                writer.Write(0u);
                writer.Write((byte)3);
                writer.Write((byte)1);
                writer.Write((ushort)1);
                writer.Write((ushort)sourceFileNames.Count);
                writer.Write((ushort)0);
                writer.Write((ushort)0);
                writer.Write((ushort)0);

                writer.Write((uint)dataOffset);
                writer.Write((ushort)blockCount);
                writer.Write(CompressNone);

                writer.Write(entries.ToArray());

                for (int offset = 0; offset < folderData.Length; offset += BlockSize)
                {
                    int size = Math.Min(BlockSize, folderData.Length - offset);
                    writer.Write(0u); // no checksum
                    writer.Write((ushort)size);
                    writer.Write((ushort)size);
                    writer.Write(folderData, offset, size);
                }
            }
        }

        // The folder's data: its blocks one after another, uncompressed.
        private static byte[] ReadFolder(byte[] cab, int position, int blockCount, int compression, int dataReserve)
        {
            if (compression != CompressNone && compression != CompressMsZip)
                throw new NotSupportedException("Cabinet compression type " + compression + " is not supported.");
            var result = new MemoryStream();
            for (int i = 0; i < blockCount; i++)
            {
                int stored = BitConverter.ToUInt16(cab, position + 4);
                int size = BitConverter.ToUInt16(cab, position + 6);
                int start = position + 8 + dataReserve;
                if (compression == CompressNone)
                    result.Write(cab, start, size);
                else
                    InflateMsZipBlock(cab, start, stored, size, result);
                position = start + stored;
            }
            return result.ToArray();
        }

        // An MSZIP block is "CK" and a deflate stream that may refer back to the last 32 KB of the folder's data:
        // that history is put before it as one stored deflate block, and its output dropped.
        private static void InflateMsZipBlock(byte[] cab, int start, int stored, int size, MemoryStream output)
        {
            if (cab[start] != 'C' || cab[start + 1] != 'K')
                throw new InvalidDataException("Bad MSZIP block.");
            int historyLength = (int)Math.Min(output.Length, BlockSize);
            var input = new MemoryStream();
            if (historyLength > 0)
            {
                input.WriteByte(0);
                input.WriteByte((byte)historyLength);
                input.WriteByte((byte)(historyLength >> 8));
                input.WriteByte((byte)~historyLength);
                input.WriteByte((byte)(~historyLength >> 8));
                input.Write(output.GetBuffer(), (int)output.Length - historyLength, historyLength);
            }
            input.Write(cab, start + 2, stored - 2);
            input.Position = 0;

            byte[] buffer = new byte[historyLength + size];
            using (var inflater = new DeflateStream(input, CompressionMode.Decompress))
            {
                int total = 0;
                int count;
                while (total < buffer.Length && (count = inflater.Read(buffer, total, buffer.Length - total)) > 0)
                    total += count;
                if (total != buffer.Length)
                    throw new InvalidDataException("Bad MSZIP block.");
            }
            output.Write(buffer, historyLength, size);
        }

        private static DateTime FromDosTime(int date, int time)
        {
            try
            {
                return new DateTime(1980 + (date >> 9), (date >> 5) & 0x0F, date & 0x1F, time >> 11, (time >> 5) & 0x3F, (time & 0x1F) * 2);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.Now;
            }
        }
    }
}
