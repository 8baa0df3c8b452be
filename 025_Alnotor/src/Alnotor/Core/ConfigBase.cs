/*
 * Keeps one instance per settings type as JSON under common application data, loading it on first
 * access and reloading it when the file changes on disk. Instance constructs the type, and Init
 * fixes the company, file name and folder and then loads the file. Turning on auto-reload starts a
 * one-shot timer that re-arms itself after each check. Loading copies the public writable
 * properties of a freshly deserialized object onto the live instance, so references that callers
 * hold stay valid. A file that cannot be read is backed up and overwritten with the current
 * values.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alnotor.Core.Rfid.Helpers;
using Newtonsoft.Json;

namespace Alnotor.Core
{
  public interface IConfigBase
  {
    string AppName { get; }
  }

  public abstract class ConfigBase<T, App>
    : ConfigBase<T>
    where T : ConfigBase<T, App>, new()
    where App : ApplicationBase<App>
  {
    public override string AppName
    {
      // Reads the static public Instance property of App, found through FlattenHierarchy when it
      // is inherited, so reading AppName can create the application singleton.
      get { return (typeof(App).GetProperty("Instance", BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.Public).GetValue(null) as IApplicationBase).AppName; }
    }
  }

  public abstract class ConfigBase<T> : IConfigBase
    where T : ConfigBase<T>, new()
  {
    private const int ReloadIntervalMs = 2000;
    private JsonSerializer _serializer;
    private Timer _autoReloadTimer;
    private bool _autoReload;
    private DateTime _lastWriteTimeUtc;
    private string _path;

    public event EventHandler Reloaded;

    private static object syncRoot = new object();
    private static volatile T _instance = null;
    private static object lockObject = new object();

    #region Properties

    [JsonIgnore]
    [System.ComponentModel.Browsable(false)]
    public abstract string AppName { get; }

    #endregion

    protected ConfigBase()
    {
      _serializer = new JsonSerializer();
    }

    #region Globals

    public static T Instance
    {
      get
      {
        if (_instance == null)
        {
          lock (syncRoot)
          {
            if (_instance == null)
            {
              var instance = new T();
              instance.Init();
              instance.AutoReload = true;
              _instance = instance;
            }
          }
        }

        return _instance;
      }
    }

    private void InitTimer()
    {
      _autoReloadTimer = TimerHelper.GetTimer(AutoReloadTick, ReloadIntervalMs);
    }

    #endregion

    #region Instance

    public void Init()
    {
      Company = "Alnotor";

      // The file name is the runtime type name, so a class AppSettings is stored as
      // AppSettings.json.
      SettingsFileName = GetType().Name;

      TestAndCreateDir();

      TryLoad();
    }

    private void TestAndCreateDir()
    {
      var dir = System.IO.Path.GetDirectoryName(this.Path);
      if (!Directory.Exists(dir))
      {
        Directory.CreateDirectory(dir);
        IOHelper.GrantAccess(dir);
      }
    }

    [JsonIgnore]
    [System.ComponentModel.Browsable(false)]
    public virtual string Company { get; private set; }

    [JsonIgnore]
    [System.ComponentModel.Browsable(false)]
    public virtual string SettingsFileName { get; private set; }

    [JsonIgnore]
    [System.ComponentModel.Browsable(false)]
    public virtual string Path
    {
      get
      {
        // The path is computed once and cached, so Company, AppName and SettingsFileName are read
        // only on the first call.
        if (string.IsNullOrEmpty(_path))
        {
          var dataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Company);

          dataPath = System.IO.Path.Combine(dataPath, AppName);
          _path = System.IO.Path.Combine(dataPath, SettingsFileName + ".json");
        }

        return _path;
      }
    }

    [JsonIgnore]
    [System.ComponentModel.Browsable(false)]
    public bool AutoReload
    {
      get { return _autoReload; }
      set
      {
        // Setting the same value again does nothing; the timer is created lazily and is only
        // stopped, not disposed, when auto-reload is turned off.
        if (_autoReload == value) return;
        _autoReload = value;
        if (_autoReload)
        {
          if (_autoReloadTimer == null)
            InitTimer();
          _autoReloadTimer.Set(ReloadIntervalMs);
        }
        else
        {
          if (_autoReloadTimer != null)
            _autoReloadTimer.Stop();
        }
      }
    }

    #endregion

    public void Save()
    {
      TestAndCreateDir();
      // Save leaves _lastWriteTimeUtc unchanged, so if the write moves the file time the next tick
      // reads the file back and raises Reloaded.
      lock (lockObject)
      {
        using (StreamWriter file = File.CreateText(Path))
        {
          string json = JsonConvert.SerializeObject(this, Formatting.Indented);
          file.Write(json);
        }
      }

      IOHelper.GrantAccess(Path);
      OnSaved();
    }

    protected virtual void OnSaved()
    { }

    public void TryLoad()
    {
      var reloaded = false;
      try
      {
        lock (lockObject)
        {
          using (StreamReader file = File.OpenText(Path))
          {
            var deserialized = _serializer.Deserialize(file, GetType());
            ReInitSelf(deserialized);
            reloaded = true;
          }

        }
      }
      catch
      {
        // Any failure lands here, including a missing file or invalid JSON; an existing unreadable
        // file is copied to a .bak file, replacing an older backup, before Save rewrites it from
        // the in-memory values.
        if (File.Exists(Path))
          try
          {
            var path = System.IO.Path.GetDirectoryName(Path);
            var backupFile = System.IO.Path.GetFileNameWithoutExtension(Path) + ".bak";
            var fullBackupPath = System.IO.Path.Combine(path, backupFile);
            File.Copy(Path, fullBackupPath, true);

          }
          catch { }
        Save();
      }

      if (reloaded)
        OnReloaded();

      // Records the time of the file just loaded or saved so that the next tick does not reload
      // the same content.
      if (File.Exists(Path))
        _lastWriteTimeUtc = File.GetLastWriteTimeUtc(Path);
    }

    private void ReInitSelf(object deserialized)
    {
      // Only public writable properties without JsonIgnore are copied, and their values are
      // assigned by reference.
      if (GetType() != deserialized.GetType()) return;
      var baseProps = deserialized.GetType()
        .GetProperties(BindingFlags.Instance | BindingFlags.Public)
          .Where(p => p.CanWrite && !Attribute.IsDefined(p, typeof(JsonIgnoreAttribute)))
          .ToList();

      foreach (var prop in baseProps)
      {
        object newVal = prop.GetValue(deserialized, null);
        prop.SetValue(this, newVal, null);
      }
    }

    private void AutoReloadTick(object state)
    {
      lock (syncRoot)
      {
        try
        {
          if (File.Exists(Path) && File.GetLastWriteTimeUtc(Path) != _lastWriteTimeUtc)
            TryLoad();
        }
        finally
        {
          // Re-arming in finally keeps polling alive even when a reload throws, and because the
          // timer is one-shot a slow reload never overlaps the next check.
          _autoReloadTimer.Set(ReloadIntervalMs);
        }
      }
    }

    protected void OnReloaded()
    {
      if (Reloaded != null)
        Reloaded(this, EventArgs.Empty);
    }
  }
}
