namespace Special.Configuration
{
    using System;
    using System.Xml;
    using System.Collections;
    
    /// <summary>
    /// ConfigurationFile privides java.util.Preferences-like
    /// way to save application related settings in the
    /// standard application configuration file format
    /// 
    /// ConfigurationFile's constructor obtains the config file name
    /// which MUST also contain path to the file.
    /// Current version of this class ignores all xml tags except
    /// <appSettings>, during parsing and does not duplicate them 
    /// during file save
    /// 
    /// </summary>
    public class ConfigurationFile
    {
        /// <summary>
        /// XmlDocument object holding config file itself
        /// </summary>
        private XmlDocument xmlDocument;
        
        private string fileName;
        private AppSettingsSection appSettings = new AppSettingsSection();

        /// <summary>
        /// Constructor takes  full path to configuration file
        /// and loads it via XmlDocument object
        /// </summary>
        /// <param name="fileName">full file path</param>
        public ConfigurationFile(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            
            xmlDocument = new XmlDocument();
            // This throws if the file is missing or is not well-formed XML.
            xmlDocument.Load(fileName);
            XmlElement root = xmlDocument["configuration"];
            if (root == null)
                throw new ArgumentException("File does not contain <configuration> section.");
                
            // A missing appSettings section is allowed. The table stays empty, and SaveDocument
            // creates the element.
            XmlNode app = root["appSettings"];
            if (app != null)
            {
                ParseAppSettingsSection(app);
            }
            
            this.fileName = fileName;
        }

        /// <value>
        /// Bindable AppSettingsSection 
        /// </value>
        public AppSettingsSection AppSettings
        {
            get { return appSettings; }
        }
        
        /// <value>
        /// Get configuration file name
        /// </value>
        public string FileName
        {
            get { return fileName; }
        }
        
        /// <summary>
        /// Parses application settings section for parameters
        /// </summary>
        /// <param name="appSettingsNode"></param>
        private void ParseAppSettingsSection(XmlNode appSettingsNode)
        {
            foreach(XmlNode n in appSettingsNode.ChildNodes)
            {
                // Element names are matched case-insensitively, so <ADD> counts. Other child
                // nodes, such as comments, are skipped.
                if (n.Name.ToLower() == "add")
                {
                    XmlAttribute key = n.Attributes["key"];
                    XmlAttribute val = n.Attributes["value"];
                    if (key == null || val == null)
                        throw new XmlException("<add> tag should contain 'key' as 'value' attributes.", null);
                    
                    // A duplicate key throws ArgumentException. Under the table's ignore-case
                    // comparer, "Port" and "PORT" are duplicates.
                    appSettings.Add(key.Value, val.Value);
                }
            }
        }
        
        /// <summary>
        /// Specifies behavior of AppSettingsSection when
        /// document is saved
        /// </summary>
        /// <param name="appSettingsNode"></param>
        private void SyncAppSettingsSection(XmlNode appSettingsNode)
        {
            // The node is rebuilt from the table, so its comments and attributes are lost. Entries
            // come out in Hashtable order, not file order.
            appSettingsNode.RemoveAll(); // removes all previously-defined nodes first
            
            foreach(DictionaryEntry de in appSettings)
            {
                XmlNode add = appSettingsNode.OwnerDocument.CreateElement("add");
                XmlAttribute key = appSettingsNode.OwnerDocument.CreateAttribute("key");
                XmlAttribute val = appSettingsNode.OwnerDocument.CreateAttribute("value");
                // Only string keys and values are carried over. Any other type is cast to null
                // here.
                key.Value = de.Key as string;
                val.Value = de.Value as string;
                add.Attributes.Append(key);
                add.Attributes.Append(val);
                appSettingsNode.AppendChild(add);
            }
        }
        
        /// <summary>
        /// Wtites document to file and closes output stream
        /// </summary>
        public void SaveDocument()
        {
            SaveDocument(fileName);
        }
        
        /// <summary>
        /// Writes document to file and closes output stream
        /// </summary>
        /// <param name="fileName">file to save config to</param>
        private void SaveDocument(string fileName)
        {
            // The root is never null here, because the constructor rejects files without
            // <configuration>.
            XmlNode root = xmlDocument["configuration"];
            XmlNode app = root["appSettings"];
            if (app == null)
            {
                app = xmlDocument.CreateElement("appSettings");
                root.AppendChild(app);
            }
            SyncAppSettingsSection(app);

            // The whole loaded document is written back, so sections other than appSettings keep
            // their content.
            xmlDocument.Save(fileName);
        }

    }
    
    
    /// <summary>
    /// AppSettingsSection provides IDictionary
    /// name/value pairs access to appSettings section
    /// </summary>
    public class AppSettingsSection:Hashtable
    {
        /// <summary>
        /// The default comparer ignores case under the current culture.
        /// </summary>
        internal AppSettingsSection():base(StringComparer.CurrentCultureIgnoreCase)   {   }
        
        internal AppSettingsSection(StringComparer comparer):base(comparer)   {   }
        
        /// <summary>
        /// Adds key/value pair into the table
        /// This method improves performance by avoiding boxing
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(string key, string value)
        {
            base.Add (key, value);
        }
        
        /// <value>
        /// Access to dictionary:
        ///     String test = appSettings["test"];
        ///     appSettings["helloworld"] = "This is a test";
        /// </value>
        public string this[string key]
        {
            get 
            {
                // A missing key and a non-string value both read as "", never null.
                string s = base[key] as string;
                if (s == null)
                    return "";
                else
                    return s;
            }
            // The setter adds or overwrites. Add throws on an existing key.
            set {base[key] = value;}
        }

        /// <summary>
        /// Checks whether table contains value w/specified key.
        /// For backward compatibility only; keys are matched with the table's comparer.
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>True if it is in collection; false otherwise</returns>
        public bool Contains(string key)
        {
            // This uses the table's comparer, like the indexer's lookup. "port" is found when the
            // stored key is "Port".
            return key != null && base.ContainsKey(key);
        }
    }
}
