// Stand-in for Cassini's host (part of Cassini.Server, not shipped): lives in the application's domain, takes the
// requests with HttpListener and hands them to ASP.NET's HttpRuntime; the mapped folders are served as files.
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;

namespace Cassini
{
    public class Host : MarshalByRefObject
    {
        private HttpListener _listener;
        private string _virtualPath;
        private string _physicalPath;
        private string[][] _mappedPaths;
        private UnloadNotifier _notifier;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Start(string[] prefixes, string virtualPath, string physicalPath, string[][] mappedPaths, UnloadNotifier notifier)
        {
            _virtualPath = virtualPath.TrimEnd('/');
            _physicalPath = physicalPath;
            _mappedPaths = mappedPaths;
            _notifier = notifier;
            // Mono's ASP.NET shadow-copies bin, each domain into folders of its own: the domains of several servers over one
            // application must not load the same files of bin (Mono shares an assembly's image by its path between domains,
            // and does not survive unloading one of them). SQLitePCLRaw under Mono looks for its native library
            // (runtimes/<rid>/native) beside the loaded copy only: bin's runtimes folder is linked beside each copy.
            AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;
            _listener = new HttpListener();
            foreach (string prefix in prefixes)
                _listener.Prefixes.Add(prefix);
            _listener.Start();
            AppDomain.CurrentDomain.DomainUnload += OnDomainUnload;
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            CloseListener();
            HttpRuntime.UnloadAppDomain();
        }

        private void CloseListener()
        {
            var listener = _listener;
            _listener = null;
            if (listener != null)
            {
                try
                {
                    listener.Close();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        private void OnDomainUnload(object sender, EventArgs e)
        {
            CloseListener();
            try
            {
                _notifier.Notify();
            }
            catch (Exception)
            {
                // the starting domain is gone
            }
        }

        [DllImport("libc")]
        private static extern int symlink(string target, string link);

        private void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            if (args.LoadedAssembly.IsDynamic)
                return;
            string bin = Path.Combine(_physicalPath, "bin");
            string location = args.LoadedAssembly.Location;
            string runtimes = Path.Combine(bin, "runtimes");
            if (string.IsNullOrEmpty(location) || !File.Exists(Path.Combine(bin, Path.GetFileName(location))) || !Directory.Exists(runtimes))
                return;
            string link = Path.Combine(Path.GetDirectoryName(location), "runtimes");
            if (!Directory.Exists(link))
                symlink(runtimes, link);
        }

        private void Listen()
        {
            while (true)
            {
                var listener = _listener;
                if (listener == null)
                    return;
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed
                }
                ThreadPool.QueueUserWorkItem(Process, context);
            }
        }

        private void Process(object state)
        {
            var context = (HttpListenerContext)state;
            try
            {
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                if (!ServeMappedFile(context, path))
                {
                    var request = new WorkerRequest(context, _virtualPath, _physicalPath);
                    HttpRuntime.ProcessRequest(request);
                    request.WaitForEnd();
                }
            }
            catch (Exception ex)
            {
                try
                {
                    context.Response.StatusCode = 500;
                    byte[] text = System.Text.Encoding.UTF8.GetBytes(ex.ToString());
                    context.Response.OutputStream.Write(text, 0, text.Length);
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                try
                {
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private bool ServeMappedFile(HttpListenerContext context, string path)
        {
            foreach (string[] mapped in _mappedPaths)
            {
                string prefix = _virtualPath + "/" + mapped[0] + "/";
                if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    continue;
                string file = Path.Combine(mapped[1], path.Substring(prefix.Length).Replace('/', Path.DirectorySeparatorChar));
                if (!File.Exists(file))
                {
                    context.Response.StatusCode = 404;
                    return true;
                }
                byte[] data = File.ReadAllBytes(file);
                context.Response.ContentType = MimeMapping.GetMimeMapping(file);
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
                return true;
            }
            return false;
        }
    }
}
