using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using MultiLang;

namespace Alnotor.Mivanix.PassthroughDriver
{
    /// <summary>
    /// XML-serialized settings. The field initializers are the defaults when no file can be read,
    /// and also for any element a file omits, since XmlSerializer leaves unmatched fields at their
    /// initial values.
    /// </summary>
    public class Settings
    {
        public string FileName = @"C:\Program Files (x86)\ATOL\Drivers8\Bin_Free\Pdx1c.dll";
        public string Guid = "A26A3C20-9DC9-11D3-9DB9-0000E8DBEDCE";
        public string ClassName = "Addon.PDX45";
        /// <summary>
        /// Id of the database (app instance) the emulated mode exchanges with
        /// </summary>
        public string AppId;

        public static string AlnotorFolder
        {
            get
            {
                // C:\ProgramData\Alnotor
                return
                    Path.Combine(
                        Environment.GetFolderPath(
                            Environment.SpecialFolder.CommonApplicationData),
                        "Alnotor");
            }
        }

        /// <summary>
        /// Returns null instead of throwing on any failure, including a missing file or malformed
        /// XML; the error is logged.
        /// </summary>
        public static Settings Load(string filename)
        {
            try
            {
                // Construct an instance of the XmlSerializer with the type
                // of object that is being deserialized.
                var myXmlSerializer = new XmlSerializer(typeof(Settings));
                // To read the file, create an XmlReader.
                using (var myFileStream = XmlReader.Create(filename))
                {
                    // Call the Deserialize method and cast to the object type.
                    return (Settings)myXmlSerializer.Deserialize(myFileStream);
                }
            }
            catch (Exception ex)
            {
                Log.Write(string.Format(MultiLang.TR.Translate("Error deserializing from file {0}"), filename));
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Failures are logged and swallowed, so the caller gets no signal that nothing was
        /// written.
        /// </summary>
        public void Save(string filename)
        {
            try
            {
                // Construct an instance of the XmlSerializer with the type
                // of object that is being serialized.
                var myXmlSerializer = new XmlSerializer(typeof(Settings));
                // To write the file, create an XmlWriter.
                using (var myFileStream = XmlWriter.Create(filename))
                {
                    // Call the Serialize method.
                    myXmlSerializer.Serialize(myFileStream, this);
                }
            }
            catch (Exception ex)
            {
                Log.Write(string.Format(MultiLang.TR.Translate("Error serializing to file {0}"), filename));
                Log.Write(ex);
            }
        }

        /// <summary>
        /// DOSTUPSettings.xml takes precedence. EasySwitchSettings.xml is read only when the first
        /// is absent and the second exists. Falls back to a default Settings, so this never returns
        /// null.
        /// </summary>
        internal static Settings Load()
        {
            string fileName = Path.Combine(Path.Combine(AlnotorFolder, "Common"), "DOSTUPSettings.xml");
            if (!File.Exists(fileName))
            {
                string fileName2 = Path.Combine(Path.Combine(AlnotorFolder, "Common"), "EasySwitchSettings.xml");
                if (File.Exists(fileName2))
                {
                    fileName = fileName2;
                }
            }

            Settings settings = Load(fileName);
            if (settings == null)
            {
                settings = new Settings();
            }
            return settings;
        }

        /// <summary>
        /// Always writes DOSTUPSettings.xml, even when the settings came from
        /// EasySwitchSettings.xml, so the written file wins on the next Load.
        /// </summary>
        internal void Save()
        {
            Save(Path.Combine(Path.Combine(Settings.AlnotorFolder, "Common"), "DOSTUPSettings.xml"));
        }
    }
}
