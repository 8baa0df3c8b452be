using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Alnotor.DataServer;
using Alnotor.ZalvaVik.API.V1;

namespace Alnotor.ZalvaVik.DataService
{
    /// <summary>
    /// Веб-приложение сервера данных базы: при запуске регистрирует веб-API (api/v1), к запросам которого
    /// присоединяются пользователи базы; ведёт журнал запросов по настройкам сервера базы (LoggerDebugSettings).
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            GlobalConfiguration.Configuration.MessageHandlers.Add(new DatabaseUserHandler());
            GlobalConfiguration.Configuration.Services.Replace(typeof(IHttpControllerTypeResolver), new DefaultHttpControllerTypeResolver(ApiControllers.IsApiController));
            WebApiConfig.InitApi();
        }

        /// <summary>
        /// Запрос, который проходит фильтры журнала (адрес клиента, действие API: метод SOAP или последняя часть пути),
        /// пишется в лог отладочным сообщением, когда ответ отдан: Enable - с заголовками и телами, Custom - с отмеченными
        /// </summary>
        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            LoggerDebugSettings settings = DataStorage.RequestLogSettings;
            if (settings.LoggerDebugType == LoggerDebugSettings.DebugType.Disable)
                return;
            string soapAction = Request.Headers["SOAPAction"];
            string action = soapAction != null ? soapAction.Trim('"').Split('/').Last() : Request.Url.Segments.Last();
            if ((settings.FilterInclude.Count == 0 || Matches(settings.FilterInclude, Request.UserHostAddress, action))
                && !Matches(settings.FilterExclude, Request.UserHostAddress, action))
                Response.Filter = new RequestLogStream(Response.Filter, Context, settings, action);
        }

        private static bool Matches(List<LoggerFilterSettings> filters, string address, string action)
        {
            return filters.Any(f => f.IsValidRegex() && Regex.IsMatch(f.FilterType == LoggerFilterType.IpAddress ? address : action, f.RegEx));
        }

        /// <summary>
        /// Ответ запроса: передаётся дальше и копируется; когда он закрыт, запрос пишется в лог
        /// </summary>
        private class RequestLogStream : MemoryStream
        {
            private readonly Stream _output;
            private readonly HttpContext _context;
            private readonly LoggerDebugSettings _settings;
            private readonly string _action;

            public RequestLogStream(Stream output, HttpContext context, LoggerDebugSettings settings, string action)
            {
                _output = output;
                _context = context;
                _settings = settings;
                _action = action;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                _output.Write(buffer, offset, count);
                base.Write(buffer, offset, count);
            }

            public override void Flush()
            {
                _output.Flush();
            }

            public override void Close()
            {
                if (CanWrite)
                {
                    _output.Close();
                    Log.Write(Entry(), Log.LogType.Debug);
                }
                base.Close();
            }

            private string Entry()
            {
                HttpRequest request = _context.Request;
                HttpResponse response = _context.Response;
                bool all = _settings.LoggerDebugType == LoggerDebugSettings.DebugType.Enable;
                var text = new StringBuilder(String.Format("{0} {1} {2} {3} {4}", request.HttpMethod, request.Url, request.UserHostAddress, _action, response.StatusCode));
                if (all || _settings.LogRequestHeader)
                    text.AppendLine().Append(String.Join("\r\n", request.Headers.AllKeys.Select(k => k + ": " + request.Headers[k])));
                if (all || _settings.LogRequestBody)
                {
                    request.InputStream.Position = 0;
                    text.AppendLine().Append(new StreamReader(request.InputStream, request.ContentEncoding).ReadToEnd());
                }
                if (all || _settings.LogResponseHeader)
                    text.AppendLine().Append(String.Join("\r\n", response.Headers.AllKeys.Select(k => k + ": " + response.Headers[k])));
                bool stream = !Regex.IsMatch(response.ContentType ?? "", "text|xml|json");
                if (all || (stream ? _settings.LogResponseBodyStream : _settings.LogResponseBody))
                    text.AppendLine().Append(response.ContentEncoding.GetString(ToArray()));
                return text.ToString();
            }
        }
    }
}
