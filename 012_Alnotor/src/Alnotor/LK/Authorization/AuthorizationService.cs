/*
 * Runs a browser-based sign-in that comes back to the app through a one-shot HTTP listener on the
 * loopback interface. Authorize opens a listener on an OS-chosen port and passes its address as
 * redirect_url to the authorization page, shown in a WebView2 window or an external browser. It
 * then waits for one connection and returns that connection's raw request text. GetUserInformation
 * must follow with that text: it answers the waiting client with a short HTML page and parses user
 * id, mail, names and token from the request. Closing the window calls
 * StopAuthTcpClientConnection, which cancels the wait; the listener, client and cancellation
 * source are fields shared by these methods.
 */
using Alnotor.Connectivity.CloudLite;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using MultiLang;

namespace Alnotor.LK.Authorization
{
    public class AuthorizationService
    {
        /// <summary>
        /// Static, so every instance uses the address last passed to any constructor.
        /// </summary>
        private static string _authorizationURL;
        /// <summary>
        /// Sent back to the browser after sign-in; the page asks the user to return to the app and
        /// reloads elsewhere after five seconds.
        /// </summary>
        private const string RESPONSE_MESSAGE = "<html><head><meta http-equiv='refresh' content='5;url=https://account.example'></head><body>Please return to the app.</body></html>";
        private const int CHECKCONNECTION_RETRIES = 3;
        private const int CHECKCONNECTION_RETRY_TIMEOUT = 2000;
        /// <summary>
        /// Because . does not cross a newline, the match stays on one line, and the trailing space
        /// ends the token group. On a request line such as 'GET
        /// /?user_id=7&amp;mail=a%40b&amp;firstName=&amp;lastName=&amp;token=t HTTP/1.1' the groups
        /// are 7, a%40b, empty, empty and t.
        /// </summary>
        private const string AUTH_RESPONSE_PATTERN = @"user_id=(.*)&mail=(.*)&firstName=(.*)&lastName=(.*)&token=(.*) ";
        /// <summary>
        /// WebView2 user data folder, relative to the local application data folder.
        /// </summary>
        private const string WEBVIEW2_USERPATH = @"Alnotor\Web";
        /// <summary>
        /// Set by Authorize and cleared by StopAuthTcpClientConnection.
        /// </summary>
        private TcpListener _authTcpListener;
        /// <summary>
        /// Accepted by Authorize and left open so GetUserInformation can send the reply.
        /// </summary>
        private TcpClient _authTcpClient;
        /// <summary>
        /// Replaced on each Authorize; cancelling it ends the pending accept.
        /// </summary>
        private CancellationTokenSource _cts;

        public TcpListener AuthTcpListener
        {
            get => _authTcpListener;
            set => _authTcpListener = value;
        }
        public string UserEMail { get; set; }
        public string UserName { get; set; }

        public AuthorizationService(AuthorizationOptions authorizationOptions)
        {
            _authorizationURL = authorizationOptions.LKAuthUrl;
        }

        private static int GetRandomUnusedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private async Task<bool> IsWebsiteAvailable(string url)
        {
            for (var i = 0; i < CHECKCONNECTION_RETRIES; i++)
            {
                Thread.Sleep(CHECKCONNECTION_RETRY_TIMEOUT);
                var statusCode = 0;
                try
                {
                    using var response = (HttpWebResponse)await ((HttpWebRequest)WebRequest.Create(url)).GetResponseAsync();
                    statusCode = (int)response.StatusCode;
                }
                catch (WebException e)
                {
                    if (e.Response != null) 
                        statusCode = (int)((HttpWebResponse)e.Response).StatusCode;
                }
                if (statusCode == 200)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the shown window, or null when WebView2 can't be set up and the link went to an
        /// external browser. In that case Authorize still waits, and only
        /// StopAuthTcpClientConnection can end the wait.
        /// </summary>
        private Window ShowAuthorizationWindow(string authLink)
        {
            try
            {
                // The version string is unused; when no WebView2 Runtime is found the call throws,
                // which sends control to the external-browser fallback below.
                var availableVersion = Microsoft.Web.WebView2.Core.CoreWebView2Environment.GetAvailableBrowserVersionString(null);
                var userDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), WEBVIEW2_USERPATH);
                if (!Directory.Exists(userDataPath))
                {
                    Directory.CreateDirectory(userDataPath);
                }
                var control = new LKAuthorizationForm(authLink, userDataPath);
                Window window = new Window
                {
                    Title = TR.Translate("LKAuth-0", "Authorization in the personal account"),
                    Content = control,
                    Height = 700d,
                    Width = 600d,
                    WindowStyle = WindowStyle.ToolWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = System.Windows.Application.Current.MainWindow
                };
                // Closing the window, by the user or by Authorize's finally block, stops the
                // listener through StopAuthTcpClientConnection.
                window.Closed += OnAuthorizationWindowClose;
                window.Show();
                return window;
            }
            catch (Exception e)
            {
                Log.Write("ShowAuthorizationWindow", e, Log.LogType.ERROR);
                try
                {
                    // Opens the link in the default browser; if the shell can't launch it,
                    // Internet Explorer is tried.
                    Process.Start(new ProcessStartInfo(authLink) { UseShellExecute = true });
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    Process.Start("IExplore.exe", authLink);
                }
                return null;
            }
        }

        private void OnAuthorizationWindowClose(object sender, EventArgs args)
        {
            StopAuthTcpClientConnection();
        }

        /// <summary>
        /// Stops as soon as DataAvailable is false, so the result holds only bytes received by
        /// then; a read of zero bytes means the peer closed. Bytes are collected first and decoded
        /// once, so a UTF-8 character split between reads still decodes whole.
        /// </summary>
        private string ReadString(TcpClient client)
        {
            var bytes = new byte[client.ReceiveBufferSize];
            string str = null;
            using (var ms = new MemoryStream())
            {
                var networkStream = client.GetStream();
                do
                {
                    var length = networkStream.Read(bytes, 0, bytes.Length);
                    if (length <= 0)
                    {
                        break;
                    }
                    ms.Write(bytes, 0, length);                    
                } while (networkStream.DataAvailable);
                str = Encoding.UTF8.GetString(ms.ToArray());
            }
            return str;
        }

        private Task WriteStringAsync(TcpClient client, string str)
        {
            return Task.Run(() =>
            {
                // Disposing the writer flushes the reply and disposes the network stream with it.
                using (var sw = new StreamWriter(client.GetStream(), new UTF8Encoding(false)))
                {
                    sw.Write("HTTP/1.0 200 OK");
                    sw.Write(Environment.NewLine);
                    sw.Write("Content-Type: text/html; charset=UTF-8");
                    sw.Write(Environment.NewLine);
                    // Counts characters; for the ASCII-only RESPONSE_MESSAGE that equals the UTF-8
                    // byte count, since the encoding above writes no BOM.
                    sw.Write("Content-Length: " + str.Length.ToString());
                    sw.Write(Environment.NewLine);
                    sw.Write(Environment.NewLine);
                    sw.Write(str);
                }
            });
        }

        /// <summary>
        /// Returns the raw request text, or null if the wait is cancelled or fails, in which case
        /// the listener and client are released. On success the client stays open for
        /// GetUserInformation.
        /// </summary>
        public async Task<string> Authorize()
        {
            // Port 0 lets the OS pick a free port; the chosen port is read back from LocalEndpoint
            // below.
            AuthTcpListener = new TcpListener(IPAddress.Loopback, 0);
            AuthTcpListener.Start();

            var clientEndPoint = $"http://{IPAddress.Loopback}:{((IPEndPoint)AuthTcpListener.LocalEndpoint).Port}/";
            Log.Write(
                string.Format(
                    TR.Translate("LKAuth-1", "Uri for internet exchange registration '{0}'")
                , clientEndPoint)
                , Log.LogType.DEBUG
                );

            // The endpoint is escaped so its colon and slashes travel as one query value.
            var authorizationRequest = $"{_authorizationURL}?redirect_url={Uri.EscapeDataString(clientEndPoint)}";
            Log.Write(
                string.Format(
                    TR.Translate("LKAuth-2", "AuthorizationRequest for internet exchange registration '{0}'")
                , authorizationRequest)
                , Log.LogType.DEBUG
                );

            var window = ShowAuthorizationWindow(authorizationRequest);

            try
            {
                _cts = new CancellationTokenSource();
                _authTcpClient = await AcceptTcpClientWithCancellationAsync(AuthTcpListener, _cts.Token);
                return ReadString(_authTcpClient);
            }
            catch (Exception)
            {
                // Reached on cancellation from closing the window as well as on socket errors.
                _authTcpClient?.Dispose();
                AuthTcpListener?.Stop();
                AuthTcpListener = null;
            }
            finally
            {
                // Also runs on success; the Closed handler then stops the listener, but the
                // accepted client stays open.
                window?.Close();
            }
            return null;
        }

        /// <summary>
        /// Cancelling ends the accept wait with OperationCanceledException; the listener is stopped
        /// and dropped, so a later Authorize starts a new one.
        /// </summary>
        public void StopAuthTcpClientConnection()
        {
            _cts?.Cancel();
            AuthTcpListener?.Stop();
            AuthTcpListener = null;
        }

        /// <summary>
        /// Races the accept against a delay that ends only on cancellation. If cancellation wins,
        /// the accept task is left pending and is not awaited here.
        /// </summary>
        private async Task<TcpClient> AcceptTcpClientWithCancellationAsync(TcpListener listener, CancellationToken cancellationToken)
        {
            var acceptTask = listener.AcceptTcpClientAsync();
            var completedTask = await Task.WhenAny(
                acceptTask,
                Task.Delay(Timeout.Infinite, cancellationToken)
                );

            if (completedTask == acceptTask)
            {
                return await acceptTask;
            }
            else
            {
                throw new OperationCanceledException("Operation was cancelled.");
            }
        }

        public void SignOut()
        {
            LKConnectionSettings.DeleteAuthorizationFile();
        }

        /// <summary>
        /// Must run after Authorize with its result, since it replies on the client Authorize
        /// accepted.
        /// </summary>
        public async Task<AlnotorUserInfo> GetUserInformation(string response)
        {
            try
            {
                // The reply is written in the background and not awaited; the continuation runs
                // whether the write succeeded or faulted and releases the client and listener.
                _ = WriteStringAsync(_authTcpClient, RESPONSE_MESSAGE).ContinueWith(t =>
                  {
                      _authTcpClient.Dispose();
                      _authTcpListener?.Stop();
                  });
            }
            catch (Exception)
            {
                _authTcpClient?.Dispose();
                _authTcpListener?.Stop();
            }

            // If nothing matches, every group value is empty, giving an empty mail and the name
            // "User ".
            var match = Regex.Match(response, AUTH_RESPONSE_PATTERN);
            var userCode = match.Groups[1].Value;
            var userMail = match.Groups[2].Value;
            var firstName = match.Groups[3].Value;
            var lastName = match.Groups[4].Value;
            var userToken = match.Groups[5].Value;

            UserEMail = Uri.UnescapeDataString(userMail);
            UserName = null;
            if (!string.IsNullOrEmpty(firstName))
            {
                // Names are unescaped twice, so %2520 becomes %20 and then a space; the mail is
                // unescaped once.
                UserName = Uri.UnescapeDataString(Uri.UnescapeDataString(firstName));
                if (!string.IsNullOrEmpty(lastName))
                {
                    UserName = UserName + " " + Uri.UnescapeDataString(Uri.UnescapeDataString(lastName));
                }
            }
            else if (!string.IsNullOrEmpty(lastName))
            {
                UserName = Uri.UnescapeDataString(Uri.UnescapeDataString(lastName));
            }

            if (string.IsNullOrEmpty(UserName))
            {
                // With the example under AUTH_RESPONSE_PATTERN, both names are empty and the name
                // becomes "User 7".
                UserName = "User " + userCode;
            }

            return new AlnotorUserInfo { UserCode = userCode, UserMail = UserEMail, UserToken = userToken, UserName = UserName };
        }

    }
}
