/*
 * Lazily creates one instance per derived type through Activator, checking for null a second time
 * inside the lock so that concurrent first callers create a single instance.
 */
namespace Alnotor.Core
{
  public abstract class SingletonBase<T>
    where T : SingletonBase<T>
  {
    private static object syncRoot = new object();
    
    private static T _instance;

    protected SingletonBase()
    {
    }

    public static T Instance
    {
      get
      {
        if (_instance == null)
          lock (syncRoot)
            if (_instance == null)
              _instance = System.Activator.CreateInstance<T>();

        return _instance;
      }
    }
  }
}
