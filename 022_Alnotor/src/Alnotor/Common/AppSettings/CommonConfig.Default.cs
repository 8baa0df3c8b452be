using System.IO;
using Alnotor.Infrastructure;

namespace Alnotor.Common.AppSettings
{
	public partial class CommonConfig
	{
		/// <summary>
		/// Reads common.config from the platform infrastructure folder
		/// </summary>
		public CommonConfig() : this(Path.Combine(FolderInfo.GetPlatformInfrastructureDir(), APPSETTINGS_FILE_NAME))
		{
		}
	}
}
