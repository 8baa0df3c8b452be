using System.Collections.Generic;
using Alnotor.Warehouse.Plugins.APIExtender;

namespace Alnotor.Warehouse.Plugins
{
    /// <summary>
    /// Подключаемый модуль сервера
    /// </summary>
    public interface IPlugin
    {
    }

    /// <summary>
    /// Модуль, добавляющий группы объектов в API
    /// </summary>
    public interface IApiExtenderPlugin : IPlugin
    {
        IEnumerable<IApiGroup> ApiGroup { get; }
    }
}

namespace Alnotor.Warehouse.Plugins.APIExtender
{
    /// <summary>
    /// Группа объектов модуля в API (Plugins/{Id})
    /// </summary>
    public interface IApiGroup
    {
        string Id { get; }
        IEnumerable<object> GetList();
        object Get(string id);
        object Post(object entity);
        object Put(string id, object entity);
        void Delete(string id);
        object CreateNewEntity();
        string GetEntityIdFieldName();
    }
}
