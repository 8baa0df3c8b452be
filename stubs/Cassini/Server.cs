// Stand-in for Cassini.Server, the in-process ASP.NET web server (not shipped) that 020's AppInstancesManager
// creates per database. It hands the application to Mono's ASP.NET hosting: ApplicationHost.CreateApplicationHost
// makes the application's domain over Settings.PhysicalPath/VirtualPath, where Host takes the requests on
// 127.0.0.1 at the port with HttpListener and runs them through HttpRuntime. When ASP.NET unloads the domain by
// itself (Web.config or bin changed), the server makes a new one and raises OnServerRestart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Web.Hosting;

namespace Cassini
{
    public delegate void ServerRestartEventHandler(Server server);

    public class Server
    {
        private readonly object _lock = new object();
        private readonly Alnotor.Hosting.Settings _settings;
        private readonly List<string[]> _mappedPaths = new List<string[]>();
        private Host _host;
        private UnloadNotifier _notifier;

        public event ServerRestartEventHandler OnServerRestart;

        public Server(string name, string version, Alnotor.Hosting.Settings settings)
        {
            Name = name;
            Version = version;
            _settings = settings;
        }

        public string Name { get; private set; }
        public string Version { get; private set; }

        public string Protocol
        {
            get { return _settings.UseHttps ? "https" : "http"; }
        }

        public int Port
        {
            get { return _settings.UseHttps ? _settings.HttpsPort : _settings.HttpPort; }
        }

        /// <summary>
        /// Serves the files of physicalPath under VirtualPath/virtualPath.
        /// </summary>
        public void AddMappedPath(string virtualPath, string physicalPath)
        {
            _mappedPaths.Add(new[] { virtualPath.Trim('/'), physicalPath });
        }

        public void Start()
        {
            lock (_lock)
            {
                if (_host == null)
                    CreateHost();
            }
        }

        public void Stop()
        {
            UnloadNotifier notifier;
            lock (_lock)
            {
                if (_host == null)
                    return;
                notifier = _notifier;
                _notifier = null;
                try
                {
                    _host.Stop();
                }
                catch (AppDomainUnloadedException)
                {
                }
                _host = null;
            }
            notifier.Unloaded.WaitOne(10000);
        }

        private void CreateHost()
        {
            string physicalPath = Path.GetFullPath(_settings.PhysicalPath);
            // ASP.NET loads the host type in the application's domain from its bin folder.
            string bin = Path.Combine(physicalPath, "bin");
            string self = typeof(Server).Assembly.Location;
            string copy = Path.Combine(bin, Path.GetFileName(self));
            lock (typeof(Host))
            {
                if (!File.Exists(copy))
                {
                    Directory.CreateDirectory(bin);
                    File.Copy(self, copy);
                }
            }

            string virtualPath = string.IsNullOrEmpty(_settings.VirtualPath) ? "/" : _settings.VirtualPath;
            var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), virtualPath, physicalPath);
            var notifier = new UnloadNotifier(this);
            var prefixes = new[]
            {
                string.Format("{0}://127.0.0.1:{1}/", Protocol, Port),
                string.Format("{0}://localhost:{1}/", Protocol, Port)
            };
            host.Start(prefixes, virtualPath, physicalPath, _mappedPaths.ToArray(), notifier);
            _host = host;
            _notifier = notifier;
        }

        internal void HostUnloaded(UnloadNotifier notifier)
        {
            notifier.Unloaded.Set();
            ThreadPool.QueueUserWorkItem(delegate
            {
                lock (_lock)
                {
                    if (_notifier != notifier)
                        return; // stopped
                    _host = null;
                    _notifier = null;
                    CreateHost();
                }
                var handler = OnServerRestart;
                if (handler != null)
                    handler(this);
            });
        }
    }

    /// <summary>
    /// Tells the server in the starting domain that the application's domain is unloading.
    /// </summary>
    public class UnloadNotifier : MarshalByRefObject
    {
        private readonly Server _server;

        internal UnloadNotifier(Server server)
        {
            _server = server;
        }

        internal readonly ManualResetEvent Unloaded = new ManualResetEvent(false);

        public void Notify()
        {
            _server.HostUnloaded(this);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
