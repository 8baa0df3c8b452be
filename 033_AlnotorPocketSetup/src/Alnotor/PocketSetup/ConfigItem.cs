using System.IO;

namespace Alnotor.PocketSetup
{
    /// <summary>
    /// Where a configuration comes from.
    /// </summary>
    public enum ConfigSource
    {
        Folder,
        Server,
        AppId
    }

    /// <summary>
    /// An item of the configuration list: its text, source and folder (or server address, or
    /// instance id). An empty text shows the folder's name.
    /// </summary>
    public class ConfigItem
    {
        public ConfigItem(string text, ConfigSource source, string fullDirPath)
        {
            Text = text;
            Source = source;
            FullDirPath = fullDirPath;
        }

        public string Text { get; set; }
        public ConfigSource Source { get; set; }
        public string FullDirPath { get; set; }
        public string AppInstanceId { get; set; }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(FullDirPath))
                return Path.GetFileName(FullDirPath.TrimEnd('\\', '/'));
            return Text ?? "";
        }
    }
}
