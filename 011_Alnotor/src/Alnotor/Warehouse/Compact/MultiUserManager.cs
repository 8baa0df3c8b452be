using System;
using System.Reflection;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Вход нескольких пользователей: каждый сеанс пользователя идёт в своём домене приложения (Main2 запускается
    /// в нём заново); общие сведения хранятся в данных главного домена.
    /// </summary>
    public static class MultiUserManager
    {
        /// <summary>
        /// Параметры командной строки программы
        /// </summary>
        public static string[] Args { get; set; }

        /// <summary>
        /// Метод, запускающий сеанс пользователя (Start.Main2)
        /// </summary>
        public static MethodInfo Main2Method { get; set; }

        /// <summary>
        /// Сеанс после блокировки (повторный вход)
        /// </summary>
        public static bool AfterBlock { get; set; }

        public static AppDomain MainDomain
        {
            get { return (AppDomain.CurrentDomain.GetData("MainDomain") as AppDomain) ?? AppDomain.CurrentDomain; }
        }

        /// <summary>
        /// Первый вход после запуска программы
        /// </summary>
        public static bool IsFirstUserLogin
        {
            get
            {
                object value = AppDomain.CurrentDomain.GetData("FirstUserLogin");
                return value == null || (bool)value;
            }
        }

        /// <summary>
        /// Сеанс начат сменой пользователя
        /// </summary>
        public static bool ChangedUser
        {
            get
            {
                object value = AppDomain.CurrentDomain.GetData("ChangedUser");
                return value != null && (bool)value;
            }
        }

        /// <summary>
        /// База последнего вошедшего пользователя
        /// </summary>
        public static string DomainAppId
        {
            get { return MainDomain.GetData("DomainAppId") as string; }
        }

        public static string MainDomainUsername
        {
            get { return MainDomain.GetData("MainDomainUsername") as string; }
            set { MainDomain.SetData("MainDomainUsername", value); }
        }

        /// <summary>
        /// Домен, закрытый пользователем (0 - ни один)
        /// </summary>
        public static int ClosedDomainId
        {
            get
            {
                object value = MainDomain.GetData("ClosedDomainId");
                return value == null ? 0 : (int)value;
            }
            set { MainDomain.SetData("ClosedDomainId", value); }
        }

        /// <summary>
        /// Закрыть программу целиком, а не только сеанс
        /// </summary>
        public static bool CloseAllDomains
        {
            get
            {
                object value = MainDomain.GetData("CloseAllDomains");
                return value != null && (bool)value;
            }
            set { MainDomain.SetData("CloseAllDomains", value); }
        }

        /// <summary>
        /// Пользователь прошлого сеанса и его пароль
        /// </summary>
        public static string DomainUsername
        {
            get { return MainDomain.GetData("DomainUsername") as string; }
        }

        public static string DomainPasswordHash
        {
            get { return MainDomain.GetData("DomainPasswordHash") as string; }
        }

        public static void UpdateUserInfo(string userName, string userId, string appId)
        {
            MainDomain.SetData("DomainUserId", userId);
            MainDomain.SetData("DomainAppId", appId);
        }

        public static void SetDomainUserInfo(string userName, string password)
        {
            MainDomain.SetData("DomainUsername", userName);
            MainDomain.SetData("DomainPasswordHash", password);
        }

        /// <summary>
        /// Окна сеансов других пользователей скрываются
        /// </summary>
        public static void SendHideCommand()
        {
            MainDomain.SetData("VisibleDomainId", AppDomain.CurrentDomain.Id);
        }

        /// <summary>
        /// Запускает сеансы пользователей, каждый в новом домене, пока программа не закрыта
        /// </summary>
        public static void ControlMainCycle(string[] args)
        {
            AppDomain main = AppDomain.CurrentDomain;
            bool first = true;
            while (true)
            {
                ClosedDomainId = 0;
                AppDomain domain = AppDomain.CreateDomain("ZalvaVik user", null, main.SetupInformation);
                domain.SetData("MainDomain", main);
                domain.SetData("Args", args);
                domain.SetData("FirstUserLogin", first);
                domain.SetData("ChangedUser", !first);
                try
                {
                    SessionRunner runner = (SessionRunner)domain.CreateInstanceAndUnwrap(typeof(SessionRunner).Assembly.FullName, typeof(SessionRunner).FullName);
                    runner.Run(Main2Method.DeclaringType.AssemblyQualifiedName, Main2Method.Name, args);
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
                first = false;
                if (CloseAllDomains)
                    break;
            }
        }

        private class SessionRunner : MarshalByRefObject
        {
            public void Run(string typeName, string methodName, string[] args)
            {
                MethodInfo method = Type.GetType(typeName, true).GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
                method.Invoke(null, new object[] { args });
            }
        }
    }
}
