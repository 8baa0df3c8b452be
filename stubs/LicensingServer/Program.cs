// Stand-in for the vendor's licensing web service (SOAP, licensing.asmx) that the licence manager's
// ExternalServer proxy calls. It listens on 127.0.0.1 and refuses every request: a SOAP fault naming the
// called method and the device or activation code from the request. It issues no licences.
// Use: LicensingServer <port>   (stops on Enter or when stdin closes)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace LicensingServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: LicensingServer <port>");
                return 1;
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
            Console.In.ReadLine();
            listener.Stop();
            return 0;
        }

        static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                try
                {
                    Refuse(ctx);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
            }
        }

        static void Refuse(HttpListenerContext ctx)
        {
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string method = "unknown";
            string subject = "";
            try
            {
                XElement call = XDocument.Parse(body).Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
                method = call.Name.LocalName;
                XElement code = call.Elements().FirstOrDefault(e => e.Name.LocalName == "deviceCode")
                    ?? call.Elements().FirstOrDefault(e => e.Name.LocalName == "activationCode");
                if (code != null)
                    subject = code.Value;
            }
            catch (Exception)
            {
            }
            string reason = string.Format("LicensingException: {0} refused{1}: this licensing service issues no licences.",
                method, subject.Length > 0 ? " for '" + subject + "'" : "");
            Console.WriteLine(reason);
            string fault = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>" +
                "<faultcode>soap:Server</faultcode><faultstring>" + SecurityElement.Escape(reason) + "</faultstring>" +
                "</soap:Fault></soap:Body></soap:Envelope>";
            byte[] bytes = Encoding.UTF8.GetBytes(fault);
            ctx.Response.StatusCode = 500;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }
}
