using System;

namespace Alnotor.Diagnostics
{
    public static class ExternalInterface
    {
        private static ICoreUtils _coreUtils;

        public static void OnActionEndWait(string id, string name, string className)
        {
            try
            {
                Script.TestScript.Instance.OnActionBegin(id, name);
            }
            catch (Exception ex)
            {
            }
        }

        public static void OnActionBegin(string id, string name, string className)
        {
            try
            {
                ActionPerformanceProfiler.Begin(id, name, className);
            }
            catch (Exception ex)
            {
            }
        }

        public static void OnActionBegin(string id, bool isGroupAction)
        {
            try
            {
                ActionPerformanceProfiler.Begin(id, isGroupAction);
            }
            catch (Exception ex)
            {
            }
        }

        public static void OnActionEnd(string id)
        {
            try
            {
                ActionPerformanceProfiler.End(id);
            }
            catch (Exception ex)
            {
            }
        }

        public static void OnActionEnd(string id, ActionPerformanceInfo parentActionPerformanceInfo)
        {
            try
            {
                ActionPerformanceProfiler.End(id, parentActionPerformanceInfo);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Function вернуть класс с помощью которого можно поучить доступ к ядру
        /// </summary>
        /// <returns></returns>
        
        public static ICoreUtils CoreUtils
        {
            get { return _coreUtils; }
            set { _coreUtils = value; }
        }

        public static ActionPerformanceInfo GetActionPerformanceInfo(string actionId)
        {
            return ActionPerformanceProfiler.GetActionPerformanceInfo(actionId);
        }

        public static void BeginDiagnostics()
        {
            ActionPerformanceProfiler.BeginDiagnostics();
        }

        public static string EndDiagnostics()
        {
            return ActionPerformanceProfiler.EndDiagnostics();
        }

        public static void WriteToLog()
        {
            ActionPerformanceProfiler.WriteToLog();
        }

        public static void SetNewLog()
        {
            ActionPerformanceProfiler.SetNewLog();
        }

        public static object GetObjectForLockFile()
        {
            return ActionPerformanceProfiler.GetObjectForLockFile();
        }
    }
}
