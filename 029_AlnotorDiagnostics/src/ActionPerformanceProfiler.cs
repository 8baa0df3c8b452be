using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;

namespace Alnotor.Diagnostics
{
    public static class ActionPerformanceProfiler
    {
        static Dictionary<string, ActionPerformanceInfo> _data = new Dictionary<string, ActionPerformanceInfo>();
        static string _logFileName;
        static ThreadTimeChecker timeChecker = null;
        public static object lockLogFile = new object();
        private static int timerInterval = 2000;
        private static bool isInteractive = false;
        private static string diagnosticsFileName = null;

        public static void Begin(string id, string name, string className)
        {
            lock (_data)
            {
                ActionPerformanceInfo info = null;
                if (_data.ContainsKey(id))
                {
                    info = _data[id];
                }
                else
                {
                    info = new ActionPerformanceInfo() { CallCount = 0, ClassName = className, Id = id, Name = name, TotalTime = 0 };
                    _data[id] = info;
                }

                info.Begin();
            }
        }

        public static void Begin(string id, bool isGroupAction)
        {
            lock (_data)
            {
                ActionPerformanceInfo info = null;
                if (_data.ContainsKey(id))
                {
                    info = _data[id];
                }
                else
                {
                    if (isGroupAction)
                    {
                        info = new GroupActionPerformanceInfo();
                    }
                    else
                    {
                        info = new ActionPerformanceInfo();
                    }

                    info.CallCount = 0;
                    info.Id = id;
                    info.TotalTime = 0;
                    _data[id] = info;
                }

                info.Begin();
            }
        }

        public static void End(string id)
        {
            lock (_data)
            {
                if (!_data.ContainsKey(id))
                    return;


                ActionPerformanceInfo info = _data[id];
                if (info.End())
                    LogToCsvFile(info);
            }
        }

        public static void End(string id, ActionPerformanceInfo parentActionPerformanceInfo)
        {
            lock (_data)
            {
                if (!_data.ContainsKey(id))
                    return;

                ActionPerformanceInfo info = _data[id];
                info.EndWithParent(parentActionPerformanceInfo);

                if (!isInteractive)
                    AddToLog();
            }
        }

        private static void AddToLog()
        {
            if (timeChecker == null)
            {
                timeChecker = new ThreadTimeChecker(new MethodInvoker(WriteToLog), timerInterval);
            }
            else
            {
                timeChecker.Add();
            }
        }

        public static string DiagnosticsFileName
        {
            get
            {
                if (diagnosticsFileName == null)
                {
                    string _folder = ExternalInterface.CoreUtils.GetMainFolder();
                    var fileName = DateTime.Now.ToString("yyyyMMddHHmmssff")+".msprflr";
                    diagnosticsFileName = Path.Combine(_folder, fileName);
                }

                return diagnosticsFileName;
            }
        }

        public static void WriteToLog()
        {
            lock (_data)
            {
                if (_data.Count == 0)
                    return;

                lock (lockLogFile)
                {
                    using (StreamWriter sw = new StreamWriter(DiagnosticsFileName, false))
                    {
                        foreach (ActionPerformanceInfo info in _data.Values)
                        {
                            sw.WriteLine(info.GetCsvString2());
                        }
                    }
                }
            }
        }

        public static object GetObjectForLockFile()
        {
            return lockLogFile;
        }

        public static void ResetDiagnosticsFileName()
        {
            diagnosticsFileName = null;
        }

        private static string GetLogFileName()
        {
            if (_logFileName == null)
            {
                string path = Assembly.GetExecutingAssembly().GetName().CodeBase;

                Uri locationUri = new Uri(path);
                // Convert the path to a regular path.
                path = locationUri.LocalPath;
                if (!String.IsNullOrEmpty(path))
                {
                    path = Path.GetDirectoryName(path);
                }
                
                _logFileName = Path.Combine(path, "ActionDiagnostics.csv");
            }

            return _logFileName;
        }

        private static void LogToCsvFile(ActionPerformanceInfo info)
        {
            var fileExists = File.Exists(GetLogFileName());

            using (StreamWriter sw = new StreamWriter(GetLogFileName(), true))
            {
                if (!fileExists)
                    sw.WriteLine(ActionPerformanceInfo.GetCsvHeader());
                sw.WriteLine(info.GetCsvString());
            }
        }

        public static ActionPerformanceInfo GetActionPerformanceInfo(string actionId)
        {
            lock (_data)
            {
                if (_data.ContainsKey(actionId))
                {
                    return _data[actionId];
                }
            }

            return null;
        }

        // Для интерактивной работы
        public static void BeginDiagnostics()
        {
            isInteractive = true;

            lock (_data)
            {
                 _data.Clear();
            }
        }

        public static string EndDiagnostics()
        {
            StringBuilder sb = new StringBuilder(); 
            lock (_data)
            {
                foreach (ActionPerformanceInfo info in _data.Values)
                {
                    if (info.CallCount > 0)
                    {
                        sb.AppendLine(info.GetCsvString2());
                    }
                }

                _data.Clear();
            }

            isInteractive = false;
            return sb.ToString();
        }

        public static void SetNewLog()
        {
            WriteToLog(); 
            lock (_data)
            {
                diagnosticsFileName = null;
                _data.Clear();
            }
        }
    }
}
