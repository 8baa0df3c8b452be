using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Alnotor.Core.Helpers
{
	/// <summary>
	/// Файловые помощники
	/// </summary>
	public static class IOHelper
	{
		/// <summary>
		/// Даёт пользователю NetworkService (от его имени работают службы сервера) полный доступ к папке
		/// (с наследованием на вложенные папки и файлы) или к файлу.
		/// </summary>
		public static void GrantAccess(string path)
		{
			SecurityIdentifier networkService = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);
			if (Directory.Exists(path))
			{
				DirectoryInfo dir = new DirectoryInfo(path);
				DirectorySecurity security = dir.GetAccessControl();
				security.AddAccessRule(new FileSystemAccessRule(networkService, FileSystemRights.FullControl,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
				dir.SetAccessControl(security);
			}
			else
			{
				FileInfo file = new FileInfo(path);
				FileSecurity security = file.GetAccessControl();
				security.AddAccessRule(new FileSystemAccessRule(networkService, FileSystemRights.FullControl, AccessControlType.Allow));
				file.SetAccessControl(security);
			}
		}
	}
}
