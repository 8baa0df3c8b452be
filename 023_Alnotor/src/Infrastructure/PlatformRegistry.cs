namespace Alnotor.Infrastructure
{
	/// <summary>
	/// Сведения об установке платформы
	/// </summary>
	public static class PlatformRegistry
	{
		/// <summary>
		/// Папка установки платформы (см. FolderInfo.GetPlatformInstallDir)
		/// </summary>
		public static string GetPlatformInstallDir()
		{
			return FolderInfo.GetPlatformInstallDir();
		}
	}
}
