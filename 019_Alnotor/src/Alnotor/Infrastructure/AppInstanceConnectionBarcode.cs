using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Alnotor.Warehouse;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Строки подключения устройств к серверу данных базы: адрес службы для имени компьютера и каждого его IPv4-адреса
    /// (для подключения к удалённому серверу - адрес сервера).
    /// </summary>
    public class AppInstanceConnectionBarcode
    {
        readonly AppInstance _instance;

        public AppInstanceConnectionBarcode(AppInstance instance)
        {
            _instance = instance;
        }

        /// <summary>
        /// Строки подключения с преобразователями коннекторов базы (ConnectionBarcode) и их дополнительными строками.
        /// </summary>
        public string[] GetAllConnectionStrings()
        {
            List<string> result = new List<string>();
            foreach (string address in GetAddresses())
                result.Add(Convert(address));
            foreach (IConnectionBarcodeConverter converter in ConnectionBarcode.GetConverters(_instance.Id))
                result = converter.AddAdditionalConnectionString(result);
            return result.ToArray();
        }

        string Convert(string connectionString)
        {
            foreach (IConnectionBarcodeConverter converter in ConnectionBarcode.GetConverters(_instance.Id))
                connectionString = converter.ConvertBarcode(connectionString);
            return connectionString;
        }

        string[] GetAddresses()
        {
            List<string> result = new List<string>();
            AppInstanceSettings s = _instance.CacheSettings;
            if (s == null)
                return result.ToArray();
            if (s.RemoteServerMode)
            {
                if (!string.IsNullOrEmpty(s.MSServerAddress))
                    result.Add(s.MSServerAddress);
                return result.ToArray();
            }
            if (!s.HasServerSettings || !s.ServerSettings.DataService.Enabled)
                return result.ToArray();

            List<string> hosts = new List<string> { System.Environment.MachineName };
            try
            {
                foreach (IPAddress ip in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip))
                        hosts.Add(ip.ToString());
                }
            }
            catch (SocketException)
            {
            }
            ServiceSettings data = s.ServerSettings.DataService;
            foreach (string host in hosts)
            {
                string url = new UriBuilder(data.UseHttps ? "https" : "http", host, data.Port, "/ZalvaVik/DataStorage.asmx").ToString();
                if (!result.Contains(url))
                    result.Add(url);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Строка для QR-кода: первый адрес, с Id базы (withId), с преобразователями коннекторов базы.
        /// </summary>
        public string GetQRConnectionString(bool withId)
        {
            string[] all = GetAddresses();
            if (all.Length == 0)
                return "";
            return Convert(withId ? all[0] + "?id=" + Uri.EscapeDataString(_instance.Id) : all[0]);
        }
    }
}
