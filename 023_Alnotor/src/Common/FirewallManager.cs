using System;
using NetFwTypeLib;

namespace Alnotor.Common
{
	/// <summary>
	/// Правила брандмауэра Windows для портов серверов платформы
	/// </summary>
	public static class FirewallManager
	{
		public enum FirewallCheckResult
		{
			AccessDenied,
			RuleCreated,
			Mismatch
		}

		/// <summary>
		/// Есть ли в системе брандмауэр, которым можно управлять
		/// </summary>
		public static bool FirewallTypeExist()
		{
			try
			{
				return CreatePolicy() != null;
			}
			catch (Exception)
			{
				return false;
			}
		}

		static INetFwPolicy2 CreatePolicy()
		{
			return new NetFwPolicy2();
		}

		/// <summary>
		/// RuleCreated when an enabled inbound allow rule of that name opens the port; Mismatch
		/// when rules of that name exist but none opens it; AccessDenied when there is no such rule.
		/// </summary>
		public static FirewallCheckResult CheckPort(string ruleName, string port)
		{
			bool found = false;
			foreach (INetFwRule rule in CreatePolicy().Rules)
			{
				if (!string.Equals(rule.Name, ruleName, StringComparison.OrdinalIgnoreCase))
					continue;
				found = true;
				if (rule.Enabled && rule.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW
					&& rule.Direction == NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN
					&& Array.IndexOf(rule.LocalPorts.Split(','), port) >= 0)
				{
					return FirewallCheckResult.RuleCreated;
				}
			}
			return found ? FirewallCheckResult.Mismatch : FirewallCheckResult.AccessDenied;
		}

		/// <summary>
		/// Заменяет правила с этим именем одним разрешающим входящие TCP-подключения на порт
		/// </summary>
		public static void AllowPort(string ruleName, string port)
		{
			INetFwRules rules = CreatePolicy().Rules;
			rules.Remove(ruleName);
			INetFwRule rule = new NetFwRule();
			rule.Name = ruleName;
			rule.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
			rule.LocalPorts = port;
			rule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
			rule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
			rule.Enabled = true;
			rules.Add(rule);
		}

		public static void RemoveRule(string ruleName)
		{
			CreatePolicy().Rules.Remove(ruleName);
		}
	}
}
