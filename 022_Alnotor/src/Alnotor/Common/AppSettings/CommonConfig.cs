using System.Configuration;
using System.IO;

namespace Alnotor.Common.AppSettings
{
	/// <summary>
	/// Common settings of the platform (appSettings of common.config): addresses of the personal account
	/// </summary>
	public partial class CommonConfig
	{
		private const string APPSETTINGS_FILE_NAME = "common.config";

		public string LKAddress { get; private set; }
		public string LKAuthUrl { get; private set; }

		public CommonConfig(string configPath)
		{
			if (!File.Exists(configPath))
			{
				return;
			}
			var configFile = new ExeConfigurationFileMap { ExeConfigFilename = configPath };
			var config = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
			LKAddress = config.AppSettings.Settings["LKAddress"]?.Value;
			LKAuthUrl = config.AppSettings.Settings["LKAuthUrl"]?.Value;
		}
	}
}
