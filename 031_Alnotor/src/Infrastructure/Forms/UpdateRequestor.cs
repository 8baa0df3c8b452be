using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Alnotor.Infrastructure.Forms
{
    /// <summary>
    /// Client of the update server: each product has a folder there with version.json (the description of the
    /// version offered) and the installer file it names.
    /// </summary>
    public partial class UpdateRequestor
    {
        private const string DEFAULT_SERVER_URL = "https://downloads.example/downloads/";
        private const string VERSION_FILE_NAME = "version.json";
        private const string DISABLED_UPDATES_FILE_NAME = "disabled_updates.txt";

        public static UpdateRequestor Instance { get; } = new UpdateRequestor();

        /// <summary>
        /// Address of the update server (appSettings "UpdateServerUrl").
        /// </summary>
        public string ServerUrl { get; set; } = ConfigurationManager.AppSettings["UpdateServerUrl"] ?? DEFAULT_SERVER_URL;

        /// <summary>
        /// File of the instance updates that the user chose not to be shown again (instance id and version per line).
        /// </summary>
        private static readonly string DisabledUpdatesPath =
            Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Alnotor"), DISABLED_UPDATES_FILE_NAME);

        /// <summary>
        /// Description of the version the server offers for the product; null when the server has none or cannot be reached.
        /// </summary>
        public CheckUpdate.SoftwareVersionDescription GetVersionDescription(string product, bool silent)
        {
            try
            {
                var productUri = new Uri(new Uri(ServerUrl.EndsWith("/") ? ServerUrl : ServerUrl + "/"), Uri.EscapeDataString(product) + "/");
                string json;
                using (var client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
                {
                    json = client.DownloadString(new Uri(productUri, VERSION_FILE_NAME));
                }
                var description = JsonConvert.DeserializeObject<CheckUpdate.SoftwareVersionDescription>(json, new VersionConverter());
                if (description == null || description.Version == null)
                    return null;
                if (!string.IsNullOrEmpty(description.FilePath))
                    description.FilePath = new Uri(productUri, description.FilePath).ToString();
                return description;
            }
            catch (Exception ex)
            {
                if (!silent)
                    Log.Write(string.Format("Update check of {0} at {1} failed", product, ServerUrl), ex, Log.LogType.Warning);
                return null;
            }
        }

        /// <summary>
        /// Do not offer this version to the instance again.
        /// </summary>
        public void DisableAppInstanceUpdate(string instanceId, string version)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DisabledUpdatesPath));
            File.AppendAllLines(DisabledUpdatesPath, new[] { instanceId + "\t" + version });
        }

        /// <summary>
        /// The user chose not to be shown this version for the instance.
        /// </summary>
        public bool IsAppInstanceUpdateDisabled(string instanceId, string version)
        {
            if (!File.Exists(DisabledUpdatesPath))
                return false;
            return File.ReadAllLines(DisabledUpdatesPath).Contains(instanceId + "\t" + version);
        }
    }
}
