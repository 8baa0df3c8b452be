namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Базы платформы для клиента на этом компьютере (список AppInstances.xml)
    /// </summary>
    public static class AppInstanceInfoWinHelper
    {
        /// <summary>
        /// Сведения о базе с этим идентификатором; null, если id пуст или такой базы нет
        /// </summary>
        public static AppInstanceInfo SearchApplicationInfoById(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            AppInstance instance = new AppsManager().FindById(id);
            return instance == null ? null : instance.CreateAppInstanceInfo(true, false);
        }

        /// <summary>
        /// Базы, к которым клиент может подключиться
        /// </summary>
        public static AppInstanceInfoList SearchEarlyConnectedApps()
        {
            AppInstanceInfoList list = new AppInstanceInfoList();
            foreach (AppInstance instance in new AppsManager().GetAppInstances(true))
                list.Add(instance.CreateAppInstanceInfo(true, false));
            return list;
        }

        /// <summary>
        /// Папка документов клиента базы
        /// </summary>
        public static string GetDocumentsPath(this AppInstanceInfo info)
        {
            return info.AppInstance == null ? null : info.AppInstance.Folders.WinClientDocumentsDir;
        }
    }
}
