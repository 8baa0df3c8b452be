using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Alnotor.Infrastructure;
using Alnotor.LK.Models;

namespace Alnotor.LK
{
    /// <summary>
    /// Записи личного кабинета о базах этого компьютера.
    /// </summary>
    public static class DatabaseManagementServiceHelper
    {
        public static DatabaseDTO FillDatabaseDTO(AppInstance instance)
        {
            AppInstanceSettings settings = instance.CacheSettings;
            AppDescription descr = instance.GetAppDescription();
            DatabaseDTO database = new DatabaseDTO();
            database.ServerId = System.Environment.MachineName;
            database.DatabaseId = instance.Id;
            database.DatabaseName = instance.Name;
            database.DatabaseDescription = instance.Comment;
            if (Directory.Exists(instance.Folder))
                database.CreateDate = Directory.GetCreationTime(instance.Folder).ToString("s", CultureInfo.InvariantCulture);
            database.ClientId = LKConnectionSettings.GetUserId();
            List<string> urls = new List<string>();
            if (settings != null)
            {
                string address = settings.GetDataServerAddress();
                if (!string.IsNullOrEmpty(address))
                    urls.Add(address);
                string print = settings.GetPrintServerAddress();
                if (!string.IsNullOrEmpty(print) && settings.ServerSettings.PrintService.Enabled)
                    urls.Add(print);
            }
            database.Urls = urls.ToArray();
            database.ProductId = instance.AppId;
            database.ProductName = descr != null ? descr.AppName : instance.AppName;
            database.ProductVersion = descr != null && descr.AppVersion != null ? descr.AppVersion.ToString() : null;
            database.ServerVersion = PlatformComponents.GetMsiPlatformVersion(true).ToString();
            database.SetMarking(settings == null ? null : settings.GetValue("Marking"));
            return database;
        }

        public static DatabaseForDeletionDTO FillDatabaseForDeletionDTO(string databaseId)
        {
            return new DatabaseForDeletionDTO
            {
                ServerId = System.Environment.MachineName,
                DatabaseId = databaseId,
                ClientId = LKConnectionSettings.GetUserId()
            };
        }
    }
}
