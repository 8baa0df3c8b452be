using System.Collections.Generic;
using Alnotor.Licensing;
using Alnotor.Warehouse.Plugins;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Коннектор базы: модуль сервера, который создаёт и включает менеджер модулей
    /// </summary>
    public interface IConnectivityBase : IPlugin
    {
        string Id { get; }

        bool Enabled { get; set; }

        bool Initialized { get; }

        void Initialize();

        void Deinitialize();

        /// <summary>
        /// Проверка введённой пользователем лицензии
        /// </summary>
        void CheckLicenseLimitations(List<LicenseExternalSystem> supportedSystems);
    }
}
