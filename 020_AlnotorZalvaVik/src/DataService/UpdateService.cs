using System;
using System.Web.Services;
using Alnotor.Infrastructure;

namespace Alnotor.ZalvaVik.DataService
{
    /// <summary>
    /// Служба обновлений сервера данных: менеджер серверов передаёт ей базу при запуске сервера данных (InitializeService)
    /// и освобождает её при остановке (DisposeService).
    /// </summary>
    [WebService(Namespace = "http://alnotor.ru/EasyWarehouse")]
    public class UpdateService : WebService
    {
        [WebMethod]
        public void InitializeService(string strAppInstance)
        {
            AppInstance instance = AppsManager.LoadObjectFromString(strAppInstance) as AppInstance;
            if (instance == null)
                throw new ArgumentException("Не передана база данных службы обновлений.");
            Log.Write(String.Format("Служба обновлений базы данных '{0}' инициализирована", instance.Name));
        }

        [WebMethod]
        public void DisposeService()
        {
            Log.Write("Служба обновлений остановлена");
        }
    }
}
