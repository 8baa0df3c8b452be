// Stand-in for the handheld's system SDK SystemNet.dll: the device GUID is this machine's id (/etc/machine-id).
using System;
using System.IO;

namespace SystemNet
{
    public class SystemNet
    {
        private Guid _guid;

        /// <summary>Reads the device information.</summary>
        public bool GetDeviceInfo()
        {
            _guid = new Guid(File.ReadAllText("/etc/machine-id").Trim());
            return true;
        }

        public string GetGuid()
        {
            return _guid.ToString().ToUpperInvariant();
        }
    }
}
