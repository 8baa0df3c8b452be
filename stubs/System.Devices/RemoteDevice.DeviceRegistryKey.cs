// Stand-in for the desktop RAPI wrapper's RemoteDevice.DeviceRegistryKey (System.Devices): a key of the docked
// device's registry. The registry is the file Registry.xml in the device's folder (see RemoteDevice.cs):
//   <Registry><Key Name="HKEY_LOCAL_MACHINE"><Key Name="SOFTWARE"> ... <Value Name="x" Type="String">text</Value>
// Value types: String, DWord (int), QWord (long), MultiString (<String> children), Binary (hex digits). Every
// call reads the file; every change writes it back. Key and value names match without regard to case.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace System.Devices
{
    public partial class RemoteDevice
    {
        /// <summary>A key of the device registry.</summary>
        public class DeviceRegistryKey : IDisposable
        {
            private readonly RemoteDevice device;
            private readonly string[] path;

            internal DeviceRegistryKey(RemoteDevice device, string path)
            {
                this.device = device;
                this.path = SplitKeyPath(path);
            }

            /// <summary>Opens a subkey; null when it does not exist.</summary>
            public DeviceRegistryKey OpenSubKey(string name)
            {
                return OpenSubKey(name, false);
            }

            /// <summary>Opens a subkey; null when it does not exist.</summary>
            public DeviceRegistryKey OpenSubKey(string name, bool writable)
            {
                string[] sub = path.Concat(SplitKeyPath(name)).ToArray();
                lock (typeof(RemoteDevice))
                {
                    XmlDocument doc = Load();
                    if (FindKey(doc, sub, false) == null)
                        return null;
                }
                return new DeviceRegistryKey(device, string.Join("\\", sub));
            }

            /// <summary>Opens a subkey, creating it and the keys on its way where missing.</summary>
            public DeviceRegistryKey CreateSubKey(string name)
            {
                string[] sub = path.Concat(SplitKeyPath(name)).ToArray();
                lock (typeof(RemoteDevice))
                {
                    XmlDocument doc = Load();
                    FindKey(doc, sub, true);
                    Save(doc);
                }
                return new DeviceRegistryKey(device, string.Join("\\", sub));
            }

            /// <summary>A value of the key ("" = the default value); <paramref name="defaultValue"/> when missing.</summary>
            public object GetValue(string name, object defaultValue)
            {
                lock (typeof(RemoteDevice))
                {
                    XmlElement value = FindValue(ExistingKey(Load()), name);
                    return value == null ? defaultValue : ReadValue(value);
                }
            }

            /// <summary>Names of the key's values.</summary>
            public string[] GetValueNames()
            {
                lock (typeof(RemoteDevice))
                {
                    return ExistingKey(Load()).ChildNodes.OfType<XmlElement>()
                        .Where(e => e.Name == "Value")
                        .Select(e => e.GetAttribute("Name"))
                        .ToArray();
                }
            }

            /// <summary>
            /// Sets a value: int/uint as DWord, long/ulong as QWord, string[] as MultiString, byte[] as Binary,
            /// anything else as its text.
            /// </summary>
            public void SetValue(string name, object value)
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                lock (typeof(RemoteDevice))
                {
                    XmlDocument doc = Load();
                    XmlElement key = ExistingKey(doc);
                    XmlElement element = FindValue(key, name);
                    if (element == null)
                    {
                        element = doc.CreateElement("Value");
                        element.SetAttribute("Name", name ?? "");
                        key.AppendChild(element);
                    }
                    element.RemoveAll();
                    element.SetAttribute("Name", name ?? "");
                    if (value is int || value is uint)
                    {
                        element.SetAttribute("Type", "DWord");
                        element.InnerText = (value is int ? (int)value : unchecked((int)(uint)value)).ToString(CultureInfo.InvariantCulture);
                    }
                    else if (value is long || value is ulong)
                    {
                        element.SetAttribute("Type", "QWord");
                        element.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
                    }
                    else if (value is string[])
                    {
                        element.SetAttribute("Type", "MultiString");
                        foreach (string s in (string[])value)
                            element.AppendChild(doc.CreateElement("String")).InnerText = s;
                    }
                    else if (value is byte[])
                    {
                        element.SetAttribute("Type", "Binary");
                        element.InnerText = BitConverter.ToString((byte[])value).Replace("-", "");
                    }
                    else
                    {
                        element.SetAttribute("Type", "String");
                        element.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
                    }
                    Save(doc);
                }
            }

            /// <summary>Deletes a value; RapiException (error 2) when it does not exist.</summary>
            public void DeleteValue(string name)
            {
                lock (typeof(RemoteDevice))
                {
                    XmlDocument doc = Load();
                    XmlElement value = FindValue(ExistingKey(doc), name);
                    if (value == null)
                        throw new RapiException(RapiException.ERROR_FILE_NOT_FOUND, "The registry value does not exist: " + name);
                    value.ParentNode.RemoveChild(value);
                    Save(doc);
                }
            }

            public void Close()
            {
            }

            public void Dispose()
            {
                Close();
            }

            private static string[] SplitKeyPath(string name)
            {
                return (name ?? "").Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            }

            private string RegistryFile
            {
                get { return Path.Combine(device.Folder, "Registry.xml"); }
            }

            private XmlDocument Load()
            {
                XmlDocument doc = new XmlDocument();
                if (File.Exists(RegistryFile))
                    doc.Load(RegistryFile);
                else
                    doc.AppendChild(doc.CreateElement("Registry"));
                return doc;
            }

            private void Save(XmlDocument doc)
            {
                doc.Save(RegistryFile);
            }

            private XmlElement ExistingKey(XmlDocument doc)
            {
                XmlElement key = FindKey(doc, path, false);
                if (key == null)
                    throw new RapiException(RapiException.ERROR_FILE_NOT_FOUND, "The registry key does not exist: " + string.Join("\\", path));
                return key;
            }

            // The hive (first name) always exists.
            private static XmlElement FindKey(XmlDocument doc, string[] names, bool create)
            {
                XmlElement current = doc.DocumentElement;
                for (int i = 0; i < names.Length; i++)
                {
                    XmlElement next = current.ChildNodes.OfType<XmlElement>()
                        .FirstOrDefault(e => e.Name == "Key" && string.Equals(e.GetAttribute("Name"), names[i], StringComparison.OrdinalIgnoreCase));
                    if (next == null)
                    {
                        if (!create && i > 0)
                            return null;
                        next = doc.CreateElement("Key");
                        next.SetAttribute("Name", names[i]);
                        current.AppendChild(next);
                    }
                    current = next;
                }
                return current;
            }

            private static XmlElement FindValue(XmlElement key, string name)
            {
                return key.ChildNodes.OfType<XmlElement>()
                    .FirstOrDefault(e => e.Name == "Value" && string.Equals(e.GetAttribute("Name"), name ?? "", StringComparison.OrdinalIgnoreCase));
            }

            private static object ReadValue(XmlElement value)
            {
                string text = value.InnerText;
                switch (value.GetAttribute("Type"))
                {
                    case "DWord":
                        return int.Parse(text, CultureInfo.InvariantCulture);
                    case "QWord":
                        return long.Parse(text, CultureInfo.InvariantCulture);
                    case "MultiString":
                        return value.ChildNodes.OfType<XmlElement>().Select(e => e.InnerText).ToArray();
                    case "Binary":
                        byte[] bytes = new byte[text.Length / 2];
                        for (int i = 0; i < bytes.Length; i++)
                            bytes[i] = byte.Parse(text.Substring(i * 2, 2), NumberStyles.HexNumber);
                        return bytes;
                    default:
                        return text;
                }
            }
        }
    }
}
