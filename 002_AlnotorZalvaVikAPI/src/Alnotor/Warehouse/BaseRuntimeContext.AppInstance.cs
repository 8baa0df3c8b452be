using Alnotor.Infrastructure;

namespace Alnotor.Warehouse
{
    public partial class BaseRuntimeContext
    {
        /// <summary>
        /// Экземпляр приложения (база), который обслуживает сервер
        /// </summary>
        public AppInstance AppInstance { get; set; }
    }

    /// <summary>
    /// Текущее приложение
    /// </summary>
    public static class Main
    {
        public static AppInstance AppInstance
        {
            get { return BaseRuntimeContext.Current == null ? null : BaseRuntimeContext.Current.AppInstance; }
        }
    }
}
