using System;
using System.Net;

namespace Alnotor
{
    /// <summary>
    /// Вход клиента на сервер данных: кладёт учётные данные или токен в запрос, берёт новые токены из ответа.
    /// </summary>
    public interface IClientAuthenticate
    {
        TokenProtectedSource TokenSource { get; }

        void SetCredentials(string login, string password);

        string GetLogin();

        void Request(HttpWebRequest request);

        void Response(HttpWebResponse response);
    }

    /// <summary>
    /// Вход по логину и паролю (Basic), затем по токену, который сервер вернул в ответе.
    /// </summary>
    public class DefaultClientAuthenticate : IClientAuthenticate
    {
        private string login;
        private string password;

        public DefaultClientAuthenticate(string serverAddress, TokenProtectedSource tokenSource)
        {
            ServerAddress = serverAddress;
            TokenSource = tokenSource;
        }

        public string ServerAddress { get; private set; }

        public TokenProtectedSource TokenSource { get; private set; }

        /// <summary>
        /// Отдаёт имеющийся вход, а если его нет - новый для адреса сервера, с источником токенов от tokenSourceFactory.
        /// </summary>
        public static IClientAuthenticate CreateAuthIfNeed(IClientAuthenticate current, string serverAddress,
            Func<TokenProtectedSource> tokenSourceFactory, string login)
        {
            if (current != null)
                return current;
            var auth = new DefaultClientAuthenticate(serverAddress, tokenSourceFactory());
            auth.login = login;
            return auth;
        }

        public void SetCredentials(string login, string password)
        {
            this.login = login;
            this.password = password;
        }

        public string GetLogin()
        {
            return login;
        }

        public void Request(HttpWebRequest request)
        {
            string token = TokenSource.GetToken();
            if (!string.IsNullOrEmpty(token))
                request.Headers["Token"] = token;
            else if (login != null)
                request.Credentials = new NetworkCredential(login, password);
        }

        public void Response(HttpWebResponse response)
        {
            string token = response.Headers["Token"];
            if (!string.IsNullOrEmpty(token))
                TokenSource.SetToken(login, token, response.Headers["RefreshToken"]);
        }
    }
}
