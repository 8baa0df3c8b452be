using System;
using System.IO;
using System.Threading;
using Alnotor.Infrastructure;

namespace Alnotor.ZalvaVik.Server
{
    /// <summary>
    /// Главный сервер: веб-приложение менеджера серверов (каталог ManagerService рядом) на порту главного сервера.
    /// Enter останавливает сервер.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string serverDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            // каталог установки платформы - над каталогом сервера
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(FolderInfo.INSTALL_DIR_VARIABLE)))
                Environment.SetEnvironmentVariable(FolderInfo.INSTALL_DIR_VARIABLE, Path.GetDirectoryName(serverDir));

            MainServerSettings settings = MainServerSettings.Current;
            var server = new Cassini.Server("ZalvaVik", typeof(Program).Assembly.GetName().Version.ToString(),
                new Alnotor.Hosting.Settings(Alnotor.Hosting.Settings.IsDebug)
                {
                    IsDataServer = false,
                    PhysicalPath = Path.Combine(serverDir, "ManagerService"),
                    VirtualPath = "/",
                    HttpPort = settings.HttpPort,
                    HttpsPort = settings.HttpsPort,
                    UseHttp = !settings.IsHttps,
                    UseHttps = settings.IsHttps,
                    WatchDogTimeout = settings.ConnectionWatchDogTimeout
                });
            server.Start();

            var service = Alnotor.Infrastructure.ManagerService.CreateManagerService(string.Format("{0}://localhost:{1}", server.Protocol, server.Port));
            service.InitializeService("");
            Console.WriteLine("ZalvaVik server: {0}://127.0.0.1:{1}/ManagerService.asmx", server.Protocol, server.Port);

            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);

            service.DisposeService();
            server.Stop();
            return 0;
        }
    }
}
