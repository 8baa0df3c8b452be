namespace Alnotor.Common
{
	/// <summary>
	/// Правила брандмауэра для главного сервера, серверов данных и печати баз
	/// </summary>
	public static class FirewallHelper
	{
		public const string MainServerRuleName = "ZalvaVik_Main";
		public const string MainServerHttpsRuleName = "ZalvaVik_Main_HTTPS";

		static string DataServerRuleName(string name)
		{
			return "ZalvaVik_Data_" + name;
		}

		static string PrintServerRuleName(string name)
		{
			return "ZalvaVik_Print_" + name;
		}

		public static FirewallManager.FirewallCheckResult CheckForMainServer(string port)
		{
			return FirewallManager.CheckPort(MainServerRuleName, port);
		}

		public static void AllowForMainServer(string port)
		{
			FirewallManager.AllowPort(MainServerRuleName, port);
		}

		public static FirewallManager.FirewallCheckResult CheckForMainServerHTTPS(string port)
		{
			return FirewallManager.CheckPort(MainServerHttpsRuleName, port);
		}

		public static void AllowForMainServerHTTPS(string port)
		{
			FirewallManager.AllowPort(MainServerHttpsRuleName, port);
		}

		public static FirewallManager.FirewallCheckResult CheckForDataServer(string name, string port)
		{
			return FirewallManager.CheckPort(DataServerRuleName(name), port);
		}

		public static void AllowForDataServer(string name, string port)
		{
			FirewallManager.AllowPort(DataServerRuleName(name), port);
		}

		public static FirewallManager.FirewallCheckResult CheckForPrintServer(string name, string port)
		{
			return FirewallManager.CheckPort(PrintServerRuleName(name), port);
		}

		public static void AllowForPrintServer(string name, string port)
		{
			FirewallManager.AllowPort(PrintServerRuleName(name), port);
		}
	}
}
