using System;
using System.IO;
using System.Threading;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Alnotor.ZalvaVik.API.Extensions;
using Microsoft.AspNet.OData.Extensions;
using Alnotor.Infrastructure;
using Alnotor.Warehouse;
using Alnotor.ZalvaVik.API.V1;
using Microsoft.Owin.Hosting;
using Owin;

namespace Alnotor.DataServer
{
    /// <summary>
    /// Data server: opens the database folder and serves its OData API (api/v1) on 127.0.0.1.
    /// Usage: Alnotor.DataServer.exe database-folder [port]
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: Alnotor.DataServer.exe database-folder [port]");
                return 2;
            }
            string folder = Path.GetFullPath(args[0]);
            int port = args.Length > 1 ? int.Parse(args[1]) : 8080;

            Directory.CreateDirectory(folder);
            Log.Initialize(Path.Combine(folder, "dataserver.log"));
            StorageManager.Open(folder);
            BaseRuntimeContext.Current.AppInstance = new AppInstance { Id = Path.GetFileName(folder), Name = Path.GetFileName(folder), Folder = folder };

            // WebApiConfig.InitApi's steps on a self-host configuration: GlobalConfiguration belongs to
            // an ASP.NET host (its routes need the hosting environment's virtual path).
            var config = new HttpConfiguration();
            config.MessageHandlers.Add(new DatabaseUserHandler());
            // Controllers are looked up in the API's and OData's namespaces only: the library also holds WPF types,
            // which Mono cannot load.
            config.Services.Replace(typeof(IHttpControllerTypeResolver), new DefaultHttpControllerTypeResolver(ApiControllers.IsApiController));
            config.AddODataQueryFilter();
            config.Services.Replace(typeof(IHttpControllerSelector), new ODataVersionControllerSelector(config));
            WebApiConfig.Register(config);
            config.EnsureInitialized();

            string url = "http://127.0.0.1:" + port + "/";
            using (WebApp.Start(url, app => app.UseWebApi(config)))
            {
                Console.WriteLine("Serving " + folder + " at " + url + "api/v1");
                // Runs until the process is stopped.
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
