using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Alnotor.PocketSetup
{
    /// <summary>
    /// A string of the CE installer manifest (the ".000" file of a CE CAB).
    /// </summary>
    public class CabCEString
    {
        public ushort Id;
        public string Data { get; set; }
    }

    /// <summary>
    /// A shortcut of the manifest: its target and the string ids of its path.
    /// </summary>
    public class CabCELink
    {
        public ushort Id, Unknown, BaseDir, Target, Type;
        public ushort[] Spec;

        public override string ToString()
        {
            return string.Format("{0}:{1}->{2}", Type == 0 ? "dir" : "file", string.Join(",", Spec), Target);
        }
    }

    /// <summary>
    /// A registry value of the manifest. Data holds one pair: the value name and its value
    /// (string, int, string[] or byte[], after the type flags).
    /// </summary>
    public class CabCERegKey
    {
        public ushort Id, Hive, Substitution;
        public uint Flags;
        public object Data { get; set; }
    }

    /// <summary>
    /// Reads and writes the CE installer manifest "*.000": a 100-byte "MSCE" header with the counts
    /// and offsets of the sections (strings, directories, files, registry hives, registry keys,
    /// links), then the application and provider names and the sections. Strings and registry
    /// values can be changed; Save writes the sections back with new offsets.
    /// </summary>
    public class File000
    {
        private const uint TypeMask = 0x00010001, TypeString = 0, TypeMultiString = 0x00010000, TypeDword = 0x00010001, TypeBinary = 0x00000001;

        private readonly byte[] header;
        private readonly string appName, provider, unsupported;
        private readonly List<byte[]> dirs = new List<byte[]>(), files = new List<byte[]>(), hives = new List<byte[]>();

        public List<CabCEString> Strings { get; private set; }
        public List<CabCERegKey> Keys { get; private set; }
        public List<CabCELink> Links { get; private set; }

        public File000(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            if (b.Length < 100 || Encoding.ASCII.GetString(b, 0, 4) != "MSCE")
                throw new InvalidDataException(path);
            header = new byte[100];
            Array.Copy(b, header, 100);
            Func<int, ushort> u16 = o => BitConverter.ToUInt16(b, o);
            Func<int, int> u32 = o => BitConverter.ToInt32(b, o);
            appName = ZString(b, u16(84), u16(86));
            provider = ZString(b, u16(88), u16(90));
            unsupported = ZString(b, u16(92), u16(94));

            Strings = new List<CabCEString>();
            int offset = u32(60);
            for (int i = 0; i < u16(48); i++)
            {
                int len = u16(offset + 2);
                Strings.Add(new CabCEString { Id = u16(offset), Data = ZString(b, offset + 4, len) });
                offset += 4 + len;
            }
            ReadRaw(b, u32(64), u16(50), 4, 2, dirs);
            ReadRaw(b, u32(68), u16(52), 12, 10, files);
            ReadRaw(b, u32(72), u16(54), 8, 6, hives);

            Keys = new List<CabCERegKey>();
            offset = u32(76);
            for (int i = 0; i < u16(56); i++)
            {
                var k = new CabCERegKey { Id = u16(offset), Hive = u16(offset + 2), Substitution = u16(offset + 4), Flags = BitConverter.ToUInt32(b, offset + 6) };
                int len = u16(offset + 10);
                k.Data = ReadValue(b, offset + 12, len, k.Flags);
                Keys.Add(k);
                offset += 12 + len;
            }

            Links = new List<CabCELink>();
            offset = u32(80);
            for (int i = 0; i < u16(58); i++)
            {
                var l = new CabCELink { Id = u16(offset), Unknown = u16(offset + 2), BaseDir = u16(offset + 4), Target = u16(offset + 6), Type = u16(offset + 8) };
                int n = u16(offset + 10);
                l.Spec = new ushort[n];
                for (int j = 0; j < n; j++) l.Spec[j] = u16(offset + 12 + j * 2);
                Links.Add(l);
                offset += 12 + n * 2;
            }
        }

        private static string ZString(byte[] b, int offset, int len)
        {
            if (len == 0) return "";
            return Encoding.ASCII.GetString(b, offset, len).Split('\0')[0];
        }

        private static void ReadRaw(byte[] b, int offset, int count, int fixedLen, int lenAt, List<byte[]> into)
        {
            for (int i = 0; i < count; i++)
            {
                int len = fixedLen + BitConverter.ToUInt16(b, offset + lenAt);
                var item = new byte[len];
                Array.Copy(b, offset, item, 0, len);
                into.Add(item);
                offset += len;
            }
        }

        private static Dictionary<string, object> ReadValue(byte[] b, int offset, int len, uint flags)
        {
            int nameEnd = Array.IndexOf(b, (byte)0, offset, len);
            string name = Encoding.ASCII.GetString(b, offset, nameEnd - offset);
            int vo = nameEnd + 1, vlen = offset + len - vo;
            object value;
            switch (flags & TypeMask)
            {
                case TypeDword: value = BitConverter.ToInt32(b, vo); break;
                case TypeMultiString: value = Encoding.ASCII.GetString(b, vo, vlen).TrimEnd('\0').Split('\0'); break;
                case TypeBinary: var bin = new byte[vlen]; Array.Copy(b, vo, bin, 0, vlen); value = bin; break;
                default: value = Encoding.ASCII.GetString(b, vo, vlen).TrimEnd('\0'); break;
            }
            return new Dictionary<string, object> { { name, value } };
        }

        private static byte[] WriteValue(object data, uint flags)
        {
            var ms = new MemoryStream();
            foreach (var pair in (Dictionary<string, object>)data)
            {
                var name = Encoding.ASCII.GetBytes(pair.Key + "\0");
                ms.Write(name, 0, name.Length);
                byte[] v;
                switch (flags & TypeMask)
                {
                    case TypeDword: v = BitConverter.GetBytes(Convert.ToInt32(pair.Value)); break;
                    case TypeMultiString: v = Encoding.ASCII.GetBytes(string.Join("\0", (string[])pair.Value) + "\0\0"); break;
                    case TypeBinary: v = (byte[])pair.Value; break;
                    default: v = Encoding.ASCII.GetBytes(pair.Value + "\0"); break;
                }
                ms.Write(v, 0, v.Length);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Writes the manifest with its current strings, keys and links. False on an I/O error.
        /// </summary>
        public bool Save(string path)
        {
            try
            {
                var ms = new MemoryStream();
                var w = new BinaryWriter(ms);
                w.Write(header);
                Func<string, ushort[]> name = s =>
                {
                    if (string.IsNullOrEmpty(s)) return new ushort[] { 0, 0 };
                    var at = (ushort)ms.Position;
                    var bytes = Encoding.ASCII.GetBytes(s + "\0");
                    w.Write(bytes);
                    return new[] { at, (ushort)bytes.Length };
                };
                var an = name(appName); var pn = name(provider); var un = name(unsupported);
                var offsets = new int[6];

                offsets[0] = (int)ms.Position;
                foreach (var s in Strings)
                {
                    var bytes = Encoding.ASCII.GetBytes((s.Data ?? "") + "\0");
                    w.Write(s.Id); w.Write((ushort)bytes.Length); w.Write(bytes);
                }
                offsets[1] = (int)ms.Position; foreach (var d in dirs) w.Write(d);
                offsets[2] = (int)ms.Position; foreach (var f in files) w.Write(f);
                offsets[3] = (int)ms.Position; foreach (var h in hives) w.Write(h);
                offsets[4] = (int)ms.Position;
                foreach (var k in Keys)
                {
                    var v = WriteValue(k.Data, k.Flags);
                    w.Write(k.Id); w.Write(k.Hive); w.Write(k.Substitution); w.Write(k.Flags); w.Write((ushort)v.Length); w.Write(v);
                }
                offsets[5] = (int)ms.Position;
                foreach (var l in Links)
                {
                    w.Write(l.Id); w.Write(l.Unknown); w.Write(l.BaseDir); w.Write(l.Target); w.Write(l.Type); w.Write((ushort)l.Spec.Length);
                    foreach (var sp in l.Spec) w.Write(sp);
                }
                w.Flush();
                byte[] b = ms.ToArray();
                Action<int, int> put32 = (o, v) => BitConverter.GetBytes(v).CopyTo(b, o);
                Action<int, int> put16 = (o, v) => BitConverter.GetBytes((ushort)v).CopyTo(b, o);
                put32(8, b.Length);
                put16(48, Strings.Count); put16(56, Keys.Count); put16(58, Links.Count);
                for (int i = 0; i < 6; i++) put32(60 + i * 4, offsets[i]);
                put16(84, an[0]); put16(86, an[1]); put16(88, pn[0]); put16(90, pn[1]); put16(92, un[0]); put16(94, un[1]);
                File.WriteAllBytes(path, b);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }
    }
}
