using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace Alnotor
{
	/// <summary>
	/// Идентификатор компьютера по оборудованию (через WMI): процессор и материнская плата
	/// </summary>
	public static class WinMachineHardwareId
	{
		/// <summary>
		/// Hex MD5 of the processor id and the baseboard serial. Throws when WMI cannot be queried.
		/// </summary>
		public static string Value()
		{
			string source = Read("Win32_Processor", "ProcessorId") + "|" + Read("Win32_BaseBoard", "SerialNumber");
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(source));
				return BitConverter.ToString(hash).Replace("-", "");
			}
		}

		static string Read(string wmiClass, string property)
		{
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select " + property + " from " + wmiClass))
			{
				foreach (ManagementBaseObject obj in searcher.Get())
				{
					object value = obj[property];
					if (value != null)
						return value.ToString().Trim();
				}
			}
			return string.Empty;
		}
	}
}
