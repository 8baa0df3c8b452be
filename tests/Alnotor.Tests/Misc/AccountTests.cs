using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Alnotor.Common.AppSettings;
using Alnotor.Connectivity.CloudLite;
using Alnotor.LK;
using Alnotor.LK.Authorization;
using Alnotor.LK.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Alnotor.Tests.Misc
{
    /// <summary>022: the account REST client against the account stand-in, lk.json, addresses, marking; 012: sign-in parsing, sign-out, auth URL.</summary>
    public class AccountTests : IDisposable
    {
        readonly string _saved;

        public AccountTests()
        {
            // lk.json lives in the common data folder, which the installer creates
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(LKConnectionSettings.AuthorizationFilePath)));
            _saved = File.Exists(LKConnectionSettings.AuthorizationFilePath) ? File.ReadAllText(LKConnectionSettings.AuthorizationFilePath) : null;
        }

        public void Dispose()
        {
            LKConnectionSettings.DeleteAuthorizationFile();
            if (_saved != null) File.WriteAllText(LKConnectionSettings.AuthorizationFilePath, _saved);
        }

        static CommonConfig Config(string appSettings)
        {
            string path = Path.Combine(ProgramRunner.TempDir(), "common.config");
            File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><appSettings>" + appSettings + "</appSettings></configuration>");
            return new CommonConfig(path);
        }

        // AuthorizationOptions shows a WPF MessageBox on a bad address, so Mono cannot run its constructor
        static AuthorizationService SignInService() =>
            (AuthorizationService)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(AuthorizationService));

        static JArray Records(int port, string token)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                return JArray.Parse(client.GetStringAsync("http://127.0.0.1:" + port + "/api/LocalBases/info/").Result);
            }
        }

        [Fact]
        public async Task DatabaseRecordsAreCreatedReplacedAndDeletedInTheAccount()
        {
            using (var api = new StubServer("AccountApi"))
            {
                var service = new DatabasesManagementService(new LKApiOptions(Config("<add key=\"LKAddress\" value=\"http://127.0.0.1:" + api.Port + "/api/LocalBases/\"/>")));
                var db = new DatabaseDTO { ServerId = "srv", DatabaseId = "db1", DatabaseName = "Store", ProductId = "49134246-DC95-4206-9E91-E9FBA1E925CB" };
                db.SetMarking(null);

                LKConnectionSettings.SaveAlnotorUserInfoFile(new AlnotorUserInfo { UserCode = "7", UserToken = "tok" });
                Assert.Empty(Records(api.Port, "tok"));

                await service.CreateOrChangeDatabase(db);
                var stored = Assert.Single(Records(api.Port, "tok"));
                Assert.Equal("Store", (string)stored["databaseName"]);
                Assert.Equal("MS-1C-DRIVER", (string)stored["marking"]);

                var renewed = new DatabaseDTO { ServerId = "srv", DatabaseId = "db2", DatabaseName = "Store" };
                await service.ChangeDatabaseIfIdIsNew(new DatabaseForDeletionDTO { ServerId = "srv", DatabaseId = "db1" }, renewed);
                Assert.Equal("db2", (string)Assert.Single(Records(api.Port, "tok"))["databaseId"]);

                await service.DeleteDatabase(new DatabaseForDeletionDTO { ServerId = "srv", DatabaseId = "db2" });
                Assert.Empty(Records(api.Port, "tok"));
            }
        }

        [Fact]
        public void UserFileIsSavedReadTouchedAndDeletedBySignOut()
        {
            LKConnectionSettings.SaveAlnotorUserInfoFile(new AlnotorUserInfo { UserCode = "7", UserMail = "a@b.c", UserToken = "tok", UserName = "Ann" });
            Assert.Equal("tok", LKConnectionSettings.GetUserToken());
            Assert.Equal("7", LKConnectionSettings.GetUserId());
            Assert.Equal("Ann", LKConnectionSettings.GetUserObject().UserName);
            File.SetLastWriteTime(LKConnectionSettings.AuthorizationFilePath, DateTime.Now.AddDays(-1));
            LKConnectionSettings.RefreshAuthorizationFile();
            Assert.True(File.GetLastWriteTime(LKConnectionSettings.AuthorizationFilePath) > DateTime.Now.AddMinutes(-1));

            SignInService().SignOut();
            Assert.False(LKConnectionSettings.AuthorizationFileExists());
            Assert.Equal("", LKConnectionSettings.GetUserToken());
        }

        [Fact]
        public void ApiAddressComesFromCommonConfigOrDefault()
        {
            Assert.Equal("https://account.example/api/LocalBases/", new LKApiOptions(Config("")).LKAddress.ToString());
            Assert.Equal("http://127.0.0.1:5/api/", new LKApiOptions(Config("<add key=\"LKAddress\" value=\"http://127.0.0.1:5/api/\"/>")).LKAddress.ToString());
        }

        [Fact]
        public async Task SignInRedirectIsParsedIntoUserInfo()
        {
            var service = SignInService();
            var info = await service.GetUserInformation("GET /?user_id=42&mail=ann%40shop.example&firstName=%25D0%2590%25D0%25BD%25D0%25BD%25D0%25B0&lastName=Lee&token=abc.def HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
            Assert.Equal("42", info.UserCode);
            Assert.Equal("ann@shop.example", info.UserMail);
            Assert.Equal("Анна Lee", info.UserName);
            Assert.Equal("abc.def", info.UserToken);

            var anonymous = await service.GetUserInformation("GET /?user_id=9&mail=&firstName=&lastName=&token=t HTTP/1.1\r\n");
            Assert.Equal("User 9", anonymous.UserName);
        }

        // Authorize's loopback listener (its steps less the WebView2 window, which Mono cannot show) takes the browser's
        // redirect; GetUserInformation answers the browser and parses the user
        [Fact]
        public async Task LoopbackListenerTakesTheRedirectAndAnswersTheBrowser()
        {
            var service = SignInService();
            object Call(string name, params object[] args) =>
                typeof(AuthorizationService).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, args);
            service.AuthTcpListener = new TcpListener(IPAddress.Loopback, 0);
            service.AuthTcpListener.Start();
            using (var browser = new TcpClient("127.0.0.1", ((IPEndPoint)service.AuthTcpListener.LocalEndpoint).Port))
            {
                byte[] request = Encoding.ASCII.GetBytes("GET /?user_id=42&mail=a%40b.c&firstName=Ann&lastName=Lee&token=t1 HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
                browser.GetStream().Write(request, 0, request.Length);
                var client = await (Task<TcpClient>)Call("AcceptTcpClientWithCancellationAsync", service.AuthTcpListener, CancellationToken.None);
                typeof(AuthorizationService).GetField("_authTcpClient", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, client);
                Assert.True(ProgramRunner.WaitFor(() => client.Available == request.Length, 5000));

                var info = await service.GetUserInformation((string)Call("ReadString", client));
                Assert.Equal(("42", "a@b.c", "Ann Lee", "t1"), (info.UserCode, info.UserMail, info.UserName, info.UserToken));
                string page = new StreamReader(browser.GetStream()).ReadToEnd();
                Assert.StartsWith("HTTP/1.0 200 OK", page);
                Assert.Contains("Please return to the app.", page);
            }
        }
    }
}
