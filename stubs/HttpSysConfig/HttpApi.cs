// Stand-in for the http.sys URL namespace reservations (HttpSetServiceConfiguration /
// HttpQueryServiceConfiguration with HttpServiceConfigUrlAclInfo, as "netsh http urlacl" shows
// them). Reservations are kept in the file urlacl.txt, one "url TAB ace;ace..." line each, an ace
// being "type,rights,SID".
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Alnotor.Infrastructure.CertManager.SSLConfig.Security;

namespace Alnotor.Common.SSL.SSLConfig
{
    public class HttpApi : IDisposable
    {
        private const string FileName = "urlacl.txt";

        public Dictionary<string, SecurityDescriptor> QueryHttpNamespaceAcls()
        {
            var result = new Dictionary<string, SecurityDescriptor>(StringComparer.OrdinalIgnoreCase);
            foreach (var e in HttpSysFiles.Read(FileName))
            {
                var sd = new SecurityDescriptor { DACL = new AccessControlList() };
                foreach (string ace in e.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] p = ace.Split(',');
                    var entry = new AccessControlEntry(new SecurityIdentity(p[2]));
                    entry.AceType = (AceType)int.Parse(p[0]);
                    entry.Rights = (AceRights)uint.Parse(p[1], NumberStyles.HexNumber);
                    sd.DACL.Add(entry);
                }
                result[e.Key] = sd;
            }
            return result;
        }

        /// <summary>Reserves a URL; fails with ERROR_ALREADY_EXISTS when it is reserved already.</summary>
        public void SetHttpNamespaceAcl(string url, SecurityDescriptor sd)
        {
            var entries = HttpSysFiles.Read(FileName);
            if (entries.ContainsKey(url))
                throw new Win32Exception(183);
            var aces = new List<string>();
            foreach (var ace in sd.DACL)
                aces.Add(string.Format("{0},{1:X},{2}", (int)ace.AceType, (uint)ace.Rights, ace.AccountSID.SID));
            entries[url] = string.Join(";", aces.ToArray());
            HttpSysFiles.Write(FileName, entries);
        }

        /// <summary>Removes a reservation; fails with ERROR_FILE_NOT_FOUND when there is none.</summary>
        public void RemoveHttpHamespaceAcl(string url)
        {
            var entries = HttpSysFiles.Read(FileName);
            if (!entries.Remove(url))
                throw new Win32Exception(2);
            HttpSysFiles.Write(FileName, entries);
        }

        public void Dispose()
        {
        }
    }
}
