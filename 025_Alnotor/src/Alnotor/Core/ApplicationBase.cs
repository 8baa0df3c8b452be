/*
 * Provides a per-application singleton base that owns a log and a folder tree under the
 * machine-wide common application data folder. Each folder property rebuilds its path on every
 * read and creates the folder when it is missing, so callers can write into it at once. The
 * constructor opens the log at LogFile and routes unhandled domain exceptions into it. The support
 * actions pass a mailto or web address to the shell and ignore any failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using Alnotor.Core.Rfid.Helpers;

namespace Alnotor.Core
{
  public abstract class ApplicationBase<T> : SingletonBase<T>, IApplicationBase
    where T : ApplicationBase<T>
  {
    #region Fields

    private const string _EMAIL_SUPPORT = "support@vendor.example";
    private const string _PHONE_SUPPORT = "+1 (555) 010-0100";
    private const string _SERVICE_DESK_URI = @"https://servicedesk.example/sd";
    private ILog _log;

    #endregion

    public ApplicationBase()
    {
      // LogFile reads the abstract AppName before the derived constructor has run, so AppName must
      // not rely on fields that constructor sets.
      _log = new Log(LogFile);
      AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
    }

    #region Public properties

    public virtual string CompanyName { get { return "Alnotor"; } }

    public virtual string Email_Support { get { return _EMAIL_SUPPORT; } }

    public virtual string Phone_Support { get { return _PHONE_SUPPORT; } }

    public virtual string ServiceDeskUri { get { return _SERVICE_DESK_URI; } }

    public string CompanyDataFolder
    {
      get
      {
        // Overriding CompanyName moves this folder and every folder beneath it, logs included.
        var result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName);
        CreateDirectoryIfNotExist(result);
        return result;
      }
    }

    public virtual string LogsFolder
    {
      get
      {
        string result = Path.Combine(CompanyDataFolder, "Logs");
        CreateDirectoryIfNotExist(result);
        return result;
      }
    }

    public string LogFile
    {
      get
      {
        // For an AppName of Scanner the file is Logs\Log_Scanner.log under the company folder.
        var fileName = "Log_" + AppName + ".log";
        return Path.Combine(LogsFolder, fileName);
      }
    }

    public string LabelsFolder
    {
      get
      {
        // CreateDirectory also creates the intermediate LabelsPrinting folder.
        var result = Path.Combine(CompanyDataFolder, @"LabelsPrinting\DocumentXamlTemplates");
        CreateDirectoryIfNotExist(result);
        return result;
      }
    }

    public string LabelsModFolder
    {
      get
      {
        var result = Path.Combine(CompanyDataFolder, @"LabelsPrinting\ModifiedDocumentXamlTemplates");
        CreateDirectoryIfNotExist(result);
        return result;
      }
    }

    public string AppDataFolder
    {
      get
      {
        var resultPath = Path.Combine(CompanyDataFolder, AppName);
        CreateDirectoryIfNotExist(resultPath);

        return resultPath;
      }
    }

    #endregion

    #region IApplicationBase Members

    public ILog Log { get { return _log; } }

    #endregion

    public static void MailTo(string to)
    {
      try
      {
        Process.Start("mailto:" + to);
      }
      catch
      {
      }
    }

    public void MailToSupport()
    {
      MailTo(Email_Support);
    }

    public static void UriReferenceTo(string uri)
    {
      try
      {
        Process.Start(uri);
      }
      catch
      {
      }
    }

    public void UriReferenceToSupport()
    {
      UriReferenceTo(ServiceDeskUri);
    }

    protected void CreateDirectoryIfNotExist(string path)
    {
      // Access is granted only to folders created here; a failing grant is ignored, while creation
      // errors still propagate.
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
        try
        {
          IOHelper.GrantAccess(path);
        }
        catch { }
      }
    }

    protected virtual void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      var mess = string.Format("Необработанное исключение ДОМЕНА в приложении {0}", AppName);
      // ExceptionObject need not be an Exception, so the fallback logs the message alone.
      var exc = e.ExceptionObject as Exception;
      if (exc != null)
        _log.Write(mess, exc);
      else
      {
        _log.Write(mess);
      }
    }

    #region Properties
    public abstract string AppName { get; }

    public abstract string Version { get; }
    #endregion
  }
}
