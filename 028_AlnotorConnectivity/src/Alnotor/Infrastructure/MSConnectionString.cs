using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Строка подключения устройства к серверу данных (адрес службы и параметры запроса):
    /// шлюз обмена через Интернет (gate, gid), признак других адресов (alt) и контрольная сумма (crc)
    /// </summary>
    public class MSConnectionString
    {
        readonly List<KeyValuePair<string, string>> _parameters = new List<KeyValuePair<string, string>>();

        public string Address { get; set; }

        public bool HaveGate { get; set; }

        public bool HaveAltHosts { get; set; }

        public bool HaveCrc { get; set; }

        public string GateUrl { get; set; }

        public string GateConnectionId { get; set; }

        public static MSConnectionString Parse(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentException("Пустая строка подключения");
            var result = new MSConnectionString();
            int query = connectionString.IndexOf('?');
            result.Address = query < 0 ? connectionString : connectionString.Substring(0, query);
            if (query < 0)
                return result;
            foreach (string pair in connectionString.Substring(query + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1));
                switch (key)
                {
                    case "gate":
                        result.HaveGate = true;
                        result.GateUrl = value;
                        break;
                    case "gid":
                        result.GateConnectionId = value;
                        break;
                    case "alt":
                        result.HaveAltHosts = value == "1";
                        break;
                    case "crc":
                        result.HaveCrc = true;
                        break;
                    default:
                        result._parameters.Add(new KeyValuePair<string, string>(key, value));
                        break;
                }
            }
            return result;
        }

        public string Print()
        {
            var parameters = new List<KeyValuePair<string, string>>(_parameters);
            if (HaveGate)
            {
                parameters.Add(new KeyValuePair<string, string>("gate", GateUrl));
                parameters.Add(new KeyValuePair<string, string>("gid", GateConnectionId));
            }
            if (HaveAltHosts)
                parameters.Add(new KeyValuePair<string, string>("alt", "1"));
            string result = Address;
            if (parameters.Count > 0)
                result += "?" + string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            if (HaveCrc)
                result += (parameters.Count > 0 ? "&" : "?") + "crc=" + Crc32(result).ToString("x8");
            return result;
        }

        static uint Crc32(string text)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(text))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
