using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Alnotor.Security;
using Alnotor.Warehouse;
using Newtonsoft.Json;

namespace Alnotor.Infrastructure.Helpers
{
    /// <summary>
    /// Reads the base information from the database's data server.
    /// </summary>
    public static class BaseInfoHelper
    {
        // The data server's web application (under the server manager) serves the API at ZalvaVik/api/v1,
        // the data server program on its own at api/v1.
        private const string BASE_INFO_PATH = "ZalvaVik/api/v1/BaseInfo";
        private const string PROGRAM_BASE_INFO_PATH = "api/v1/BaseInfo";

        /// <summary>
        /// Base information of the instance; null when its data server does not answer.
        /// </summary>
        public static BaseInfoResponse GetBaseInfo(AppInstance instance)
        {
            if (instance == null || string.IsNullOrEmpty(instance.ConnectionString))
                return null;
            try
            {
                var baseUrl = new UriBuilder(instance.ConnectionString.EndsWith("/") ? instance.ConnectionString : instance.ConnectionString + "/");
                // the data server listens on 127.0.0.1, where a request for localhost is refused
                if (baseUrl.Host == "localhost")
                    baseUrl.Host = IPAddress.Loopback.ToString();
                using (var client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
                {
                    User user = GetAdministrator(instance);
                    if (user != null)
                        client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user.Name + ":" + user.Password));
                    string json;
                    try
                    {
                        json = client.DownloadString(new Uri(baseUrl.Uri, BASE_INFO_PATH));
                    }
                    catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                    {
                        json = client.DownloadString(new Uri(baseUrl.Uri, PROGRAM_BASE_INFO_PATH));
                    }
                    return JsonConvert.DeserializeObject<BaseInfoResponse>(json);
                }
            }
            catch (Exception ex)
            {
                Log.Write("GetBaseInfo " + instance.Name, ex, Log.LogType.Warning);
                return null;
            }
        }

        /// <summary>
        /// The data server answers its database's users only: the first user of an administrators' group
        /// in the database's users (users.json of its folder); null when there is none.
        /// </summary>
        private static User GetAdministrator(AppInstance instance)
        {
            string path = Path.Combine(instance.Folder, "users.json");
            if (!File.Exists(path))
                return null;
            var users = JsonConvert.DeserializeAnonymousType(File.ReadAllText(path), new { Users = new UserCollection(), Groups = new UserGroupCollection() });
            return users.Users.FirstOrDefault(u => users.Groups.FindByName(u.GroupName)?.Role == RoleUserGroup.Administrators);
        }
    }
}
