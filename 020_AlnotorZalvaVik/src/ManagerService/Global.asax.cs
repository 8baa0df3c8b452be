/*
 * Turns failed requests in the manager web application into a reverse proxy. Application_Error
 * takes the instance identifier from the path segment after "/zalvavik/" and asks ManagerCore for
 * that instance's settings. It then rebuilds the URL against the instance's data server on
 * localhost. PassThroughRequest copies the method, headers and body into an HttpWebRequest, and
 * PassThroughResponse copies the reply's status, headers and body back and ends the response. If
 * the data server needs HTTPS while this server runs plain HTTP, the client gets a 302 redirect
 * instead of a proxied call.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Net;
using System.ComponentModel;

using Alnotor.Security;

namespace Alnotor.ZalvaVik.ManagerService
{
    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// Proxy timeout in milliseconds, cached once for every HttpApplication object ASP.NET
        /// creates; null until GetTimeOut first reads the configuration.
        /// </summary>
        private static int? _timeout;

        public Global()
        {
			InitializeComponent();
        }

        protected void Application_Start(object sender, EventArgs e)
        {

        }

        protected void Session_Start(object sender, EventArgs e)
        {

        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {

        }

		protected void Application_EndRequest(object sender, EventArgs e)
		{
        }

		protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {

        }

        string ReplaceHost(string original, string newHostName)
        {
            var builder = new UriBuilder(original) { Host = newHostName };
            return builder.Uri.ToString();
        }

		/// <summary>
		/// Only paths containing "/zalvavik/" (matched case-sensitively) whose id resolves to a
		/// known instance are proxied. Anything else returns without touching the response, and any
		/// exception here is swallowed.
		/// </summary>
		protected void Application_Error(object sender, EventArgs e)
		{
            try
            {
                var reqUrl = Request.Url;
                if (ManagerCore.Instance == null) return;

                // Извлекаем идентификатор из имеющегося Url
                string tUrl = reqUrl.PathAndQuery;
                string sMsSmarts = "/zalvavik/";
                // For "/zalvavik/abc/page?x=1", start is 0 and end is 13, so id is "abc". With no
                // slash after the id, as in "/zalvavik/abc?x=1", the query "?x=1" is cut from the
                // tail, again giving "abc".
                var start = tUrl.IndexOf(sMsSmarts);
                if (start < 0) return;
                var end = tUrl.IndexOf("/", start + sMsSmarts.Length);
                string id;
                if (end > 0)
                    id = tUrl.Substring(start + sMsSmarts.Length, end - start - sMsSmarts.Length);
                else
                {
                    id = tUrl.Substring(start + sMsSmarts.Length);
                    if (!string.IsNullOrEmpty(reqUrl.Query))
                        id = id.Substring(0, id.Length - reqUrl.Query.Length);
                }
                // The lookup key is the scheme, host and port of the incoming request plus the id.
                var instInfo = ManagerCore.Instance.GetAppInstanceInfo(Request.Url.GetLeftPart(UriPartial.Authority), id);
                if (instInfo != null)
                {
                    // По идентификатору находим нужный Url
                    var route = tUrl.Replace(sMsSmarts + id, "");
                    string url;
                    if (string.IsNullOrEmpty(route) || route == "/")
                        url = instInfo.DataServerUrl.Replace("DataStorage.asmx", "");
                    else
                        url = instInfo.DataServerUrl.Replace("/DataStorage.asmx", "") + route;
                    // A data server on HTTPS is not proxied from a plain HTTP manager; the client
                    // is redirected to the data server URL built above and the request ends here.
                    if (instInfo.DataServerUseHttps && !ManagerCore.Instance.ServerSettings.IsHttps)
                    {
                        Response.StatusCode = 302;
                        Response.RedirectLocation = url;
                        Response.End();
                        return;
                    }
                    else if (!instInfo.DataServerUseHttps)
                    {
                        // Forces plain http when the instance does not use HTTPS; when both sides
                        // use HTTPS the scheme stays https.
                        url = url.Replace("https://", "http://");
                    }
                    // The proxied call goes to localhost, keeping the data server's port, path and
                    // query.
                    url = new UriBuilder(url) { Host = "localhost" }.ToString();
                    try
                    {
                        PassThroughResponse(PassThroughRequest(url, Request, GetTimeOut()), Response);
                    }
                    catch (WebException web)
                    {
                        // GetResponse throws WebException for error statuses, so the error reply
                        // itself is relayed to the client where possible.
                        try
                        {
                            PassThroughResponse((HttpWebResponse)web.Response, Response);
                            return;
                        }
                        catch
                        {
                            // Reached when the error reply cannot be copied. No response at all,
                            // as on a timeout or refused connection, becomes 502 Bad Gateway;
                            // otherwise only the status code and description are forwarded.
                            var webResponse = web.Response as HttpWebResponse;
                            if (webResponse == null)
                            {
                                Response.StatusCode = (int)HttpStatusCode.BadGateway;
                                Response.End();
                                return;
                            }
                            Response.StatusCode = (int)webResponse.StatusCode;
                            Response.StatusDescription = webResponse.StatusDescription;
                            Response.End();
                            return;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads httpRuntime executionTimeout once and converts it to milliseconds, raising
        /// anything at or below 10000. For example, 90 s gives 90000 and 5 s gives 10000.
        /// </summary>
        private int GetTimeOut()
        {
            if (_timeout.HasValue)
            {
                return _timeout.Value;
            }

            try
            {
                var section = (System.Web.Configuration.HttpRuntimeSection)Context.GetSection("system.web/httpRuntime");
                _timeout = Convert.ToInt32(section.ExecutionTimeout.TotalMilliseconds);
            }
            catch
            {
                // ignored
            }

            if (_timeout <= 10000)
            {
                _timeout = 10000;
            }
            return _timeout.Value;
        }

        /// <summary>
        /// Returns normally only for non-error statuses; with automatic redirects off, 3xx replies
        /// come back to the caller unchanged.
        /// </summary>
        private static HttpWebResponse PassThroughRequest(string url, HttpRequest original, int timeout)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = timeout;

            DefaultCertificatePolicy.SetServicePointManagerCertificateValidation();

            //We don't need redirections for MSS
            request.AllowAutoRedirect = false;

            //header fix up
            if (original.Headers != null)
            {
                // The skipped headers are restricted in HttpWebRequest.Headers and throw if set
                // there. Accept, Content-Type and User-Agent are set through properties below, and
                // the rest are dropped.
                foreach (var key in original.Headers.AllKeys)
                {
                    switch (key)
                    {
                        case "Connection":
                        case "User-Agent":

                        case "Content-Length":
                        case "Date":
                        case "Host":

                        case "Expect":
                        case "Accept":
                        case "If-Modified-Since":

                        case "Transfer-Encoding":
                        case "Range":
                        case "Proxy-Connection":

                        case "Content-Type":
                        case "Referer":
                            continue;
                    }
                    request.Headers[key] = original.Headers[key];
                }
            }
            if (original.AcceptTypes != null && original.AcceptTypes.Any())
            {
                request.Accept = string.Join(",", original.AcceptTypes);
            }

            //other transcribed properties
            request.ContentType = original.ContentType;
            request.Method = original.HttpMethod;
            request.UserAgent = original.UserAgent;
            // Length of the whole buffered input, matching the body copied below from position 0.
            request.ContentLength = original.InputStream.Length;

            //adding fowarding for
            if (!original.IsLocal)
            {
                // An existing X-Forwarded-For value gets ", " plus the client address appended;
                // otherwise the client address alone is sent. Local callers add nothing.
                request.Headers["X-Forwarded-For"] = original.Headers.AllKeys.Contains("X-Forwarded-For") ?
                    string.Format("{0}, {1}", original.Headers["X-Forwarded-For"], original.UserHostAddress) :
                    original.UserHostAddress;
            }

            // Only methods other than GET and HEAD send a body. The input is rewound because
            // CopyTo reads from the current position.
            if (original.HttpMethod != "GET" && original.HttpMethod != "HEAD")
            {
                using (var clientStream = request.GetRequestStream())
                {
                    original.InputStream.Position = 0;
                    CopyTo(original.InputStream, clientStream);
                    clientStream.Close();
                }
            }

            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// Copies input from its current position to the end into output. This alters the input position! If you want to read it again
        /// from the beginning, set Position back to the starting position afterwards.
        /// </summary>
        public static void CopyTo(Stream input, Stream output)
        {
            // Copies in 16 KB chunks until Read returns 0, writing only the bytes actually read in
            // each pass.
            var buffer = new Byte[16384];
            int available;
            while ((available = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, available);
            }
        }

        /// <summary>
        /// Sends the status first, then every header except Content-Type, then the body. The
        /// backend stream is closed even if copying fails, and Response.End stops any further
        /// output for this request.
        /// </summary>
        private static void PassThroughResponse(HttpWebResponse serverResponse, HttpResponse response)
        {
            var stream = serverResponse.GetResponseStream();

            response.StatusCode = (int)serverResponse.StatusCode;

            //transcribe headers one by one
            if (serverResponse.Headers != null)
            {
                foreach (var key in serverResponse.Headers.AllKeys)
                {
                    if (key != "Content-Type")
                    {
                        response.AddHeader(key, serverResponse.Headers[key]);
                    }
                }
            }

            //special case for Content-Type because Header.Add doesn't like it
            response.ContentType = serverResponse.ContentType;

            try
            {
                CopyTo(stream, response.OutputStream);
            }
            finally
            {
                stream.Close();
            }

            response.End();
        }

		protected void Session_End(object sender, EventArgs e)
		{

		}

		protected void Application_End(object sender, EventArgs e)
		{

        }

        private IContainer components;

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
