/*
 * Checks, and on request repairs, the HTTP namespace reservation for a wildcard URL prefix on the
 * configured port, looking for an entry that grants access to the network service account. Check
 * and Fix both go through ProcessInternal and differ only by the onlyCheck flag. Both query the
 * current reservations through one HttpApi instance. Fix also deletes the http and https
 * reservations for the port, writes a fresh one for the chosen scheme, and queries again to
 * confirm. The outcome is reported through a CheckResult whose verdict follows the last message
 * added with addText set, or an explicit OK or Fixed after clearing.
 */
using System;
using System.Collections.Generic;
using Alnotor.Common.SSL.SSLConfig;
using Alnotor.Infrastructure.CertManager;
using Alnotor.Infrastructure.CertManager.SSLConfig.Security;
using MultiLang;

namespace Alnotor.Requirements.Problems
{
    public class AclProblem : IProblem
    {
        
        int port;
        bool _isHttps;
        /// <summary>
        /// The prefix that is actually checked and written; the other two are kept so Fix can
        /// delete reservations for both schemes on this port.
        /// </summary>
        string _formatedUrl = "";
        string _formatedUrlHttp = "";
        string _formatedUrlHttps = "";
        public AclProblem(int port, bool isHttps)
        {
            this.port = port;
            _isHttps = isHttps;
            _formatedUrlHttp = String.Format("{0}://*:{1}/", "http", port);
            _formatedUrlHttps = String.Format("{0}://*:{1}/", "https", port);
            _formatedUrl = isHttps? _formatedUrlHttps : _formatedUrlHttp;
        }
        /// <summary>
        /// Read-only pass: a missing entry is reported as an Error, and the reservations are never
        /// changed.
        /// </summary>
        public CheckResult Check(Dictionary<string, object> param)
        {
            return ProcessInternal(param, true);
        }

        /// <summary>
        /// Returns OK without changes when the entry already exists; otherwise it rewrites the
        /// reservation and returns Fixed once the new entry is seen.
        /// </summary>
        public CheckResult Fix(Dictionary<string, object> param)
        {
            return ProcessInternal(param, false);
        }

        private CheckResult ProcessInternal(Dictionary<string, object> param, bool onlyCheck)
        {
            CheckResult checkResult = new CheckResult();
            try
            {
                // The HttpApi instance is disposed on leaving this block, including on the early
                // OK return below.
                using (var httpApi = new HttpApi())
                {
                    // found is shared by the first scan and the post-write verification, so the
                    // second scan only needs to turn it true.
                    bool found = false;
                    try
                    {
                        // A failure to query or read the reservations is downgraded to a Warning
                        // and treated as not found, so Fix still attempts the rewrite.
                        var aclsList = httpApi.QueryHttpNamespaceAcls();
                        if (aclsList.ContainsKey(_formatedUrl))
                        {
                            var netAcl = aclsList[_formatedUrl];
                            if (netAcl != null)
                            {
                                foreach (var rule in netAcl.DACL)
                                {
                                    // A rule whose account SID cannot be read adds a Warning, and
                                    // the scan moves on to the next rule instead of aborting.
                                    try
                                    {
                                        // Only the account is compared; the rights granted by the
                                        // matching rule are not examined, so any entry for this
                                        // SID counts as present.
                                        if (rule.AccountSID.SID == "S-1-5-20")//NetworkService
                                        {
                                            found = true;
                                            break;
                                        }                                        
                                    }
                                    catch (Exception ex) 
                                    {
                                        checkResult.ProcessMessage(TR.Translate("AV4RNA-162", "Error obtaining ACL data:") + _formatedUrl + " " + ex.Message, CheckResult.MessageType.Warning, true);                                        
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        checkResult.ProcessMessage(TR.Translate("AV4RNQ-163", "Error obtaining ACL:") + _formatedUrl + " " + ex.Message, CheckResult.MessageType.Warning, true);                          
                    }
                    if (!found)
                    {
                       

                        // In check mode the Error message also switches the verdict to Error,
                        // overriding any Warning set by the scan.
                        if (onlyCheck)
                        {
                            checkResult.ProcessMessage(TR.Translate("AV4RPw-166", "No rule created for accessing URL:") + _formatedUrl + TR.Translate("AV4RPA-165", "for NetworkService user"), CheckResult.MessageType.Error, true);                             
                        }
                        else
                        {
                            try
                            {
                                //Delete possibly bad rules for both http and https

                                try
                                {
                                    // Each removal has its own empty catch, so a failure on one
                                    // scheme doesn't block the other removal or the write below.
                                    httpApi.RemoveHttpHamespaceAcl(_formatedUrlHttp);
                                }
                                catch
                                { 
                                }
                                try
                                {
                                    httpApi.RemoveHttpHamespaceAcl(_formatedUrlHttps);
                                }
                                catch
                                {
                                }

                                // The new descriptor holds a single allow entry for the network
                                // service SID with execute, read and write rights; only the
                                // selected scheme's prefix receives it.
                                var sidId = SecurityIdentity.SecurityIdentityFromWellKnownSid(WELL_KNOWN_SID_TYPE.WinNetworkServiceSid);
                                var acl = new SecurityDescriptor();
                                acl.DACL = new AccessControlList();
                                var control = new AccessControlEntry(sidId);
                                control.AceType = AceType.ACCESS_ALLOWED_ACE_TYPE;
                                control.Add(AceRights.GENERIC_EXECUTE);
                                control.Add(AceRights.READ);
                                control.Add(AceRights.GENERIC_READ);
                                control.Add(AceRights.GENERIC_WRITE);
                                acl.DACL.Add(control);
                                httpApi.SetHttpNamespaceAcl(_formatedUrl, acl);

                                //check result
                                try
                                {
                                    // Re-queries to confirm the write took effect; an error here
                                    // clears earlier messages first, so only the verification
                                    // problem is reported.
                                    var aclsList = httpApi.QueryHttpNamespaceAcls();
                                    if (aclsList.ContainsKey(_formatedUrl))
                                    {
                                        var netAcl = aclsList[_formatedUrl];
                                        if (netAcl != null)
                                        {
                                            foreach (var rule in netAcl.DACL)
                                            {
                                                try
                                                {
                                                    if (rule.AccountSID.SID == "S-1-5-20")//NetworkService
                                                    {
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    checkResult.ClearAll();
                                                    checkResult.ProcessMessage(TR.Translate("AV4RNA-162", "Error obtaining ACL data:") + _formatedUrl + " " + ex.Message, CheckResult.MessageType.Warning, true);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    checkResult.ClearAll();
                                    checkResult.ProcessMessage(TR.Translate("AV4RNQ-163", "Error obtaining ACL:") + _formatedUrl + " " + ex.Message, CheckResult.MessageType.Warning, true);
                                }

                                // When the entry is now visible, earlier scan warnings are dropped
                                // and the verdict becomes Fixed.
                                if (found)
                                {
                                    //success
                                    checkResult.ClearAll();
                                    checkResult.ResultVerdict = CheckResult.DiagnosticsVerdict.Fixed;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors from building or writing the descriptor end up here as an
                                // Error verdict; the removals above may already have happened by
                                // then.
                                checkResult.ProcessMessage(TR.Translate("AV4ROA-164", "Failed to create ACL rule because of:") + ex.Message, CheckResult.MessageType.Error, true);
                            }
                        }
                    }
                    else
                    {
                        // Entry already present: earlier per-rule warnings are discarded and the
                        // result is a plain OK.
                        checkResult.ClearAll();
                        checkResult.ResultVerdict = CheckResult.DiagnosticsVerdict.OK;
                        return checkResult;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches anything not handled inside, such as a failure creating or disposing
                // HttpApi; this message is not translated.
                checkResult.ProcessMessage(ex.Message, CheckResult.MessageType.Error, true);
            }
            return checkResult;
        }

        /// <summary>
        /// Returns true unconditionally, whatever state Check found.
        /// </summary>
        public bool NeedFix()
        {
            return true;
        }
    }
}
