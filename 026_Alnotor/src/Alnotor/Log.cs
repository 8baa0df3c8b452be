/*
 * Static logger that appends timestamped lines to one file and, if set, to a second mirror file,
 * with a shared lock around file access. Initialize must run first; until then, and after
 * Shutdown, Write(string) drops every message. The typed and exception overloads all funnel into
 * Write(string, Exception, LogType), which filters debug and once-only messages, builds a level
 * header plus an indented dump of the whole exception chain through AddIndentedInfo and
 * GetStackTrace, and passes the text to Write(string).
 */
using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.IO;

namespace Alnotor
{
    /// <summary>
    /// Класс для ведения логификации
    /// </summary>
    public class Log
    {
        /// <summary>
        /// Gate for all output: set by Initialize, cleared by Shutdown, and read by Write(string)
        /// outside the lock.
        /// </summary>
        private static bool isInitialized = false;
        private static string filePath;
        /// <summary>
        /// Empty means no mirror file; any non-empty path gets a copy of every line.
        /// </summary>
        private static string secondfilePath = "";
        private static string lastError = "";

        /// <summary>
        /// Shared by Initialize, Shutdown and the file-writing block so threads never write to the
        /// files at the same time.
        /// </summary>
        private static object lockObj = new object();

        public static bool IsInitialized
        {
            get { return Log.isInitialized; }
        }

        public static string FilePath
        {
            get { return Log.filePath; }
        }

        public static string SecondFilePath
        {
            get { return Log.secondfilePath; }
            set { Log.secondfilePath = value; }
        }

        public static string LastError
        {
            get { return Log.lastError; }
        }

        public static bool IsEnabled
        {
            get { return Log.isInitialized; }
        }

        /// <summary>
        /// Инициализация с уровнем логирования ("All", "Debug" или пусто)
        /// </summary>
        public static void Initialize(string filePath, bool logDebug, string logLevel = null, bool showLogExceptions = false, bool debuggerLog = false, bool showLogFormAtStart = false)
        {
            // The path is set up first, then the debug switch is recomputed on every call, so a
            // later Initialize can turn it off; for example, logDebug false with level "debug"
            // enables it (case is ignored), while null or "Info" leaves it off.
            Initialize(filePath);
            Log.logDebug = logDebug || string.Equals(logLevel, "All", StringComparison.OrdinalIgnoreCase) || string.Equals(logLevel, "Debug", StringComparison.OrdinalIgnoreCase);
        }

        public static void Initialize(string filePath, string logLevel = null, bool showLogExceptions = false, bool debuggerLog = false, bool showLogFormAtStart = false)
        {
            // Passes false so debug output depends only on logLevel.
            Initialize(filePath, false, logLevel, showLogExceptions, debuggerLog, showLogFormAtStart);
        }

        /// <summary>
        /// Завершение логирования
        /// </summary>
        public static void Shutdown()
        {
            lock (lockObj)
            {
                Log.isInitialized = false;
            }
        }

        /// <summary>
        /// Записать сообщение в лог с указанным типом
        /// </summary>
        public static void Write(string text, LogType type)
        {
            Write(text, null, type);
        }

        /// <summary>
        /// Записать сообщение с подробностями в лог
        /// </summary>
        public static void Write(string text, string details)
        {
            // Joins the two parts with a single space and writes the result unprefixed by any
            // level header.
            Write(text + " " + details);
        }

        /// <summary>
        /// Текст исключения для показа пользователю (с вложенными)
        /// </summary>
        public static string GetUIExceptionMessage(Exception exp)
        {
            // Walks the InnerException chain and joins the messages with single spaces, e.g. outer
            // "A" with inner "B" gives "A B"; a null exception gives an empty string.
            string message = string.Empty;
            for (Exception e = exp; e != null; e = e.InnerException)
            {
                if (message.Length > 0)
                    message += " ";
                message += e.Message;
            }
            return message;
        }

        public static void Initialize(string filePath)
        {
            lock (lockObj)
            {
                // An empty path is rejected the same way as null.
                if (filePath == null || filePath.Length == 0)
                    throw new ArgumentNullException("filePath");
                Log.filePath = filePath;
                FileInfo fileInfo = new FileInfo(filePath);
                // A log over 5,000,000 bytes is deleted at startup so it starts fresh; if deletion
                // fails the error is ignored and writing appends to the large file.
                if (fileInfo.Exists && fileInfo.Length > 5000000)
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch
                    { }
                }
                Log.isInitialized = true;
            }
        }

        /// <summary>
        /// Запись стека функции
        /// </summary>
        public static void WriteStack(string strMessage)
        {
            // StackTrace(1, true) skips WriteStack's own frame and includes file and line info
            // where available; marker lines bracket the trace.
            string strStack = "\n" + "[STACK TRACE]\r\n" + new System.Diagnostics.StackTrace(1, true).ToString() + "[STACK TRACE]\r\n";
            Log.Write(strMessage + strStack);
        }

        /// <summary>
        /// Записать сообщение в лог
        /// </summary>
        public static void Write(string text)
        {
            // Checked without the lock, so messages are silently lost before Initialize or after
            // Shutdown.
            if (!Log.isInitialized)
                return;

            DateTime now = DateTime.Now;
            // Day/month/year with milliseconds is placed before the text, so the app and thread
            // prefix added below ends up in front of the timestamp.
            text = now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " " + text;

            string appName = null;
            try
            {
                // A named thread is identified by its name, otherwise by its managed id; if
                // building this prefix fails, the line is written without it.
                if (!string.IsNullOrEmpty(Thread.CurrentThread.Name))
                    appName = AppDomain.CurrentDomain.FriendlyName.ToString() + "; " + Thread.CurrentThread.Name.ToString() + "; ";
                else
                    appName = AppDomain.CurrentDomain.FriendlyName.ToString() + "; " + Thread.CurrentThread.ManagedThreadId.ToString() + "; ";
            }
            catch
            { }

            if (appName != null)
                text = appName + text;

            // Holding the lock across both files keeps lines from different threads whole and in
            // the same order in each file.
            lock(Log.lockObj) {
                try
                {
                    // The file is reopened in append mode for every line, so no handle stays open
                    // between writes; write errors are swallowed.
                    using (StreamWriter sw = new StreamWriter(Log.filePath, true))
                    {
                        sw.WriteLine(text);
                    }
                }
                catch
                {
                }

                if (!string.IsNullOrEmpty(Log.secondfilePath))
                {
                    try
                    {
                        using (StreamWriter sw = new StreamWriter(Log.secondfilePath, true))
                        {
                            sw.WriteLine(text);
                        }
                    }
                    catch
                    { }
                }
            }
        }

        public static void LockTimeout(string strText, Exception ex)
        {
            // Writes the exception as an Error entry, then a separate line with the calling
            // thread's managed id.
            Alnotor.Log.Write(strText, ex);
            Thread trd = Thread.CurrentThread;
            Alnotor.Log.Write("Current thread ID: " + trd.ManagedThreadId);
        }

        /// <summary>
        /// Uppercases the label and pads it with tabs toward a 16-column value position on 8-wide
        /// tab stops: "Message:" (8 chars) gives 8/8 = 1 tab, "Type:" (5 chars) gives 11/8 = 1 plus
        /// 1 for the remainder = 2 tabs; labels of 16 or more characters get none.
        /// </summary>
        private static string AddTabs(string strName)
        {
            string strRet = strName.ToUpper();
            int nTabsCount = 16 - strName.Length;
            int nTabsToAdd = nTabsCount / 8;
            if (nTabsCount % 8 > 0)
                nTabsToAdd++;
            for (int i = 0; i < nTabsToAdd; ++i)
            {
                strRet += "\t";
            }
            return strRet;
        }

        private static string GetIndent(int nIndent)
        {
            string strIndent = "";
            for (int i = 0; i < nIndent; ++i)
            {
                strIndent += "\t";
            }
            return strIndent;
        }

        /// <summary>
        /// Appends Message, Type and the stack trace, then every other public property found by
        /// reflection, each line indented by nIndent tabs; the entry ends with a blank line.
        /// </summary>
        private static string AddIndentedInfo(string strMessage, Exception ex, int nIndent)
        {
            string strIndent = GetIndent(nIndent);
            // These names are skipped in the reflection loop because they are written above or,
            // for InnerException, walked by the caller.
            string[] aDoubledProperties = new string[] { "Message", "Type", "Source", "TargetSite", "StackTrace", "InnerException" };
            ArrayList alDoubledProperties = new ArrayList(aDoubledProperties);

            if (!string.IsNullOrEmpty(ex.Message))
                strMessage += strIndent + AddTabs("Message:") + ex.Message + "\r\n";
            if (!string.IsNullOrEmpty(ex.GetType().FullName))
                strMessage += strIndent + AddTabs("Type:") + ex.GetType().FullName + "\r\n";
            strMessage += GetStackTrace(ex, nIndent);

            PropertyInfo[] aPropertyInfo = ex.GetType().GetProperties();
            foreach (PropertyInfo piProp in aPropertyInfo)
            {
                // Checking if we need to skip properties already added explicitly.
                if (alDoubledProperties.Contains(piProp.Name))
                    continue;

                // ConvertToString turns null into "null", so null properties still print; only
                // values whose text is empty are dropped.
                string strValue = ConvertToString(piProp.GetValue(ex, null));
                if (!string.IsNullOrEmpty(strValue))
                    strMessage += strIndent + AddTabs(piProp.Name + ":") + strValue + "\r\n";
            }

            strMessage += "\r\n";
            return strMessage;
        }

        private static string ConvertToString(object value)
        {
            if (value == null)
                return "null";

            // An HTTP response object is summarised by server, status code and description.
            if (value is System.Net.HttpWebResponse)
            {
                System.Net.HttpWebResponse httpResponse = value as System.Net.HttpWebResponse;
                return string.Format("Server: {0}, StatusCode: {1},Description: {2}", httpResponse.Server, httpResponse.StatusCode, httpResponse.StatusDescription);
            }

            return value.ToString();
        }

        private static string GetStackTrace(Exception ex, int nIndent)
        {
            string strRet = "";
            string strIndent = GetIndent(nIndent);
            strRet += strIndent + "[STACK TRACE]" + "\r\n";
            if (ex.StackTrace != null)
            {
                // Splitting on '\r' and '\n' separately leaves empty pieces between CRLF pairs,
                // which the empty check skips; each frame is trimmed and re-indented with two
                // extra tabs.
                string[] aStackTrace = ex.StackTrace.Split(new char[] { '\r', '\n' });
                foreach (string strFrame in aStackTrace)
                {
                    if (string.IsNullOrEmpty(strFrame))
                        continue;

                    string strCurrentLine = strFrame.TrimStart();
                    strRet += strIndent + "\t\t" + strCurrentLine + "\r\n";
                }
            }

            strRet += strIndent + "[STACK TRACE]" + "\r\n";
            return strRet;
        }

        /// <summary>
        /// Запись отладочной информации об исключении в лог
        /// </summary>
        public static void Write(string additionText, Exception exp)
        {
            Write(additionText, exp, LogType.Error);
        }

        /// <summary>
        /// Запись в лог сообщения о нулевой ссылке
        /// </summary>
        public static bool WriteNullReference(string additionText, object obj, string objName)
        {
            if (obj == null)
            {
                additionText = string.Format("{0} {1} == null!", additionText, objName);
                Alnotor.Log.Write(additionText);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Запись отладочной информации об исключении в лог
        /// </summary>
        public static void Write(string additionText, Exception exp, LogType logType)
        {
            string strMessage = "";
            int iCallDepth = 0;

            // Debug entries are dropped unless debug logging was enabled; for LogOnce, HashSet.Add
            // returns false for text already seen, so only the first entry with a given
            // additionText is written. The text is recorded even when the logger isn't
            // initialized, so that text is never written later, and the set is never cleared.
            if ((logType == LogType.Debug && !Log.logDebug) || (logType == LogType.LogOnce && !Log.writtenOnce.Add(additionText)))
                return;

            // Enum aliases share values, so Err, ERROR, ErrorLR and so on all get the same label;
            // LogOnce has no case, so its header is just the line break.
            switch (logType)
            {
                case LogType.Fatal:
                    strMessage = "FATAL";
                    break;
                case LogType.Debug:
                    strMessage = "DEBUG";
                    break;
                case LogType.Error:
                    strMessage = "ERROR";
                    break;
                case LogType.Warning:
                    strMessage = "WARNING";
                    break;
                case LogType.Information:
                    strMessage = "INFORMATION";
                    break;
            }
            strMessage += "\r\n";

            if (exp != null)
            {
                if (!string.IsNullOrEmpty(additionText))
                    strMessage += "ADDITION TEXT:\t" + additionText + "\r\n";

                // The outer exception is dumped at depth 0, and each inner exception below it gets
                // one more tab and an INNER EXCEPTION marker.
                strMessage = AddIndentedInfo(strMessage, exp, iCallDepth);
                for (Exception innerexp = exp.InnerException; innerexp != null; innerexp = innerexp.InnerException)
                {
                    ++iCallDepth;

                    strMessage += GetIndent(iCallDepth) + "--INNER EXCEPTION--\r\n";
                    strMessage = AddIndentedInfo(strMessage, innerexp, iCallDepth);
                }

                Log.Write(strMessage);
            }
            else
            {
                // Without an exception the text follows the header on the next line; Write(string,
                // LogType) lands here with a null exception.
                Log.Write(strMessage + additionText);
            }
        }

        /// <summary>
        /// Записать ошибку в лог
        /// </summary>
        public static void Write(Exception exp)
        {
            Write(String.Empty, exp, LogType.Error);
        }

        public static void Write(Exception exp, LogType logType)
        {
            Write(String.Empty, exp, logType);
        }

        public static string MessagesPath
        {
            get
            {
                return Alnotor.Log.messagesPath;
            }
            set
            {
                // Null is stored as an empty string, so the getter never returns null.
                if (value == null)
                {
                    Alnotor.Log.messagesPath = string.Empty;
                    return;
                }
                Alnotor.Log.messagesPath = value;
            }
        }

        public static bool WriteMessages
        {
            get { return Alnotor.Log.writeMessages; }
            set { Alnotor.Log.writeMessages = value; }
        }
        private static string messagesPath = string.Empty;
        private static bool writeMessages = false;

        /// <summary>
        /// Alias names map onto five levels plus LogOnce, so the many spellings compare equal to
        /// Error, Warning, Information, Debug or Fatal.
        /// </summary>
        public enum LogType
        {
            Error = 0, Err = 0, Warning = 1, Warn = 1, Information = 2, Info = 2,
            ERROR = 0, error = 0, ErrorLR = 0, warn = 1, tlWarning = 1, info = 2,
            Debug = 3, DEBUG = 3, Fatal = 4, LogOnce = 5
        }
        private static bool logDebug = false;
        /// <summary>
        /// Texts already written as LogOnce entries, kept for the life of the process.
        /// </summary>
        private static System.Collections.Generic.HashSet<string> writtenOnce = new System.Collections.Generic.HashSet<string>();
    }
}
