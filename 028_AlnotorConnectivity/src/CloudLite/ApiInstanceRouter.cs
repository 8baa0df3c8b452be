/*
 * Asks a router service over HTTP which cloud instance address to use and turns its JSON reply
 * into an Address. GetActualCloudInstanceAddress only delegates to the blocking request method,
 * and any failure reaches the caller as a CloudException.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace Alnotor.Connectivity.CloudLite
{
    internal class ApiInstanceRouter
    {
        private readonly string token = null;
        public readonly string apiInstanceRouterUrl = null;

        public ApiInstanceRouter(string apiInstanceRouterUrl, string token = null)
        {
            this.apiInstanceRouterUrl = apiInstanceRouterUrl;
            this.token = token;
        }

        public class Address
        {
            public string Url { get; }

            public Address(string url)
            {
                Url = url;
            }
        }

        public Address GetActualCloudInstanceAddress(string token = null)
        {
            return RefreshCloudInstanceAddressAsync(token);
        }

        public Address RefreshCloudInstanceAddressAsync(string token = null)
        {
            // A token passed to the call wins over the constructor's token; a trailing '/' on the
            // base URL is trimmed so the path joins as '/air'.
            string url = $"{apiInstanceRouterUrl?.TrimEnd('/')}/air?token={token ?? this.token ?? null}";

            var httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
            try
            {
                using (var httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                    {
                        using (var responseStream = httpWebResponse.GetResponseStream())
                        {
                            using (var streamReader = new StreamReader(responseStream))
                            {
                                // Address has no setter, so Json.NET fills Url through the
                                // constructor parameter matched by name.
                                return JsonConvert.DeserializeObject<Address>(streamReader.ReadToEnd());
                            }
                        }
                    }

                    throw new CloudException(
                        $"API instance router responded with status code '{httpWebResponse.StatusCode}'");
                }
            }
            catch (Exception exception)
            {
                // Every exception is wrapped here, including the status-code CloudException above,
                // which then appears as the inner exception.
                throw new CloudException("API instance router responded error ", exception);
            }
        }
    }
}
