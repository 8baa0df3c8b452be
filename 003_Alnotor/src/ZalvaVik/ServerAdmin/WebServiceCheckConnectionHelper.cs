/*
 * Collapses repeated web-service status checks. AddRequest records at most one pending request per
 * URL, case-insensitively, and queues it. A single thread-pool loop drains the queue every three
 * seconds and calls UpdateStatus on each request outside the lock. All shared state is guarded by
 * locking _queue. Once a URL is dequeued it can be added again, so callers that keep re-adding get
 * one check per pass.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;



namespace Alnotor.ZalvaVik.ServerAdmin
{

    /// <summary>
    /// Хелпер для сокращения обращений в Webservice. Если есть запрос на одно и то же - обращение делается один раз.
    /// </summary>
    public class WebServiceCheckConnectionHelper
    {
        #region Constants

        /// <summary>
        /// Pause in milliseconds between queue drains, so a request added just after a drain waits
        /// up to 3000 ms.
        /// </summary>
        const int QUEUE_PROCESSING_TIMEOUT = 3000;

        #endregion //Constants

        #region Data fields and properties

        private static WebServiceCheckConnectionHelper _instance;

        /// <summary>
        /// Set under the lock when the first request arrives; the worker loop never ends, so it is
        /// never cleared.
        /// </summary>
        private bool _started;

        private Queue<string> _queue = new Queue<string>();
        /// <summary>
        /// Holds exactly the URLs currently in _queue; ProcessQueue removes each entry as it
        /// dequeues it.
        /// </summary>
        private Dictionary<string, WebServiceCheckConnectionRequest> _reqData = new Dictionary<string, WebServiceCheckConnectionRequest>(StringComparer.OrdinalIgnoreCase);

        public static WebServiceCheckConnectionHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WebServiceCheckConnectionHelper();
                }
                return _instance;
            }
        }
        #endregion

        #region Public methods

        private WebServiceCheckConnectionHelper()
        {
        }
        public void AddRequest(string url, WebServiceCheckConnectionRequest.GetStatusFunc reqFunc, WebServiceCheckConnectionRequest.RequestCompleteDelegate reqCompleteFunc)
        {
            lock (_queue)
            {
                // A duplicate URL is ignored together with its callbacks; the request already
                // queued keeps its own.
                if (_reqData.ContainsKey(url))
                {
                    return;
                }

                Debug.WriteLine(MultiLang.TR.TKTranslate("ARw6yw-54/ Adding ") + url);
                WebServiceCheckConnectionRequest info = new WebServiceCheckConnectionRequest(url, reqFunc, reqCompleteFunc);
                _reqData[url] = info;

                _queue.Enqueue(url);
                if (!_started)
                {
                    _started = true;
                    // Only one worker is ever started, and it loops for the rest of the process.
                    ThreadPool.QueueUserWorkItem(obj => { WebServiceCheckConnectionThreadProc(); });
                }
            }
        }

        #endregion //Public methods

        #region Internal methods

        private void WebServiceCheckConnectionThreadProc()
        {
            while (true)
            {
                ProcessQueue();
                Thread.Sleep(QUEUE_PROCESSING_TIMEOUT);
            }
        }

        void ProcessQueue()
        {
            while (true)
            {
                WebServiceCheckConnectionRequest req = null;
                lock (_queue)
                {
                    if (_queue.Count == 0)
                    {
                        break;
                    }
                    // Dequeuing and removing inside one lock keeps _reqData and _queue in step for
                    // AddRequest.
                    string url = _queue.Dequeue();
                    req = _reqData[url];
                    _reqData.Remove(url);
                }
                // Runs outside the lock so a slow status call does not block AddRequest callers.
                req.UpdateStatus();
            }
        }
        #endregion
    }
}
