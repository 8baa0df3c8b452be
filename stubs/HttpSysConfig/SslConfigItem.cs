// Stand-in for http.sys SSL certificate bindings (HttpSetServiceConfiguration /
// HttpQueryServiceConfiguration with HttpServiceConfigSSLCertInfo, as "netsh http sslcert" shows
// them). Bindings are kept in the file sslcert.txt, one "address:port TAB appid TAB hash TAB store"
// line each.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;

namespace Alnotor.Common.SSL.SSLConfig
{
    public enum ConfigItemAction
    {
        Create,
        Delete
    }

    public class SslConfigItem
    {
        private const string FileName = "sslcert.txt";

        public Guid AppId { get; set; }
        public IPAddress Address { get; set; }
        public ushort Port { get; set; }
        public string HashString { get; set; }
        public string CertStoreName { get; set; }
        public bool NeedUpdate { get; set; }

        public SslConfigItem()
        {
            Address = IPAddress.Any;
            CertStoreName = "MY";
        }

        /// <summary>Copy of another binding; resetNeedUpdate starts the copy unchanged.</summary>
        public SslConfigItem(SslConfigItem other, bool resetNeedUpdate)
        {
            AppId = other.AppId;
            Address = other.Address;
            Port = other.Port;
            HashString = other.HashString;
            CertStoreName = other.CertStoreName;
            NeedUpdate = resetNeedUpdate ? false : other.NeedUpdate;
        }

        public override bool Equals(object obj)
        {
            var other = obj as SslConfigItem;
            return other != null && AppId == other.AppId && Equals(Address, other.Address) && Port == other.Port
                && string.Equals(HashString ?? "", other.HashString ?? "", StringComparison.OrdinalIgnoreCase)
                && string.Equals(CertStoreName, other.CertStoreName, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return AppId.GetHashCode() ^ Port;
        }

        /// <summary>The binding's key, "address:port" as netsh shows it.</summary>
        public override string ToString()
        {
            return IpAddressToString(Address ?? IPAddress.Any) + ":" + Port;
        }

        public static string IpAddressToString(IPAddress address)
        {
            return address.AddressFamily == AddressFamily.InterNetworkV6 ? "[" + address + "]" : address.ToString();
        }

        /// <summary>Every SSL binding of the machine, by "address:port".</summary>
        public static Dictionary<string, SslConfigItem> LoadHttpSysSSLInfo()
        {
            var result = new Dictionary<string, SslConfigItem>();
            foreach (var e in HttpSysFiles.Read(FileName))
            {
                string[] v = e.Value.Split('\t');
                int colon = e.Key.LastIndexOf(':');
                var item = new SslConfigItem
                {
                    Address = IPAddress.Parse(e.Key.Substring(0, colon).Trim('[', ']')),
                    Port = ushort.Parse(e.Key.Substring(colon + 1)),
                    AppId = new Guid(v[0]),
                    HashString = v[1],
                    CertStoreName = v[2]
                };
                result[e.Key] = item;
            }
            return result;
        }

        /// <summary>The bindings of one application, on one port (0 for all) and address (null for all).</summary>
        public static List<SslConfigItem> GetApplicationSslItems(Guid appId, int port, IPAddress address)
        {
            var result = new List<SslConfigItem>();
            foreach (var item in LoadHttpSysSSLInfo().Values)
            {
                if (item.AppId == appId && (port == 0 || item.Port == port) && (address == null || address.Equals(item.Address)))
                    result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Create sets (or replaces) the binding of this address and port; Delete removes it and fails
        /// as http.sys does (ERROR_FILE_NOT_FOUND) when there is none.
        /// </summary>
        public void ApplyConfig(ConfigItemAction action)
        {
            var entries = HttpSysFiles.Read(FileName);
            string key = ToString();
            if (action == ConfigItemAction.Create)
            {
                if (string.IsNullOrEmpty(HashString))
                    throw new Win32Exception(87); // ERROR_INVALID_PARAMETER
                entries[key] = AppId.ToString("B") + "\t" + HashString + "\t" + (CertStoreName ?? "MY");
            }
            else if (!entries.Remove(key))
            {
                throw new Win32Exception(2);
            }
            HttpSysFiles.Write(FileName, entries);
            NeedUpdate = false;
        }
    }
}
