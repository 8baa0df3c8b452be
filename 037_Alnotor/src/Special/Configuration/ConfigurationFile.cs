/*
 * Holds an XML configuration file in memory as named sections of string key/value pairs and writes
 * them back on request. The constructor either builds an empty configuration root with an
 * appSettings element or loads the file and turns each element child of configuration into a
 * section, filled by ParseAppSettingsSection. Callers read and change sections through the
 * indexers, Join or AddSection. SaveDocument then rebuilds each section's element from its
 * dictionary inside the same XmlDocument and saves it to the path given at construction.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;

namespace Special.Configuration
{
  public class ConfigurationFile
  {
    private XmlDocument xmlDocument;
    private string fileName;
    private Dictionary<string, ConfigurationSettingsSection> sections = new Dictionary<string, ConfigurationSettingsSection>();

    public ConfigurationFile(string fileName)
    {
      if(fileName == null)
        throw new ArgumentNullException("fileName");

      xmlDocument = new XmlDocument();

      FileInfo appConfigFileInfo = new FileInfo(fileName);
      // A missing file is not an error; the path is only written on the first SaveDocument.
      if (appConfigFileInfo.Exists == false)
      {
        //create default Settings section
        XmlElement configNode = xmlDocument.CreateElement("configuration");
        xmlDocument.AppendChild(configNode);
        XmlElement appSettingsNode = xmlDocument.CreateElement("appSettings");
        configNode.AppendChild(appSettingsNode);
        AppSettingsSection appSection = new AppSettingsSection();
        sections.Add(appSection.Name, appSection);
      }
      else
      {
        // Malformed XML throws here, so no half-built object is returned.
        xmlDocument.Load(fileName);
        XmlElement node = xmlDocument["configuration"];
        if (node == null)
        {
          throw new ArgumentException(MultiLang.TR.Translate("AU4VPw-53","File does not contain <configuration> section."));
        }
        foreach (XmlNode child in node.ChildNodes)
        {
          // Comments and text under the root are skipped and never become sections.
          if (child.NodeType != XmlNodeType.Element)
            continue;
          ConfigurationSettingsSection section;
          if (child.Name == "appSettings")
          {
            section = new AppSettingsSection();
          }
          else
          {
            section = new ConfigurationSettingsSection(child.Name);
          }
          // The sections dictionary compares names case-sensitively, and a name repeated among the
          // root's children makes Add throw.
          sections.Add(section.Name, section);
          ParseAppSettingsSection(section, child);
        }
      }
      this.fileName = fileName;
    }
    public Dictionary<string, ConfigurationSettingsSection> Sections
    {
      get
      {
        return sections;
      }
    }
    /// <summary>
    /// Merges into a section of the same name, with incoming values overwriting existing ones;
    /// otherwise the given object itself is stored.
    /// </summary>
    public void Join(ConfigurationSettingsSection section)
    {
      if (!sections.ContainsKey(section.Name))
      {
        sections.Add(section.Name, section);
      }
      else
      {
        ConfigurationSettingsSection targetSection = sections[section.Name];
        foreach (string key in section.Keys)
          targetSection[key] = section[key];
      }
    }
    /// <summary>
    /// The section of that name; a missing one is added empty.
    /// </summary>
    public ConfigurationSettingsSection this[string sectionName]
    {
      get
      {
        // A section created by this read is written as an empty element on the next save.
        if (!sections.ContainsKey(sectionName))
          sections.Add(sectionName, new ConfigurationSettingsSection(sectionName));
        return sections[sectionName];
      }
    }
    public AppSettingsSection AppSettings
    {
      get
      {
        // A loaded file without an appSettings element gets an empty section; SaveDocument creates the element.
        if (!sections.ContainsKey("appSettings"))
          sections.Add("appSettings", new AppSettingsSection());
        return (sections["appSettings"] as AppSettingsSection);
      }
    }
    public string FileName
    {
      get
      {
        return this.fileName;
      }
    }
    private void ParseAppSettingsSection(ConfigurationSettingsSection section, XmlNode settingsNode)
    {
      foreach (XmlNode applicationNode in settingsNode.ChildNodes)
      {
        // Only add children are read, in any case; other children are ignored. For example, <add
        // key="Port" value="80"/> sets section["Port"] to "80", and a repeated key keeps the last
        // value.
        if (applicationNode.Name.ToLower() == "add")
        {
          XmlAttribute key = applicationNode.Attributes["key"];
          XmlAttribute value = applicationNode.Attributes["value"];
          if (key == null || value == null)
          {
            throw new XmlException(MultiLang.TR.Translate("AU4VVg-54","<add> tag should contain \'key\' as \'value\' attributes."));
          }
          section[key.Value] = value.Value;
        }
      }
    }
    private void SyncSettingsSection(XmlNode settingsNode, ConfigurationSettingsSection section)
    {
      // RemoveAll drops every child and attribute of the element, so anything other than add
      // entries is lost on save.
      settingsNode.RemoveAll();

      // Entries are written in the dictionary's enumeration order.
      foreach (KeyValuePair<string, string> k in section)
      {
        XmlNode child = settingsNode.OwnerDocument.CreateElement("add");
        XmlAttribute keyNode = settingsNode.OwnerDocument.CreateAttribute("key");
        XmlAttribute valueNode = settingsNode.OwnerDocument.CreateAttribute("value");
        keyNode.Value = k.Key;
        valueNode.Value = k.Value;
        child.Attributes.Append(keyNode);
        child.Attributes.Append(valueNode);
        settingsNode.AppendChild(child);
      }
    }
    public void SaveDocument()
    {
      SaveDocument(fileName);
    }
    private void SaveDocument(string fileName)
    {
      XmlNode xmlRootNode = xmlDocument["configuration"];

      foreach (ConfigurationSettingsSection section in this.Sections.Values)
      {
        // Sections without an element, such as those added by Join or the indexer, get a new
        // element appended under the root.
        XmlNode settingsNode = xmlRootNode[section.Name];
        if (settingsNode == null)
        {
          settingsNode = xmlDocument.CreateElement(section.Name);
          xmlRootNode.AppendChild(settingsNode);
        }
        SyncSettingsSection(settingsNode, section);
      }
      xmlDocument.Save(fileName);
    }

    internal void AddSection(ConfigurationSettingsSection section)
    {
      // Unlike Join, this replaces an existing section of the same name instead of merging into
      // it.
      this.sections[section.Name] = section;
    }

    public class ConfigurationSettingsSection : Dictionary<string, string>
    {
      public ConfigurationSettingsSection(string name) :
        base(StringComparer.InvariantCultureIgnoreCase)
      {
        this.Name = name;
      }
      public string Name { get; private set; }
      /// <summary>
      /// Throws on a key already present, with case ignored.
      /// </summary>
      new public void Add(string key, string value) { base.Add(key, value); }
      new public string this[string key]
      {
        set
        {
          base[key] = value;
        }
        // A missing key or a stored null reads as an empty string instead of throwing.
        get
        {
          if (!this.ContainsKey(key))
            return "";
          string result = base[key];
          return (result ?? "");
        }
      }
      /// <summary>
      /// Unlike ContainsKey, this matches exact case only: with "Port" stored, Contains("port") is
      /// false.
      /// </summary>
      new public bool Contains(string key)
      {
        foreach (string i in this.Keys)
        {
          if (i == key)
            return true;
        }
        return false;
      }
    }
    public class AppSettingsSection : ConfigurationSettingsSection
    {
      internal AppSettingsSection()
        : base("appSettings")
      {
      }
      /// <summary>
      /// The key's value as a boolean ("true"/"false", any case); a missing or unreadable value gives defaultValue.
      /// </summary>
      public bool GetBoolean(string key, bool defaultValue = false)
      {
        bool value;
        // A missing key reads as "", which fails to parse, so defaultValue is returned; "yes" also
        // gives defaultValue.
        return bool.TryParse(this[key], out value) ? value : defaultValue;
      }
    }
  }
}
