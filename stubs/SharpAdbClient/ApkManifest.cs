// Stand-in for the APK reading of Android's package manager and of the SDK's aapt (shared by the SharpAdbClient
// and aapt stand-ins): the package name and version of an APK. The APK is a zip; its AndroidManifest.xml is
// Android binary XML (as built) or, in APKs made by hand, text XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace SharpAdbClient
{
    internal static class ApkManifest
    {
        /// <summary>
        /// Attributes of the &lt;manifest&gt; element of the APK's AndroidManifest.xml (binary or text XML), by
        /// local name (package, versionCode, versionName); null when the file is not an APK.
        /// </summary>
        internal static Dictionary<string, string> Read(string apkPath)
        {
            byte[] data;
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(apkPath))
                {
                    ZipArchiveEntry entry = zip.GetEntry("AndroidManifest.xml");
                    if (entry == null)
                        return null;
                    using (Stream stream = entry.Open())
                    using (var memory = new MemoryStream())
                    {
                        stream.CopyTo(memory);
                        data = memory.ToArray();
                    }
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
            var attributes = new Dictionary<string, string>();
            if (data.Length >= 8 && data[0] == 0x03 && data[1] == 0x00)
                ReadBinaryManifest(data, attributes);
            else
            {
                var doc = new XmlDocument();
                using (var stream = new MemoryStream(data))
                    doc.Load(stream);
                foreach (XmlAttribute attribute in doc.DocumentElement.Attributes)
                    attributes[attribute.LocalName] = attribute.Value;
            }
            return attributes;
        }

        // Android binary XML: chunks of (type u16, header size u16, size u32); the string pool (0x0001) holds
        // every name and string value; a start element (0x0102) lists its attributes (ns, name, raw value,
        // typed value: size u16, res0 u8, type u8, data u32).
        private static void ReadBinaryManifest(byte[] data, Dictionary<string, string> attributes)
        {
            string[] pool = new string[0];
            int position = 8;
            while (position + 8 <= data.Length)
            {
                int type = BitConverter.ToUInt16(data, position);
                int headerSize = BitConverter.ToUInt16(data, position + 2);
                int size = BitConverter.ToInt32(data, position + 4);
                if (size <= 0)
                    break;
                if (type == 0x0001)
                    pool = ReadStringPool(data, position, headerSize);
                else if (type == 0x0102)
                {
                    int element = position + headerSize;
                    if (pool[BitConverter.ToInt32(data, element + 4)] == "manifest")
                    {
                        int start = BitConverter.ToUInt16(data, element + 8);
                        int attributeSize = BitConverter.ToUInt16(data, element + 10);
                        int count = BitConverter.ToUInt16(data, element + 12);
                        for (int i = 0; i < count; i++)
                        {
                            int attribute = element + start + i * attributeSize;
                            string name = pool[BitConverter.ToInt32(data, attribute + 4)];
                            int raw = BitConverter.ToInt32(data, attribute + 8);
                            int valueType = data[attribute + 15];
                            int value = BitConverter.ToInt32(data, attribute + 16);
                            attributes[name] = raw >= 0 ? pool[raw] : valueType == 0x03 ? pool[value] : value.ToString();
                        }
                        return;
                    }
                }
                position += size;
            }
        }

        private static string[] ReadStringPool(byte[] data, int position, int headerSize)
        {
            int count = BitConverter.ToInt32(data, position + 8);
            bool utf8 = (BitConverter.ToInt32(data, position + 16) & 0x100) != 0;
            int stringsStart = position + BitConverter.ToInt32(data, position + 20);
            var strings = new string[count];
            for (int i = 0; i < count; i++)
            {
                int offset = stringsStart + BitConverter.ToInt32(data, position + headerSize + i * 4);
                if (utf8)
                {
                    // character count, then byte count, each 1 or 2 bytes
                    offset += (data[offset] & 0x80) != 0 ? 2 : 1;
                    int length = data[offset];
                    if ((length & 0x80) != 0)
                    {
                        length = ((length & 0x7F) << 8) | data[offset + 1];
                        offset += 2;
                    }
                    else
                        offset += 1;
                    strings[i] = Encoding.UTF8.GetString(data, offset, length);
                }
                else
                {
                    int length = BitConverter.ToUInt16(data, offset);
                    if ((length & 0x8000) != 0)
                    {
                        length = ((length & 0x7FFF) << 16) | BitConverter.ToUInt16(data, offset + 2);
                        offset += 4;
                    }
                    else
                        offset += 2;
                    strings[i] = Encoding.Unicode.GetString(data, offset, length * 2);
                }
            }
            return strings;
        }
    }
}
