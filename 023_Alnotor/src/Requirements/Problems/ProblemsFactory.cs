/*
 * Builds lists of ProblemWrapper entries, each pairing a group caption and a translated title with
 * an IProblem check object. GetMainProblems assembles machine-wide checks from MainServerSettings.
 * GetAppProblems assembles per-app checks from an AppInstance's cached settings, and GetServerApps
 * picks which installed apps are included. The public entry points differ in whether machine-wide
 * checks are added, how apps are filtered, and whether OnlyRootFolder is set on each app's folder
 * check.
 */
using Alnotor.Infrastructure;
using Alnotor.Requirements.GUI.Model;
using MultiLang;
using System;
using System.Collections.Generic;
using System.IO;

namespace Alnotor.Requirements.Problems
{
	public static class ProblemsFactory
	{
		/// <summary>
		/// Default node limit that the shorter GetProgramDataBasicFolderProblems overloads pass to
		/// the folder access check.
		/// </summary>
		private const int DEFAULT_MAX_CHECK_RECURSIVE_NODE_COUNT = 100;

		#region static members

		/// <summary>
		/// Machine-wide checks are added only when filterAppId is null or empty. App checks then
		/// follow for every app that GetServerApps returns for that filter. Example: filterAppId
		/// "abc" yields only the checks of apps whose ServerAppInstanceId is "abc". fromInstaller
		/// is forwarded to each app's folder check.
		/// </summary>
		public static List<ProblemWrapper> GetAllProblemsWrapper(string filterAppId = "", Action<string> logAppender = null, bool fromInstaller = false)
		{
			List<ProblemWrapper> result = new List<ProblemWrapper>();

			MainServerSettings settings = MainServerSettings.Current;

			if (string.IsNullOrEmpty(filterAppId))
			{
				result.AddRange(GetMainProblems(settings, logAppender));
			}

			foreach (var app in GetServerApps(filterAppId))
			{
				result.AddRange(GetAppProblems(app, fromInstaller));
			}

			return result;
		}

		/// <summary>
		/// Unlike GetAllProblemsWrapper, this always includes the machine-wide checks, even when
		/// filterAppId is set. App checks are built with fromInstaller false.
		/// </summary>
		public static List<ProblemWrapper> GetBaseAndCommonProblemsWrappers(string filterAppId = "")
		{
			List<ProblemWrapper> result = new List<ProblemWrapper>();

			MainServerSettings settings = MainServerSettings.Current;

			result.AddRange(GetMainProblems(settings));

			foreach (var app in GetServerApps(filterAppId))
			{
				result.AddRange(GetAppProblems(app, false));
			}

			return result;
		}

		/// <summary>
		/// Three checks are always present, and everything after them depends on serverSettings, so
		/// a null argument gives just those three. With settings, the main port gets port, firewall
		/// and ACL checks, followed by the ASP.NET temporary folders and the ProgramData working
		/// folder. HTTPS adds a parallel set for HttpsPort plus a certificate check.
		/// </summary>
		public static List<ProblemWrapper> GetMainProblems(MainServerSettings serverSettings, Action<string> logAppender = null)
		{
			var baseProblems = new List<ProblemWrapper>();
			{
				baseProblems.Add(new ProblemWrapper(TR.Translate("ARwIKw-107", "Main"), TR.Translate("ARwIMA-109", "Registering ZalvaVik COM component"), new COMSmartsRegistrationProblem()));

				baseProblems.Add(new ProblemWrapper(TR.Translate("ARwIKw-107", "Main"), TR.Translate("ARwILA-108", "Permissions for 1С connector"), new OneCConnectorProblem()));

				baseProblems.Add(new ProblemWrapper(TR.Translate("ARwIKw-107", "Main"), TR.Translate("ARwIKQ-106", "WMI subsystem check"), new WMIProblem()));
			}

			// mainProblems is the same list object as baseProblems, so later additions extend the
			// three base checks rather than a copy.
			var mainProblems = baseProblems;
			if (serverSettings != null)
			{
				{
					mainProblems.Add(new ProblemWrapper(TR.Translate("ARwH2A-102", "Database manager"), TR.Translate("ARwHsQ-94", "Checking port:") + serverSettings.Port.ToString(), new PortFreeProblem(serverSettings.Port)));

					mainProblems.Add(new ProblemWrapper(
						TR.Translate("ARwH2A-102", "Database manager"), TR.Translate("ARwHrw-93", "Firewall settings"),
						new FirewallProblem("ZalvaVik_Main", serverSettings.Port, FirewallProblem.PortType.MainServer)
					));

					mainProblems.Add(new ProblemWrapper(TR.Translate("ARwH2A-102", "Database manager"), TR.Translate("ARwHrQ-92", "Permission to listen to ACL address"), new AclProblem(serverSettings.Port, false)));

					// Four temporary folder paths, covering the 32- and 64-bit framework
					// directories for two framework versions, all built from the windir
					// environment variable.
					mainProblems.Add(new ProblemWrapper(TR.Translate("ARwH2A-102", "Database manager"), TR.Translate("ARwIGA-105", "Checking ASP.NET folder availability"), new FolderAccessProblem(new string[]
					{
					Environment.GetEnvironmentVariable("windir") + @"\Microsoft.NET\Framework\v2.0.50727\Temporary ASP.NET Files",
					Environment.GetEnvironmentVariable("windir") + @"\Microsoft.NET\Framework64\v2.0.50727\Temporary ASP.NET Files",
					Environment.GetEnvironmentVariable("windir") + @"\Microsoft.NET\Framework\v4.0.30319\Temporary ASP.NET Files",
					Environment.GetEnvironmentVariable("windir") + @"\Microsoft.NET\Framework64\v4.0.30319\Temporary ASP.NET Files"
					}, false, true, true)));
				}
				mainProblems.AddRange(GetProgramDataBasicFolderProblems());

				if (serverSettings.IsHttps)
				{
					mainProblems.Add(new ProblemWrapper(TR.Translate("ARwH2A-102", "Database manager"), TR.Translate("ARwHvg-98", "Checking port (HTTPS): ") + serverSettings.HttpsPort.ToString(), new PortFreeProblem(serverSettings.HttpsPort)));

					mainProblems.Add(new ProblemWrapper(TR.Translate("ARwH2A-102", "Database manager"), TR.Translate("ARwHvA-97", "Firewall settings (HTTPS)"), new FirewallProblem("ZalvaVik_Main_HTTPS", serverSettings.HttpsPort, FirewallProblem.PortType.MainServerHttps)));

					mainProblems.Add(new ProblemWrapper(TR.Translate("ARwH2A-102", "Database manager"), TR.Translate("ARwHug-96", "Permission to listen to ACL address (HTTPS)"), new AclProblem(serverSettings.HttpsPort, true)));

					// When the certificate check invokes this lambda, it turns HTTPS off in the
					// captured settings and saves them. After that, a later GetMainProblems call
					// with these settings adds no HTTPS checks.
					mainProblems.Add(new ProblemWrapper(TR.Translate("ARwH2A-102", "Database manager"), TR.Translate("ARwHtw-95", "SSL certificate (HTTPS)"), new CertificateProblem("5B02142A-A466-41AE-AF16-FBD039BC1AE3",
						serverSettings.HttpsPort, () =>
						{
							serverSettings.IsHttps = false;
							serverSettings.Save();
						})));
				}
			}

			return mainProblems;
		}

		public static List<ProblemWrapper> Get1CFolderProblems(string folder)
		{
			List<ProblemWrapper> baseProblems = new List<ProblemWrapper>();
			List<string> arrFolders = new List<string>();
			arrFolders.Add(folder);
			baseProblems.Add(new ProblemWrapper(TR.Translate("ARwH2A-102", "Database manager"), TR.Translate("ARwH8A-104", "Access to 1C folder"), new FolderAccessProblem(arrFolders.ToArray(), false, true, true)));

			return baseProblems;
		}

		/// <summary>
		/// One access check covers the ProgramData Alnotor root, its direct subfolders except the
		/// excluded ones, and two files under Common. If the root is missing, only the root and
		/// those two file paths are listed.
		/// </summary>
		public static List<ProblemWrapper> GetProgramDataBasicFolderProblems(bool recursive, bool withFiles, int maxNodeCount, bool force)
		{
			List<ProblemWrapper> mainProblems = new List<ProblemWrapper>();

			string programFilesFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Alnotor");
			List<string> arrFolders = new List<string>();
			arrFolders.Add(programFilesFolder);
			if (Directory.Exists(programFilesFolder))
			{
				string[] folders = Directory.GetDirectories(programFilesFolder);
				foreach (string folder in folders)
				{
					string folderName = (new DirectoryInfo(folder)).Name;
					// Exclusion entries end with a backslash, so the bare folder name gets one
					// appended before the case-sensitive lookup. Example: subfolder Logs becomes
					// Logs\ and is skipped, while Common becomes Common\ and is kept.
					if (!_listOfFoldersNotToBeChecked.Contains((folderName + @"\")))
					{
						if (Path.IsPathRooted(folder))
						{
							arrFolders.Add(folder);
						}
						else
						{
							arrFolders.Add(Path.Combine(programFilesFolder, folder));
						}
					}
				}
			}
			// Для задач на сервере, запущенных с правами администратора, нужно дать доступ на эти папки
			arrFolders.Add(Path.Combine(Path.Combine(programFilesFolder, "Common"), "apps.xml"));
			arrFolders.Add(Path.Combine(Path.Combine(programFilesFolder, "Common"), "lk.json"));

			// Every collected path goes into a single FolderAccessProblem, so the root, the
			// non-excluded subfolders and both files pass or fail as one entry.
			mainProblems.Add(new ProblemWrapper(TR.Translate("ARwH2A-102", "Database manager"), TR.Translate("ARwH4A-103", "Access to working folder"), new FolderAccessProblem(arrFolders.ToArray(), false, recursive, withFiles, maxNodeCount, force)));
			return mainProblems;
		}
		private static List<string> _listOfFoldersNotToBeChecked = new List<string>() { @"Backup\", @"Базы ZalvaVik\", "Databases\\", @"Logs\" };

		/// <summary>
		/// A null filter includes the machine-wide checks and every selected server app, with
		/// fromInstaller true. The service account check is appended last.
		/// </summary>
		public static List<ProblemWrapper> GetInstallerProblems()
		{
			var result = GetAllProblemsWrapper(null, null, true);

			result.Add(new ProblemWrapper(TR.Translate("ARwH2A-102", "Database manager"), TR.Translate("ARwH1g-101", "Setting up services"), new ServiceChangeAccountProblem()));

			return result;
		}

		/// <param name="recursive">If true, all subcatalogs are found</param>
		/// <param name="withFiles">If true, all files in the directory are found.</param>
		public static List<ProblemWrapper> GetProgramDataBasicFolderProblems(bool recursive, bool withFiles)
		{
			return GetProgramDataBasicFolderProblems(recursive, withFiles, DEFAULT_MAX_CHECK_RECURSIVE_NODE_COUNT, true);
		}
		public static List<ProblemWrapper> GetProgramDataBasicFolderProblems()
		{
			return GetProgramDataBasicFolderProblems(false, false, DEFAULT_MAX_CHECK_RECURSIVE_NODE_COUNT, true);
		}

		/// <summary>
		/// A null app yields an empty list. The folder check always comes first. The network and
		/// security checks require LocalServerMode; there the data service gets either the HTTPS
		/// set, with a certificate check, or the plain set, and an enabled print service adds its
		/// own port, firewall and ACL checks.
		/// </summary>
		public static List<ProblemWrapper> GetAppProblems(AppInstance app, bool fromInstaller = false)
		{
			var result = new List<ProblemWrapper>();

			if (app == null)
				return result;

			// Suffix passed to the firewall checks; for example, Name "Shop" and Id 42 give
			// "Shop_42".
			string servicePostfix = string.Format("{0}_{1}", app.Name, app.Id);

			FolderAccessProblem accessProblem = new FolderAccessProblem(new string[] { app.Folder }, true, true, true);
			// fromInstaller maps directly onto OnlyRootFolder.
			accessProblem.OnlyRootFolder = fromInstaller;
			result.Add(new ProblemWrapper(app.Name, MultiLang.TR.Translate("ARwHzg-100", "Access to database working folder"), accessProblem));

			if (app.CacheSettings.LocalServerMode)
			{
				result.Add(new ProblemWrapper(app.Name, MultiLang.TR.Translate("ARwHwQ-99", "Setting up security"),
					new SecurityProblem(app)));

				if (app.CacheSettings.ServerSettings.DataService.UseHttps)
				{
					result.Add(new ProblemWrapper(app.Name, MultiLang.TR.Translate("ARwHvg-98", "Checking port (HTTPS): ") + app.CacheSettings.ServerSettings.DataService.Port.ToString(), new PortFreeProblem(app.CacheSettings.ServerSettings.DataService.Port)));

					result.Add(new ProblemWrapper(app.Name, MultiLang.TR.Translate("ARwHvA-97", "Firewall settings (HTTPS)"), new FirewallProblem(servicePostfix, app.CacheSettings.ServerSettings.DataService.Port, FirewallProblem.PortType.DataServer)));

					result.Add(new ProblemWrapper(app.Name, MultiLang.TR.Translate("ARwHug-96", "Permission to listen to ACL address (HTTPS)"), new AclProblem(app.CacheSettings.ServerSettings.DataService.Port, true)));

					// When the certificate check invokes this lambda, it reloads the app's
					// settings, turns off HTTPS for the data service and saves them through the
					// app.
					result.Add(new ProblemWrapper(app.Name, MultiLang.TR.Translate("ARwHtw-95", "SSL certificate (HTTPS)"), new CertificateProblem(app.CacheSettings.ServerAppInstanceId, app.CacheSettings.ServerSettings.DataService.Port, () =>
					{
						var settings = app.GetSettings();
						settings.ServerSettings.DataService.UseHttps = false;
						app.SaveSettings(settings);
					})));
				}
				else
				{
					result.Add(new ProblemWrapper(app.Name, MultiLang.TR.Translate("ARwHsQ-94", "Checking port:") + app.CacheSettings.ServerSettings.DataService.Port.ToString(), new PortFreeProblem(app.CacheSettings.ServerSettings.DataService.Port)));

					result.Add(new ProblemWrapper(app.Name, MultiLang.TR.Translate("ARwHrw-93", "Firewall settings"), new FirewallProblem(servicePostfix, app.CacheSettings.ServerSettings.DataService.Port, FirewallProblem.PortType.DataServer)));

					result.Add(new ProblemWrapper(app.Name, MultiLang.TR.Translate("ARwHrQ-92", "Permission to listen to ACL address"), new AclProblem(app.CacheSettings.ServerSettings.DataService.Port, false)));
				}

				if (app.CacheSettings.ServerSettings.PrintService.Enabled)
				{
					result.Add(new ProblemWrapper(app.Name, MultiLang.TR.Translate("ARwHqg-91", "Checking port (print server):") + app.CacheSettings.ServerSettings.PrintService.Port.ToString(), new PortFreeProblem(app.CacheSettings.ServerSettings.PrintService.Port)));

					result.Add(new ProblemWrapper(app.Name, MultiLang.TR.Translate("ARwHpw-90", "Firewall settings (print server)"), new FirewallProblem(servicePostfix, app.CacheSettings.ServerSettings.PrintService.Port, FirewallProblem.PortType.PrintServer)));

					result.Add(new ProblemWrapper(app.Name, MultiLang.TR.Translate("ARwHpA-89", "Permission to listen to ACL address (print server)"), new AclProblem(app.CacheSettings.ServerSettings.PrintService.Port, false)));
				}
			}

			// These five app ids get the signature service check whether or not LocalServerMode is
			// set.
			if (app.AppId == Apps.ShoesMarkForeignWH.Id ||
				app.AppId == Apps.ShoesMarkFromScratch.Id ||
				app.AppId == Apps.ShoesMarkFullCycle.Id ||
				app.AppId == Apps.ShoesMarkStickCodes.Id ||
				app.AppId == Apps.ShoesMarkStickCodesOnRemains.Id)
			{
				result.Add(new ProblemWrapper(app.Name, MultiLang.TR.Translate("AkOc2g-185", "Verifying the signature service"), new ServiceRunningProblem()));
			}
			return result;
		}

		public static List<ProblemWrapper> GetAppProblemsFromXmlApp(string xml, bool fromInstaller)
		{
			// as yields null for a deserialized object of another type, and GetAppProblems then
			// returns an empty list.
			var app = AppsManager.LoadObjectFromString(xml) as AppInstance;
			return GetAppProblems(app, fromInstaller);
		}

		/// <summary>
		/// Returns apps in server mode that have server settings and either run in local server
		/// mode or have the print service enabled. A non-empty filterAppId is compared with
		/// ServerAppInstanceId, not AppId. Any exception is swallowed, and the apps collected so
		/// far are returned, possibly none.
		/// </summary>
		private static AppInstanceCollection GetServerApps(string filterAppId)
		{
			var result = new AppInstanceCollection();
			try
			{
				var appsManager = new AppsManager();
				foreach (var app in appsManager.GetAppInstances(true))
				{
					var cls = app.CacheSettings;
					if (!string.IsNullOrEmpty(filterAppId) && cls.ServerAppInstanceId != filterAppId)
						continue;

					if (cls.Mode == AppInstanceMode.Server && cls.HasServerSettings)
					{
						if (cls.LocalServerMode || cls.ServerSettings.PrintService.Enabled)
						{
							result.Add(app);
						}
					}
				}
			}
			catch (Exception)
			{
			}

			return result;
		}
		#endregion
	}
}
