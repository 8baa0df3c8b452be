// Stand-in for the Windows Firewall COM API (NetFwTypeLib: HNetCfg.FwPolicy2 and HNetCfg.FWRule of
// FirewallAPI.dll). The rule table is a text file, one rule a line: $NETFW_RULES_FILE, else
// ~/.netfw/rules.txt. A rule added to the Rules collection is written at once; Remove deletes it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NetFwTypeLib
{
    public enum NET_FW_ACTION_ { NET_FW_ACTION_BLOCK = 0, NET_FW_ACTION_ALLOW = 1 }

    public enum NET_FW_RULE_DIRECTION_ { NET_FW_RULE_DIR_IN = 1, NET_FW_RULE_DIR_OUT = 2 }

    public enum NET_FW_IP_PROTOCOL_ { NET_FW_IP_PROTOCOL_TCP = 6, NET_FW_IP_PROTOCOL_UDP = 17, NET_FW_IP_PROTOCOL_ANY = 256 }

    public interface INetFwRule
    {
        string Name { get; set; }
        string Description { get; set; }
        int Protocol { get; set; }
        string LocalPorts { get; set; }
        NET_FW_RULE_DIRECTION_ Direction { get; set; }
        NET_FW_ACTION_ Action { get; set; }
        bool Enabled { get; set; }
    }

    public interface INetFwRules : IEnumerable
    {
        int Count { get; }
        void Add(INetFwRule rule);
        void Remove(string name);
        INetFwRule Item(string name);
    }

    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }
    }

    public class NetFwRule : INetFwRule
    {
        public NetFwRule()
        {
            Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
            Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
            Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
            Enabled = true;
            Description = "";
            LocalPorts = "*";
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public int Protocol { get; set; }
        public string LocalPorts { get; set; }
        public NET_FW_RULE_DIRECTION_ Direction { get; set; }
        public NET_FW_ACTION_ Action { get; set; }
        public bool Enabled { get; set; }
    }

    public class NetFwPolicy2 : INetFwPolicy2
    {
        public INetFwRules Rules { get { return new RuleTable(); } }
    }

    class RuleTable : INetFwRules
    {
        static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("NETFW_RULES_FILE");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".netfw", "rules.txt");
                return path;
            }
        }

        static List<INetFwRule> Load()
        {
            List<INetFwRule> rules = new List<INetFwRule>();
            if (!File.Exists(FilePath))
                return rules;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] f = line.Split('\t');
                if (f.Length < 7)
                    continue;
                rules.Add(new NetFwRule
                {
                    Name = f[0],
                    Protocol = int.Parse(f[1]),
                    LocalPorts = f[2],
                    Direction = (NET_FW_RULE_DIRECTION_)int.Parse(f[3]),
                    Action = (NET_FW_ACTION_)int.Parse(f[4]),
                    Enabled = f[5] == "1",
                    Description = f[6]
                });
            }
            return rules;
        }

        static void Save(List<INetFwRule> rules)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, rules.Select(r => string.Join("\t", r.Name, r.Protocol, r.LocalPorts, (int)r.Direction, (int)r.Action, r.Enabled ? "1" : "0", r.Description)));
        }

        public int Count { get { return Load().Count; } }

        public void Add(INetFwRule rule)
        {
            if (string.IsNullOrEmpty(rule.Name))
                throw new ArgumentException("The rule has no name.");
            List<INetFwRule> rules = Load();
            rules.Add(rule);
            Save(rules);
        }

        /// <summary>
        /// Removes every rule of that name (the firewall allows several rules under one name).
        /// </summary>
        public void Remove(string name)
        {
            List<INetFwRule> rules = Load();
            rules.RemoveAll(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
            Save(rules);
        }

        /// <summary>
        /// Like the firewall's Item, a missing name throws (HRESULT 0x80070002, file not found).
        /// </summary>
        public INetFwRule Item(string name)
        {
            INetFwRule rule = Load().FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
            if (rule == null)
                throw new FileNotFoundException("No firewall rule " + name);
            return rule;
        }

        public IEnumerator GetEnumerator()
        {
            return Load().GetEnumerator();
        }
    }
}
