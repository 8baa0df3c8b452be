/*
 * Wraps one status check: the URL, a function that fetches a WebServerStatus, and a completion
 * callback. UpdateStatus runs the fetch and keeps the new status only when its Code differs from
 * the last one. It turns any exception into an Error status and calls the callback only on a
 * change, passing itself so the callback can read ServiceUrl and Result.
 */
using System;
using System.Net;
using FolderInfo = Alnotor.Infrastructure.FolderInfo;

namespace Alnotor.ZalvaVik.ServerAdmin
{

    /// <summary>
    /// Класс - запрос для хелпера.
    /// </summary>
    public class WebServiceCheckConnectionRequest
    {
        #region Inner types

        public delegate Infrastructure.WebServerStatus GetStatusFunc();
        public delegate void RequestCompleteDelegate(WebServiceCheckConnectionRequest req);

        #endregion //Inner types

        #region Private fields and properties

        private GetStatusFunc _getStatusFunc;
        private RequestCompleteDelegate _completeFunc;

        /// <summary>
        /// Starts as a default status, so the first fetch counts as a change only if its Code
        /// differs from the default Code.
        /// </summary>
        private Infrastructure.WebServerStatus _result = new Infrastructure.WebServerStatus();
        private string _serviceUrl = null;

        #endregion //Private fields and properties

        #region Constructors and destructors

        public WebServiceCheckConnectionRequest(string url, GetStatusFunc reqFunc, RequestCompleteDelegate reqComplete)
        {
            _serviceUrl = url;
            _getStatusFunc = reqFunc;
            _completeFunc = reqComplete;
        }

        #endregion     //Constructors and destructors

        #region Public methods

        /// <summary>
        /// Make actual request, update status
        /// </summary>
        /// <returns>true if status has changed since last request</returns>
        public bool UpdateStatus()
        {
            bool bChanged = false;
            try
            {
                Infrastructure.WebServerStatus newStatus = _getStatusFunc();
                // Only Code is compared: a new result with the same Code but different details is
                // dropped and no callback runs.
                if (newStatus.Code != _result.Code)
                {
                    _result = newStatus;
                    bChanged = true;
                }
            }
            catch (WebException exc)
            {
                // Repeated failures report once: the first sets Error with its message, and later
                // ones keep that first message.
                if (_result.Code != Alnotor.Infrastructure.WebServerStatus.StatusCode.Error)
                {
                    _result = new Infrastructure.WebServerStatus() { Code = Alnotor.Infrastructure.WebServerStatus.StatusCode.Error, ErrDescription = exc.Message };
                    bChanged = true;
                }
            }
            catch (Exception exc)
            {
                if (_result.Code != Alnotor.Infrastructure.WebServerStatus.StatusCode.Error)
                {
                    // Logged only on the transition into Error, not on every failing call.
                    Log.Write(MultiLang.TR.TKTranslate("ARw61g-55/ WebServiceCheckConnectionRequest.UpdateStatus"), exc);
                    _result = new Infrastructure.WebServerStatus() { Code = Alnotor.Infrastructure.WebServerStatus.StatusCode.Error, ErrDescription = exc.Message };
                    bChanged = true;
                }
            }
            // When driven by WebServiceCheckConnectionHelper, this runs on its thread-pool thread,
            // so a callback touching WPF controls has to marshal to the UI thread.
            if (bChanged && _completeFunc != null)
            {
                _completeFunc(this);
            }
            return bChanged;
        }

        #endregion //Public methods

        #region Public properties

        public string ServiceUrl
        {
            get { return _serviceUrl; }
        }
        /// <summary>
        /// Setting Result replaces the baseline for the next comparison without invoking the
        /// callback.
        /// </summary>
        public Infrastructure.WebServerStatus Result
        {
            get
            {
                return _result;
            }
            set
            {
                _result = value;
            }

        }
        #endregion

    }
}
