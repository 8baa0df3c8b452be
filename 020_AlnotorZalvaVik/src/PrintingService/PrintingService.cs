using System;
using System.Web.Services;
using Alnotor.Infrastructure;

namespace Alnotor.ZalvaVik.PrintingService
{
    /// <summary>
    /// Сервер печати базы: менеджер серверов передаёт ему базу (InitializeService) и проверяет его работу (CheckConnection).
    /// </summary>
    [WebService(Namespace = "http://alnotor.ru/EasyWarehousePrinting")]
    public class PrintingService : WebService
    {
        private static AppInstance _instance;

        [WebMethod]
        public void InitializeService(string strAppInstance)
        {
            AppInstance instance = AppsManager.LoadObjectFromString(strAppInstance) as AppInstance;
            if (instance == null)
                throw new ArgumentException("Не передана база данных сервера печати.");
            _instance = instance;
            Log.Write(String.Format("Сервер печати базы данных '{0}' инициализирован", instance.Name));
        }

        [WebMethod]
        public bool CheckConnection(string xml)
        {
            return _instance != null;
        }
    }
}
