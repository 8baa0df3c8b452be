using System;
using System.Drawing;
using System.Windows.Forms;
using Alnotor.Infrastructure;
using Alnotor.Security;

namespace Alnotor.Warehouse.Com.Security
{
    /// <summary>
    /// Вход в базу для настольных программ. База без авторизации на сервере (HasServerAuth) входа не требует.
    /// Базу с авторизацией проверяет её сервер данных; отсюда он недоступен, и вход отклоняется.
    /// </summary>
    public class UserAuthFileForm
    {
        readonly string _folder;

        public UserAuthFileForm(string folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// Вход на сервер данных после Authenticate (без авторизации на сервере - не нужен, null).
        /// </summary>
        public IClientAuthenticate ClientAuth { get; private set; }

        public bool Authenticate(StorageConnector connector, RoleUserGroup role = RoleUserGroup.Users, bool autoLogin = false)
        {
            AppInstanceSettings settings = AppInstanceSettings.LoadSettings(_folder);
            if (settings == null || !settings.HasServerAuth)
                return true;

            Log.Write(string.Format("Database in '{0}' requires server authorization ({1}); the data server is not reachable.", _folder, role));
            if (!autoLogin)
                MessageBox.Show(MultiLang.TR.Translate("UserAuthFileForm-1", "The database requires authorization on its data server, which is not available."), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
    }
}
