using System.Diagnostics;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Exchange with a docked Windows Mobile handheld.
    /// </summary>
    public static class DeviceExchanger
    {
        /// <summary>
        /// True when Windows Mobile Device Center's connectivity service is still starting (its process
        /// wmdc.exe runs), so a first connect may fail and is worth retrying.
        /// </summary>
        public static bool CheckWmdc()
        {
            return Process.GetProcessesByName("wmdc").Length > 0;
        }
    }
}
