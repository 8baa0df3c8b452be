/*
 * Appends timestamped lines to a single log file and formats exceptions into multi-line reports.
 * Every public overload ends in Write(string), which prefixes the domain id, managed thread id,
 * optional thread name and local time, then opens, appends to and closes the file under a
 * per-instance lock. An exception report holds a level header, the optional extra text, the main
 * exception fields, the stack trace and every other public property. The same block is then
 * repeated for each inner exception, one tab deeper. Failures in the file step are swallowed.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Alnotor.Core
{
  public enum LogType
  {
    Error,
    Warning,
    Information,
    Debug,
  }

  internal class Log : ILog
  {
    private readonly string filePath;
    private object lockObj = new object();

    public Log(string filePath)
    {
      this.filePath = filePath;
    }

    public void WriteByteArray(string strName, byte[] bArray)
    {
      string sString = "";
      foreach (byte b in bArray)
      {
        // Bytes 10 and 255 produce "0A FF " with a trailing space.
        sString += b.ToString("X2") + " ";
      }
      Write(strName + ": " + sString);
    }
    public void Write(Exception exc) { Write(string.Empty, exc);}

    public void Write(string additionText, LogType logType)
    {
      Write(additionText, null, logType);
    }

    public void Write(string additionText, Exception exp)
    {
      Write(additionText, exp, LogType.Error);
    }

    public void Write(string additionText, Exception exp, LogType logType)
    {
      string text = "";
      int nIndent = 0;

      switch (logType)
      {
        case LogType.Error: text = "ERROR"; break;
        case LogType.Warning: text = "WARNING"; break;
        case LogType.Information: text = "INFORMATION"; break;
        case LogType.Debug: text = "DEBUG"; break;
        // Values outside the enum, such as a cast integer, are labelled as errors.
        default: text = "ERROR"; break;
      }

      text += "\r\n";
      if (exp != null)
      {
        if (!string.IsNullOrEmpty(additionText))
          text += "ADDITION TEXT:\t" + additionText + "\r\n";
        text = AddIndentedInfo(text, exp, nIndent);

        for (Exception e = exp.InnerException; e != null; e = e.InnerException)
        {
          nIndent++;
          text += GetIndent(nIndent) + "--INNER EXCEPTION--\r\n";
          text = AddIndentedInfo(text, e, nIndent);
        }
        Write(text);
      }
      else
      {
        // Without an exception the level header and the text end up on two lines, for example
        // INFORMATION followed by the message.
        Write(text + additionText);
      }
    }

    private string AddIndentedInfo(string strMessage, Exception ex, int nIndent)
    {
      string strIndent = GetIndent(nIndent);

      // These names are skipped in the reflection loop below because they are printed separately
      // or walked by the caller.
      var arTypeNames = new ArrayList();
      arTypeNames.Add("Message");
      arTypeNames.Add("Type");
      arTypeNames.Add("Source");
      arTypeNames.Add("TargetSite");
      arTypeNames.Add("StackTrace");
      arTypeNames.Add("InnerException");

      if (!string.IsNullOrEmpty(ex.Message))
        strMessage += strIndent + AddTabs("Message:") + ex.Message + "\r\n";

      if (!string.IsNullOrEmpty(ex.GetType().FullName))
        strMessage += strIndent + AddTabs("Type:") + ex.GetType().FullName + "\r\n";

      if (!string.IsNullOrEmpty(ex.Source))
        strMessage += strIndent + AddTabs("Source:") + ex.Source + "\r\n";

      if (ex.TargetSite != null && !string.IsNullOrEmpty(ex.TargetSite.Name))
        strMessage += strIndent + AddTabs("TargetSite:") + ex.TargetSite.Name + "\r\n";

      strMessage += GetStackTrace(ex, nIndent);

      // Null property values print as "null" rather than being skipped, because ConvertToString
      // turns null into that text.
      foreach (PropertyInfo propInfo in ex.GetType().GetProperties())
      {
        if (!arTypeNames.Contains(propInfo.Name))
        {
          string strValue = ConvertToString(propInfo.GetValue(ex, null));

          if (!string.IsNullOrEmpty(strValue))
            strMessage += strIndent + AddTabs(propInfo.Name + ":") + strValue + "\r\n";
        }
      }
      strMessage += "\r\n";

      return strMessage;
    }

    private string GetIndent(int nIndent)
    {
      string str = "";
      for (int i = 0; i < nIndent; i++)
        str += "\t";
      return str;
    }

    private string AddTabs(string strName)
    {
      string strResult = strName.ToUpper();
      int nNum = strName.Length;
      // Pads a label to 16 columns on 8-column tab stops: "Message:" (8 chars) gets one tab,
      // "Type:" (5 chars) gets two, and a label of 16 or more characters gets none.
      nNum = 16 - nNum;
      int nStep = nNum / 8;
      if ((nNum % 8) > 0) nStep++;
      for (int i = 0; i < nStep; i++)
        strResult += "\t";
      return strResult;
    }

    private string GetStackTrace(Exception ex, int nIndent)
    {
      string strResult = "";
      string strIndent = GetIndent(nIndent);
      strResult += strIndent + "[STACK TRACE]\r\n";
      if (ex.StackTrace != null)
      {
        var astrStackTrace = ex.StackTrace.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string s in astrStackTrace)
        {
          // An empty trim list makes TrimStart remove leading white space, which the fixed two-tab
          // indent then replaces.
          string strInfo = s.TrimStart(new char[] { });
          strResult += strIndent + "\t\t" + strInfo + "\r\n";
        }
      }
      strResult += strIndent + "[STACK TRACE]\r\n";
      return strResult;
    }

    private string ConvertToString(object value)
    {
      if (value == null)
        return "null";

      // Web responses attached to exceptions are summarised by server, status code and description
      // instead of by their type name.
      if (value is HttpWebResponse)
      {
        HttpWebResponse resp = value as HttpWebResponse;
        StringBuilder builder = new StringBuilder();
        return string.Format("Server: {0}, StatusCode: {1},Description: {2}",
                  resp.Server, resp.StatusCode, resp.StatusDescription);
      }

      return value.ToString();
    }

    public void Write(string pattern, params object[] args)
    {
      // The pattern goes through string.Format, so literal braces in it must be doubled.
      string str = string.Format(pattern, args);
      Write(str);
    }

    public void Write(string text)
    {
      var resultString = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " " + text;
      string threadString = null;
      try
      {
        threadString = AppDomain.CurrentDomain.Id + "; " + Thread.CurrentThread.ManagedThreadId + "; ";
        if (!string.IsNullOrEmpty(Thread.CurrentThread.Name))
          threadString += Thread.CurrentThread.Name + "; ";
      }
      catch { }

      if (threadString != null)
        resultString = threadString + resultString;

      lock (lockObj)
      {
        try
        {
          // AppendText creates the file when it is missing; the lock orders only the writes made
          // through this Log instance.
          using (StreamWriter file = File.AppendText(filePath))
            file.WriteLine(resultString);
        }
        catch (Exception exp)  {}
      }
    }
  }
}
