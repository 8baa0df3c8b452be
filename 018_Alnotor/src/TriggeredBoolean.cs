/*
 * Computes a bool lazily with the loader on the first read of Value and caches it. When the
 * optional reset indicator returns true on a read, the cache is dropped and the loader runs again.
 * Only the loaded flag is read and written under a lock.
 */
using System;

internal class TriggeredBoolean
{
    private bool theValueLoaded;
    private bool theValue;
    private readonly object syncRoot = new object();
    private Func<bool> valueLoader;
    private Func<bool> resetIndicator;
    public TriggeredBoolean(Func<bool> loader, bool initialValue = false, Func<bool> resetIndicatorAction = null)
    {
        this.theValue = initialValue;
        this.valueLoader = loader;
        this.resetIndicator = resetIndicatorAction;
    }

    void ResetCheck()
    {
        if (resetIndicator != null && resetIndicator())
            TheValueLoaded = false;
    }

    public bool Value
    {
        get
        {
            ResetCheck();
            if (!TheValueLoaded)
            {
                theValue = valueLoader();
                TheValueLoaded = true;
            }
            return theValue;
        }
    }

    public bool TheValueLoaded { get { lock (syncRoot) { return theValueLoaded; } } set { lock (syncRoot) { theValueLoaded = value; } } }
}
