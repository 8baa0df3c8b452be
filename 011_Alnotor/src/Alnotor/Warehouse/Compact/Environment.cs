namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Конфигурация открытой клиентом базы (Alnotor.Warehouse.Environment из папки базы): пользователи,
    /// операции и операции-обработчики запуска, входа и выхода.
    /// </summary>
    public static class Environment
    {
        /// <summary>
        /// Конфигурация базы, открытой MainApp.SelectApp
        /// </summary>
        public static Alnotor.Warehouse.Environment Current
        {
            get { return Alnotor.Warehouse.Environment.Opened; }
            set { Alnotor.Warehouse.Environment.Opened = value; }
        }

        public static UserCollection Users
        {
            get { return Current == null ? new UserCollection() : Current.Users; }
        }

        public static OperationCollection Operations
        {
            get { return Alnotor.Warehouse.Environment.Operations; }
        }

        /// <summary>
        /// Операция, выполняемая при запуске (до входа пользователя)
        /// </summary>
        public static Operation OnStartHandler
        {
            get { return Operations.FindByName("OnStart"); }
        }

        /// <summary>
        /// Операция, выполняемая вместо обычного входа
        /// </summary>
        public static Operation OnLoginHandler
        {
            get { return Operations.FindByName("OnLogin"); }
        }

        /// <summary>
        /// Операция, выполняемая при выходе
        /// </summary>
        public static Operation OnExitHandler
        {
            get { return Operations.FindByName("OnExit"); }
        }
    }
}
