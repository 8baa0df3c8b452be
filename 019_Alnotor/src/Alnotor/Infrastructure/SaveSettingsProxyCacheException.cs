using System;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Настройки удалённой базы сохранены на сервере, но не в локальной копии.
    /// </summary>
    public class SaveSettingsProxyCacheException : Exception
    {
    }
}
