using Alnotor.CompactForms;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Вход пользователя без экрана входа: по логину и паролю командной строки, по временному идентификатору,
    /// автовход по настройкам.
    /// </summary>
    public static class AuthorizationService
    {
        /// <summary>
        /// Сервер требует входа (база не открылась без него)
        /// </summary>
        public static bool IsForceAuth { get; set; }

        /// <summary>
        /// Вход по логину и паролю командной строки, когда сервер его требует
        /// </summary>
        public static bool TryForceAuthSecondLogin()
        {
            if (!IsForceAuth || string.IsNullOrEmpty(MainApp.ArgumentsAuthLogin))
                return false;
            return SetUser(Environment.Users.FindById(MainApp.ArgumentsAuthLogin), MainApp.ArgumentsAuthPassword);
        }

        /// <summary>
        /// Вход по временному идентификатору пользователя (FormStack.Session["tempUid"])
        /// </summary>
        public static bool TryAutomaticAuthorizationByTempUid()
        {
            string tempUid = FormStack.Session["tempUid"] as string;
            if (string.IsNullOrEmpty(tempUid))
                return false;
            FormStack.Session["tempUid"] = null;
            User user = Environment.Users.FindByBarcode(tempUid);
            if (user == null)
                return false;
            FormStack.Session["currentUser"] = user;
            return true;
        }

        /// <summary>
        /// Автовход: настройки "autologin" (да/нет), "autologinuser", "autologinpassword"
        /// </summary>
        public static bool TryAutologin()
        {
            if (!MainApp.Configuration.AppSettings.GetBoolean("autologin", false))
                return false;
            return SetUser(Environment.Users.FindById(MainApp.Configuration.AppSettings["autologinuser"]),
                MainApp.Configuration.AppSettings["autologinpassword"]);
        }

        private static bool SetUser(User user, string password)
        {
            if (user == null || !user.CheckPassword(password ?? ""))
                return false;
            FormStack.Session["currentUser"] = user;
            return true;
        }
    }
}
