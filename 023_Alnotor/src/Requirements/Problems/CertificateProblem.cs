/*
 * Checks that an HTTPS certificate exists for the given application ID and port and, in fix mode,
 * generates one and switches the defaults to HTTPS. ProcessInternal resolves the SSL configuration
 * for the port, looks up the certificate hash in the local machine's personal store, and acts only
 * when nothing is found. Fix first calls Extra.SetHttpDefaults, then runs RunCert on an STA
 * thread, creating and joining one when the caller's thread is not STA. Failures are logged
 * through the optional appender set by SetLogAppender and trigger the OnError callback supplied at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Alnotor.Common.SSL.SSLConfig;
using Alnotor.Infrastructure.CertManager;
using MultiLang;

namespace Alnotor.Requirements.Problems
{
    public class CertificateProblem : IProblem, ILoggable
    {
        /// <summary>
        /// Parsed as a Guid in ProcessInternal; text that doesn't parse falls back to a fixed GUID.
        /// </summary>
        string _appId;
        int _port;

        /// <summary>
        /// Optional callback invoked after a failure in ProcessInternal or RunCert; a null callback
        /// is only logged.
        /// </summary>
        Action OnError;
        /// <summary>
        /// Name of the personal certificate store, searched in the local machine location.
        /// </summary>
        readonly String STORE_MY = "MY";

        public CertificateProblem(string appId, int port, Action onError)
        {
            _appId = appId;
            _port = port;
            OnError = onError;
        }

        /// <summary>
        /// Writes only when an appender was set through SetLogAppender; otherwise the text is
        /// dropped.
        /// </summary>
        private void log(string txt)
        {
            if (_logAppender != null)
            {
                _logAppender(txt);
            }
        }

        public CheckResult Check(Dictionary<string, object> param)
        {
            return ProcessInternal(param, true);
        }

        private CheckResult ProcessInternal(Dictionary<string, object> param, bool onlyCheck)
        {

            Guid appId;
            CheckResult res = new CheckResult();
            try
            {
                // The fixed GUID is assigned first so appId has a value when _appId is null or
                // malformed: new Guid then throws, and the empty catch leaves the fallback in
                // place.
                appId = new Guid("5B02142A-A466-41AE-AF16-FBD039BC1AE3");
                try
                {
                    appId = new Guid(_appId);
                }
                catch
                {
                }

                // Supplies the hash used to find the certificate; any exception from building it
                // is handled by the outer catch.
                SslConfigItem ssl = CertMainModule.ToSslConfigItem(appId, _port, true);
                log(String.Format("ssl={0}", ssl));

                X509Certificate cert = X509CertHelper.FindCert(STORE_MY, ssl.HashString, StoreLocation.LocalMachine);
                log(String.Format("cert={0}", cert));
                Log.Write(TR.Translate("AV4RUA-167", "Executing ProcessInternal method when validating the certificate"));
                // A found certificate leaves res untouched, so the result is OK with no messages.
                if (cert == null)
                {
                    if (onlyCheck)
                    {
                        log(TR.Translate("AV4RVw-168", "Certificate validation: only validation selected (no fixing)"));

                        res.ProcessMessage(TR.Translate("AV4RWg-169", "HTTPS certificate not set up. Add certificate in the settings!"), CheckResult.MessageType.Warning, true);
                    }
                    else
                    {
                        // Defaults are reset to HTTP before generation is attempted, so they stay
                        // HTTP if RunCert fails; RunCert switches them to HTTPS only after
                        // generation succeeds.
                        Extra.SetHttpDefaults();//no https yet

                        // RunCert always runs on an STA thread. When the caller isn't STA, a
                        // dedicated STA thread runs it and Join blocks until it finishes, so res
                        // is complete before the verdict step.
                        if (System.Threading.Thread.CurrentThread.GetApartmentState() != System.Threading.ApartmentState.STA)
                        {
                            System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(delegate(Object s)
                                {
                                    if (RunCert(appId))
                                    {
                                        res.ClearAll();
                                        res.ResultVerdict = CheckResult.DiagnosticsVerdict.Fixed;
                                    }
                                    else
                                        res.ProcessMessage(TR.Translate("AV4RWg-169", "HTTPS certificate not set up. Add certificate in the settings!"), CheckResult.MessageType.Warning, true);
                                }));
                            t.SetApartmentState(System.Threading.ApartmentState.STA);
                            t.Start();
                            t.Join();

                        }
                        else
                        {
                            if (RunCert(appId))
                            {
                                res.ClearAll();
                                res.ResultVerdict = CheckResult.DiagnosticsVerdict.Fixed;
                            }
                            else
                                res.ProcessMessage(TR.Translate("AV4RWg-169", "HTTPS certificate not set up. Add certificate in the settings!"), CheckResult.MessageType.Warning, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception becomes an Error message without changing the verdict yet; the
                // verdict region below sets it.
                log(String.Format("Exception={0} {1}", ex.GetType(), ex.Message));

                res.ProcessMessage(ex.Message, CheckResult.MessageType.Error, false);

                // OnError is guarded separately, so an exception from the callback is logged and
                // added as a second Error instead of escaping.
                try
                {
                    log(String.Format("Exception={0} {1}", ex.GetType(), ex.Message));
                    log("Executing onerror");
                    if (OnError != null)
                    {
                        OnError();
                    }
                    else
                    {
                        log("onerror null");
                    }
                }
                catch (Exception ex2)
                {
                    log(String.Format("Exception={0} {1}", ex2.GetType(), ex2.Message));
                    res.ProcessMessage(ex2.Message, CheckResult.MessageType.Error, false);
                }
            }
            #region verdict

            // Error is applied after Warning and so takes precedence; a Fixed result has empty
            // lists and keeps its verdict.
            if (res.HasWarning)
            {
                res.ResultVerdict = CheckResult.DiagnosticsVerdict.Warning;
            }

            if (res.HasCritical || res.HasError)
            {
                res.ResultVerdict = CheckResult.DiagnosticsVerdict.Error;
            }

            #endregion
            return res;
        }

        /// <summary>
        /// Returns true only when both certificate generation and the HTTPS defaults succeed. Any
        /// exception is logged with its stack and the whole inner-exception chain, OnError is
        /// invoked, and false is returned.
        /// </summary>
        private bool RunCert(Guid guid)
        {
            bool result = false;
            try
            {
                CertMainModule.GenerateCertificateIfNotExist(guid, _port, true);
                Extra.SetHttpsDefaults();//forced https
                result = true;
            }
            catch (Exception ex2)
            {
                try
                {
                    log(String.Format("RunSert Exception={0} {1}", ex2.GetType(), ex2.Message));
                    log("stack: " + ex2.StackTrace);
                    // Walks down to the innermost exception, logging each level with its own stack
                    // trace.
                    while (ex2.InnerException != null)
                    {
                        ex2 = ex2.InnerException;
                        log(String.Format("inner = {0} {1}, {2}", ex2.GetType(), ex2.Message, ex2.StackTrace));
                    }

                    log("Executing onerror");
                    if (OnError != null)
                    {
                        OnError();
                    }
                    log("OnError done");
                    result = false;
                }
                catch (Exception ex)
                {
                    // Exceptions from logging or from OnError are logged and swallowed here, so
                    // RunCert still returns false rather than throwing.
                    log(String.Format("Exception={0} {1}", ex.GetType(), ex.Message));
                }
            }
            return result;
        }

        public CheckResult Fix(Dictionary<string, object> param)
        {
            return ProcessInternal(param, false);
        }


        #region IProblem Members

        /// <summary>
        /// Returns true unconditionally.
        /// </summary>
        public bool NeedFix()
        {
            return true;
        }
        #endregion

        #region ILoggable Members

        /// <summary>
        /// Receives log lines; a null value turns logging off.
        /// </summary>
        Action<string> _logAppender;
        /// <summary>
        /// Sends a confirmation line at once, so a working appender shows output immediately.
        /// </summary>
        public void SetLogAppender(Action<string> logAppender)
        {
            _logAppender = logAppender;
            if (_logAppender != null)
            {
                _logAppender("Logappender set OK");
            }
        }

        #endregion
    }
}
