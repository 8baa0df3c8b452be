/*
 * Checks, and in fix mode creates, a firewall rule for one of four server roles on a given port,
 * handing the rule work to FirewallHelper. InternalProcess validates the name and port, confirms
 * the firewall can be managed, then runs the check for the chosen role; in fix mode it follows
 * with an allow call and a second check. The final FirewallCheckResult becomes a Warning, a Fixed
 * verdict or nothing, and the verdict is recomputed from the message lists at the end.
 */
using System;
using System.Collections.Generic;
using Alnotor.Common;
using MultiLang;
using System.Management;

namespace Alnotor.Requirements.Problems
{
    public class FirewallProblem : IProblem
    {
        /// <summary>
        /// Selects which FirewallHelper check/allow pair is used; the data and print roles also
        /// pass the instance name.
        /// </summary>
        public enum PortType
        {
            MainServer = 0,
            MainServerHttps = 1,
            DataServer = 2,
            PrintServer = 3,
        }

        int _port; 
        PortType _portType;
        /// <summary>
        /// Required even for roles that don't pass it on, because the guard below rejects an empty
        /// name.
        /// </summary>
        string _instanceName;

        public FirewallProblem(string name, int port, PortType type)
        {
            _port = port;
            _portType = type;
            _instanceName = name;
        }

        public CheckResult Check(Dictionary<string, object> param)
        {
            return InternalProcess(param, true);
        }

        public CheckResult Fix(Dictionary<string, object> param)
        {
            return InternalProcess(param, false);
        }

        #region IProblem Members

        public bool NeedFix()
        {
            return true;
        }
        #endregion

        private CheckResult InternalProcess(Dictionary<string, object> param, bool onlyCheck)
        {
            CheckResult res = new CheckResult();

            // Returns straight away with only a Critical message. addText is false and the verdict
            // step at the end is skipped, so ResultVerdict keeps the constructor's OK while
            // HasCritical and HasError are true.
            if (string.IsNullOrEmpty(_instanceName) || _port == 0)
            {
                res.ProcessMessage(TR.Translate("AV4Pww-130", "Name or port cannot be empty."), CheckResult.MessageType.Critical, false);
                return res;
            }

            // The same early return applies when the firewall can't be managed; the message asks
            // for manual setup.
            if (!FirewallManager.FirewallTypeExist())
            {
                res.ProcessMessage(TR.Translate("AV4PxA-131", "Cannot set up / check firewall rule for port") + _port.ToString() + TR.Translate("AV4PxA-132",". Set up all permissions manually!"), CheckResult.MessageType.Critical, false);
                return res;
            }


            try
            {
                // AccessDenied is the starting value, so a role value outside the four cases falls
                // through with it and is reported as a missing rule.
                FirewallManager.FirewallCheckResult _checkResult = FirewallManager.FirewallCheckResult.AccessDenied;
                switch (_portType)
                {
                    // Fix mode checks first, calls the Allow method only when the result isn't
                    // RuleCreated, and then checks again so the result reflects the new state;
                    // e.g. port 8080 with a first result of Mismatch leads to
                    // AllowForMainServer("8080") and a second CheckForMainServer("8080").
                    case PortType.MainServer:
                        if (onlyCheck)
                        {
                            _checkResult = FirewallHelper.CheckForMainServer(_port.ToString() ?? "");
                        }
                        else
                        {
                            _checkResult = FirewallHelper.CheckForMainServer(_port.ToString() ?? "");
                            if (_checkResult != FirewallManager.FirewallCheckResult.RuleCreated)
                            {
                                FirewallHelper.AllowForMainServer(_port.ToString() ?? "");
                                _checkResult = FirewallHelper.CheckForMainServer(_port.ToString() ?? "");
                            }
                        }
                        break;
                    case PortType.MainServerHttps:
                        if (onlyCheck)
                        {
                            _checkResult = FirewallHelper.CheckForMainServerHTTPS(_port.ToString() ?? "");
                        }
                        else
                        {
                            _checkResult = FirewallHelper.CheckForMainServerHTTPS(_port.ToString() ?? "");
                            if (_checkResult != FirewallManager.FirewallCheckResult.RuleCreated)
                            {
                                FirewallHelper.AllowForMainServerHTTPS(_port.ToString() ?? "");
                                _checkResult = FirewallHelper.CheckForMainServerHTTPS(_port.ToString() ?? "");
                            }
                        }
                        break;
                    // The data and print roles pass the instance name along with the port.
                    case PortType.DataServer:
                        if (onlyCheck)
                        {
                            _checkResult = FirewallHelper.CheckForDataServer(_instanceName, _port.ToString() ?? "");
                        }
                        else
                        {
                            _checkResult = FirewallHelper.CheckForDataServer(_instanceName, _port.ToString() ?? "");
                            if (_checkResult != FirewallManager.FirewallCheckResult.RuleCreated)
                            {
                                FirewallHelper.AllowForDataServer(_instanceName, _port.ToString() ?? "");
                                _checkResult = FirewallHelper.CheckForDataServer(_instanceName, _port.ToString() ?? "");
                            }
                        }
                        break;
                    case PortType.PrintServer:
                        if (onlyCheck)
                        {
                            _checkResult = FirewallHelper.CheckForPrintServer(_instanceName, _port.ToString() ?? "");
                        }
                        else
                        {
                            _checkResult = FirewallHelper.CheckForPrintServer(_instanceName, _port.ToString() ?? "");
                            if (_checkResult != FirewallManager.FirewallCheckResult.RuleCreated)
                            {
                                FirewallHelper.AllowForPrintServer(_instanceName, _port.ToString() ?? "");
                                _checkResult = FirewallHelper.CheckForPrintServer(_instanceName, _port.ToString() ?? "");
                            }
                        }
                        break;
                }

                // Check and fix report failures with the same two warnings: Mismatch means a rule
                // exists with a different port, and any other non-RuleCreated value means no rule.
                if (onlyCheck)
                {
                    if (_checkResult != FirewallManager.FirewallCheckResult.RuleCreated)
                    {
                        if (_checkResult == FirewallManager.FirewallCheckResult.Mismatch)
                        {
                            res.ProcessMessage(TR.Translate("AV4PxQ-133", "Rule exists, but port does not match!"), CheckResult.MessageType.Warning, false);
                        }
                        else
                        {
                            res.ProcessMessage(TR.Translate("AV4Pxw-134", "Rule not created!"), CheckResult.MessageType.Warning, false);
                        }
                    }
                }
                else
                {
                    if (_checkResult != FirewallManager.FirewallCheckResult.RuleCreated)
                    {
                        if (_checkResult == FirewallManager.FirewallCheckResult.Mismatch)
                        {
                            res.ProcessMessage(TR.Translate("AV4PxQ-133", "Rule exists, but port does not match!"), CheckResult.MessageType.Warning, false);
                        }
                        else
                        {
                            res.ProcessMessage(TR.Translate("AV4Pxw-134", "Rule not created!"), CheckResult.MessageType.Warning, false);
                        }
                    }
                    else
                    {
                        // Reached whenever the final check returns RuleCreated, so the verdict is
                        // Fixed even when nothing had to be allowed.
                        res.ClearAll();
                        res.ResultVerdict = CheckResult.DiagnosticsVerdict.Fixed;
                    }
                }

            }
            catch (Exception ex)
            {
                // The stack trace is appended to the message text, so it becomes part of the
                // stored error.
                res.ProcessMessage(ex.Message + Environment.NewLine + ex.StackTrace, CheckResult.MessageType.Error, false);
            }
            // Error is applied after Warning and overrides it; in check mode with the rule
            // present, there is no message and the verdict stays OK.
            if (res.HasWarning)
            {
                res.ResultVerdict = CheckResult.DiagnosticsVerdict.Warning;
            }

            if (res.HasCritical || res.HasError)
                res.ResultVerdict = CheckResult.DiagnosticsVerdict.Error;

            return res;
        }
    }
}
