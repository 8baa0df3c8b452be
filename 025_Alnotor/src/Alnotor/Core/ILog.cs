using System;

namespace Alnotor.Core
{
  /// <summary>
  /// Журнал приложения
  /// </summary>
  public interface ILog
  {
    void Write(string text);
    void Write(string pattern, params object[] args);
    void Write(Exception exc);
    void Write(string additionText, LogType logType);
    void Write(string additionText, Exception exp);
    void Write(string additionText, Exception exp, LogType logType);
    void WriteByteArray(string strName, byte[] bArray);
  }
}
