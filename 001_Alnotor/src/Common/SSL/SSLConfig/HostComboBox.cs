using System.Net;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace Alnotor.Common.SSL.SSLConfig
{
	/// <summary>
	/// Editable list of candidate certificate hosts: the default names first, then the addresses of
	/// the live interfaces.
	/// </summary>
	public class HostComboBox : ComboBox
	{
		public string CommonNameSlashHost
		{
			// The text is trimmed, so whitespace-only input reads as empty and is rejected by the
			// dialog.
			get { return this.Text.Trim(); }
			set { this.Text = value; }
		}

		public HostComboBox()
		{
			ReloadHosts();
		}

		public void ReloadHosts()
		{
			// Clearing first keeps repeated reloads from duplicating entries.
			Items.Clear();
			Items.AddRange(DefaultHosts);

			Items.AddRange(GetMachineIpList().ToArray());
		}

		/// <summary>
		/// Get list of non-loopback, alive network interface IPv4 and then IPv6 addresses
		/// </summary>
		public static List<string> GetMachineIpList()
		{
			// ip4count is the index of the last IPv4 entry. Inserting at ++ip4count keeps the IPv4
			// addresses in arrival order ahead of every IPv6 one. For example, v6a, v4a, v6b, v4b
			// becomes v4a, v4b, v6a, v6b.
			int ip4count = -1;
			List<string> result = new List<string>();

			var ifaceIps = GetMachineIpAddresses();
			foreach (NetworkInterface nic in ifaceIps.Keys)
				foreach (IPAddressInformation addr in ifaceIps[nic])
				{
					string ipaddr = SslConfigItem.IpAddressToString(addr.Address);
					if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
						result.Insert(++ip4count, ipaddr);
					else
						result.Add(ipaddr);
				}

			return result;
		}

		/// <summary>
		/// Loopback interfaces and interfaces that are not Up are skipped, and only IPv4 and IPv6
		/// unicast addresses are kept. Each list is ordered IPv4 first, in the same way as
		/// GetMachineIpList.
		/// </summary>
		public static Dictionary<NetworkInterface, List<IPAddressInformation>> GetMachineIpAddresses()
		{
			Dictionary<NetworkInterface, List<IPAddressInformation>> result = new Dictionary<NetworkInterface, List<IPAddressInformation>>();

			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback || nic.OperationalStatus != OperationalStatus.Up)
					continue;

				List<IPAddressInformation> addrs = null;
				int ip4count = -1;
				foreach (IPAddressInformation addr in nic.GetIPProperties().UnicastAddresses)
				{
					if (addr.Address.AddressFamily != AddressFamily.InterNetwork && addr.Address.AddressFamily != AddressFamily.InterNetworkV6)
						continue;

					// The list is created lazily, so an interface with no usable address gets no
					// key and no list is ever empty.
					if (addrs == null)
					{
						addrs = new List<IPAddressInformation>();
						result[nic] = addrs;
					}

					if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
						addrs.Insert(++ip4count, addr);
					else
						addrs.Add(addr);
				}
			}

			return result;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();

			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Size = new System.Drawing.Size(121, 21);

			this.ResumeLayout(false);
		}

		internal readonly static string[] _defaultHosts = new string[] { "localhost", "127.0.0.1", "[::1]" };

		/// <summary>
		/// Get default hostnames (not just localhost) to indicate that there is at least some chance these will be sensible server names to use the certificate for.
		/// </summary>
		internal static string[] DefaultHosts
		{
			get
			{
				List<string> hosts = new List<string>(_defaultHosts);

				string machineName = GetDefaultDomainName();

				if (machineName != null)
					hosts.Add(machineName);

				// In a domain the FQDN is offered unless it equals the bare host name, compared
				// case-insensitively. Outside a domain, on major version above 5, the ".local"
				// form is offered unless the name already ends with it.
				if (IsMachineInDomain)
				{
					string fqdn = GetFQDN();
					if (fqdn.ToLower() != Dns.GetHostName().ToLower())
						hosts.Add(fqdn);
				}
				else if (System.Environment.OSVersion.Version.Major > 5)
					if (!machineName.EndsWith(".local"))
						hosts.Add(machineName + ".local");

				return hosts.ToArray();
			}
		}

		public static string GetFQDN()
		{
			string hostName = Dns.GetHostName();
			if (!IsMachineInDomain)
				return hostName;

			// A host name that already contains the domain is taken as fully qualified.
			if (hostName.Contains(DomainName))
				return hostName;

			return hostName + "." + DomainName;
		}

	#region	Domain
		public static bool IsMachineInDomain
		{
			get { return !string.IsNullOrEmpty(DomainName); }
		}

		public static string DomainName
		{
			get { return System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName; }
		}

		/// <summary>
		/// Returns the lowercased host name when it equals the machine name, compared
		/// case-insensitively.
		/// </summary>
		public static string GetDefaultDomainName()
		{
			string hostName = Dns.GetHostName().ToLowerInvariant();
			string machineName = System.Environment.MachineName.ToLowerInvariant();
			if (hostName == machineName)
				return hostName;

			// Our older SDK-3.3 distribution could only handle short machine names beyond NetBios Domains and FQDNs.
			// The issue is that modern browsers can't resolve names like http://HOST-NAME:2055/.
			// Rather, http://HOST-NAME.local:2055/ works if that host doesn't exist the simple short name.
			// Only earlier versions of Windows are left with those crappy older Windows solutions
			// Windows Vista & beyond can resolve .local, especially when the machine is not running an ActiveDirectory domain.
			if (System.Environment.OSVersion.Version.Major <= 5) // Windows XP, Windows 2000, etc.
				return null; // The named (non-IP) good options are the machine name that we already found, and the classic FQDN version that we don't even have.

			return hostName + ".local";
		}
	#endregion
	}
}
