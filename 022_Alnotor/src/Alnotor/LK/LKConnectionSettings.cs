/*
 * Keeps the signed-in user's details in a JSON file under the machine-wide application data folder
 * and reads them back on demand. Each getter reads and parses the file again, so changes made by
 * SaveAlnotorUserInfoFile or DeleteAuthorizationFile show up on the next call. Read and parse
 * errors are logged and turned into an empty string or null instead of being thrown, and the
 * database service treats an empty token as not authorized.
 */
using System;
using System.IO;
using Alnotor.Connectivity.CloudLite;
using MultiLang;
using Newtonsoft.Json;

namespace Alnotor.LK
{
	public class LKConnectionSettings
	{
		private const string USER_AUTHORIZATION_DATA_FILENAME = "lk.json";
		
		/// <summary>
		/// Recomputed on each access as lk.json inside Alnotor\Common under the
		/// CommonApplicationData folder.
		/// </summary>
		public static string AuthorizationFilePath => 
			Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Alnotor\Common"), USER_AUTHORIZATION_DATA_FILENAME);

		public static void SaveAlnotorUserInfoFile(AlnotorUserInfo info)
		{
			// The old file is removed before writing. Nothing here creates the folder, and write
			// errors are not caught.
			if (File.Exists(AuthorizationFilePath))
				File.Delete(AuthorizationFilePath);

			File.WriteAllText(AuthorizationFilePath, JsonConvert.SerializeObject(info));
		}

		public static string GetUserToken()
		{
			if (File.Exists(AuthorizationFilePath))
			{
				try
				{
					AlnotorUserInfo info = JsonConvert.DeserializeObject<AlnotorUserInfo>(File.ReadAllText(AuthorizationFilePath));
					// A file holding the JSON literal null deserializes to null and falls through
					// to the empty result.
					if (info != null) return info.UserToken;
				}
				catch (Exception ex)
				{
					Log.Write(string.Format(TR.Translate("LKConnSett-1", "Error getting user token from {0} file."), AuthorizationFilePath), ex);
				}
			}
			return string.Empty;
		}

		public static string GetUserId()
		{
			if (File.Exists(AuthorizationFilePath))
			{
				try
				{
					AlnotorUserInfo info = JsonConvert.DeserializeObject<AlnotorUserInfo>(File.ReadAllText(AuthorizationFilePath));
					if (info != null) return info.UserCode;
				}
				catch (Exception ex)
				{
					Log.Write(string.Format(TR.Translate("LKConnSett-2", "Error getting user id from {0} file."), AuthorizationFilePath), ex);
				}
			}
			return string.Empty;
		}

		public static AlnotorUserInfo GetUserObject()
		{
			if (File.Exists(AuthorizationFilePath))
			{
				try
				{
					// Unlike the string getters, this returns null for a missing or unreadable
					// file.
					return JsonConvert.DeserializeObject<AlnotorUserInfo>(File.ReadAllText(AuthorizationFilePath));
				}
				catch (Exception ex)
				{
					Log.Write(string.Format(TR.Translate("LKConnSett-3", "Error getting user object from {0} file."), AuthorizationFilePath), ex);
				}
			}
			return null;
		}

		public static bool AuthorizationFileExists()
		{
			if (File.Exists(AuthorizationFilePath))
			{
				return true;
			}
			return false;
		}

		public static void DeleteAuthorizationFile()
		{
			if (File.Exists(AuthorizationFilePath))
			{
				File.Delete(AuthorizationFilePath);
			}
		}
		public static void RefreshAuthorizationFile()
		{
			try
			{
				if (File.Exists(AuthorizationFilePath))
				{
					// Only the last-write time changes and the content stays as it was. Permission
					// errors and other failures are logged as warnings and swallowed.
					File.SetLastWriteTime(AuthorizationFilePath, DateTime.Now);
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				Log.Write(TR.Translate("LKConnSett-4", "Insufficient permissions to edit the authorization file lk.json. Interaction with the personal account will operate in reduced functionality mode. Try running diagnostics and automatic error fixing."), ex, Log.LogType.Warning);
			}
			catch (Exception ex)
			{
				Log.Write(TR.Translate("LKConnSett-5", "Failed to edit the authorization file lk.json. Interface interaction with the personal account will operate in a limited mode. Try running diagnostics and automatic error fixing."), ex, Log.LogType.Warning);
			}
		}
	}
}
