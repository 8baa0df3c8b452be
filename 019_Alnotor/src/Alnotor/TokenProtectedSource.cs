using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Alnotor
{
    /// <summary>
    /// Токены входа на сервер данных базы; SaveState хранит их в папке базы, зашифрованными для текущего пользователя.
    /// </summary>
    public class TokenProtectedSource
    {
        private const string FileName = "token.dat";
        private readonly string folder;
        private string login;
        private string token;
        private string refreshToken;

        public TokenProtectedSource(string folder)
        {
            this.folder = folder;
            string path = Path.Combine(folder, FileName);
            if (File.Exists(path))
            {
                string[] lines = Encoding.UTF8.GetString(ProtectedData.Unprotect(File.ReadAllBytes(path), null, DataProtectionScope.CurrentUser)).Split('\n');
                if (lines.Length == 3)
                {
                    login = lines[0];
                    token = lines[1];
                    refreshToken = lines[2];
                }
            }
        }

        public string GetToken()
        {
            return token;
        }

        public string GetRefreshToken()
        {
            return refreshToken;
        }

        public void SetToken(string login, string token, string refreshToken)
        {
            this.login = login;
            this.token = token;
            this.refreshToken = refreshToken;
        }

        public void SaveState()
        {
            byte[] data = Encoding.UTF8.GetBytes(string.Join("\n", login, token, refreshToken));
            File.WriteAllBytes(Path.Combine(folder, FileName), ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser));
        }
    }
}
