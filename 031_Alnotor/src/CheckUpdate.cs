using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// Update check of the software against the update server.
/// </summary>
public static class CheckUpdate
{
    /// <summary>
    /// Address of the vendor's update server.
    /// </summary>
    public const string PATH_SERVER = "https://downloads.example/downloads/";

    private const string VERSION_FILE_NAME = "version.json";

    /// <summary>
    /// Version that the update server at url offers in its folder product (version.json there, or versionFileName),
    /// when it is newer than currentVersion; the installer path comes back as a full address. Null when there is none
    /// or the server cannot be reached (logged unless silent).
    /// </summary>
    public static SoftwareVersionDescription IsUpdateAvailableFullInfoPath(string url, Version currentVersion, string product, string versionFileName, bool silent)
    {
        try
        {
            var productUri = new Uri(new Uri(url.EndsWith("/") ? url : url + "/"), string.IsNullOrEmpty(product) ? "" : product.Trim('/') + "/");
            string json;
            using (var client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
            {
                json = client.DownloadString(new Uri(productUri, string.IsNullOrEmpty(versionFileName) ? VERSION_FILE_NAME : versionFileName));
            }
            var description = ParseNewer(json, currentVersion);
            if (description != null && !string.IsNullOrEmpty(description.FilePath))
                description.FilePath = new Uri(productUri, description.FilePath).ToString();
            return description;
        }
        catch (Exception ex)
        {
            if (!silent)
                Alnotor.Log.Write(string.Format("Update check of {0} at {1} failed", product, url), ex, Alnotor.Log.LogType.Warning);
            return null;
        }
    }

    /// <summary>
    /// The same for an update folder on disk (path, e.g. the Update\Android folder of a database); the installer path
    /// comes back relative to the parent of path.
    /// </summary>
    public static SoftwareVersionDescription IsUpdateAvailableFullInfoPathLocal(string path, Version currentVersion, string product, string versionFileName)
    {
        var productDir = string.IsNullOrEmpty(product) ? path : Path.Combine(path, product);
        var versionFile = Path.Combine(productDir, string.IsNullOrEmpty(versionFileName) ? VERSION_FILE_NAME : versionFileName);
        if (!File.Exists(versionFile))
            return null;
        var description = ParseNewer(File.ReadAllText(versionFile), currentVersion);
        if (description != null && !string.IsNullOrEmpty(description.FilePath))
        {
            description.FilePath = Path.Combine(Path.GetFileName(path.TrimEnd('/', '\\')), product ?? "", description.FilePath);
        }
        return description;
    }

    private static SoftwareVersionDescription ParseNewer(string json, Version currentVersion)
    {
        var description = JsonConvert.DeserializeObject<SoftwareVersionDescription>(json, new VersionConverter());
        if (description == null || description.Version == null || (currentVersion != null && description.Version <= currentVersion))
            return null;
        return description;
    }

    /// <summary>
    /// Description of a software version that the update server offers.
    /// </summary>
    public class SoftwareVersionDescription
    {
        /// <summary>
        /// Product name.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Version offered.
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Address of the installer file.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// What is new in this version.
        /// </summary>
        public string Description { get; set; }
    }
}
