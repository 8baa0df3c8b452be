// Stand-in for the Windows security descriptor model that http.sys URL ACLs carry (SIDs, DACL,
// access-allowed entries and their rights), as far as its callers use it.
using System;
using System.Collections.Generic;

namespace Alnotor.Infrastructure.CertManager.SSLConfig.Security
{
    public enum WELL_KNOWN_SID_TYPE
    {
        WinLocalSystemSid = 22,
        WinLocalServiceSid = 23,
        WinNetworkServiceSid = 24
    }

    public class SecurityIdentity
    {
        public string SID { get; private set; }

        public SecurityIdentity(string sid)
        {
            SID = sid;
        }

        public static SecurityIdentity SecurityIdentityFromWellKnownSid(WELL_KNOWN_SID_TYPE sidType)
        {
            switch (sidType)
            {
                case WELL_KNOWN_SID_TYPE.WinLocalSystemSid: return new SecurityIdentity("S-1-5-18");
                case WELL_KNOWN_SID_TYPE.WinLocalServiceSid: return new SecurityIdentity("S-1-5-19");
                case WELL_KNOWN_SID_TYPE.WinNetworkServiceSid: return new SecurityIdentity("S-1-5-20");
            }
            throw new ArgumentOutOfRangeException("sidType");
        }
    }

    public enum AceType
    {
        ACCESS_ALLOWED_ACE_TYPE = 0,
        ACCESS_DENIED_ACE_TYPE = 1
    }

    [Flags]
    public enum AceRights : uint
    {
        READ = 0x00020000,
        GENERIC_EXECUTE = 0x20000000,
        GENERIC_WRITE = 0x40000000,
        GENERIC_READ = 0x80000000
    }

    public class AccessControlEntry
    {
        public AccessControlEntry(SecurityIdentity account)
        {
            AccountSID = account;
        }

        public SecurityIdentity AccountSID { get; private set; }
        public AceType AceType { get; set; }
        public AceRights Rights { get; set; }

        public void Add(AceRights right)
        {
            Rights |= right;
        }
    }

    public class AccessControlList : List<AccessControlEntry>
    {
    }

    public class SecurityDescriptor
    {
        public AccessControlList DACL { get; set; }
    }
}
