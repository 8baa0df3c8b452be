using System;
using System.Net;
using Newtonsoft.Json;

namespace Alnotor.Infrastructure.Helpers
{
    /// <summary>
    /// Reads the base information from the database's data server.
    /// </summary>
    public static class BaseInfoHelper
    {
        private const string BASE_INFO_PATH = "api/v1/BaseInfo";

        /// <summary>
        /// Base information of the instance; null when its data server does not answer.
        /// </summary>
        public static BaseInfoResponse GetBaseInfo(AppInstance instance)
        {
            if (instance == null || string.IsNullOrEmpty(instance.ConnectionString))
                return null;
            try
            {
                string baseUrl = instance.ConnectionString.EndsWith("/") ? instance.ConnectionString : instance.ConnectionString + "/";
                using (var client = new WebClient { Encoding = System.Text.Encoding.UTF8, UseDefaultCredentials = true })
                {
                    return JsonConvert.DeserializeObject<BaseInfoResponse>(client.DownloadString(new Uri(new Uri(baseUrl), BASE_INFO_PATH)));
                }
            }
            catch (Exception ex)
            {
                Log.Write("GetBaseInfo " + instance.Name, ex, Log.LogType.Warning);
                return null;
            }
        }
    }
}
