// Stand-in for the handheld's SDK HSM.Embedded.Hardware (sound) and HSM.Embedded.Utility (serial number).
// This machine has no beeper, so Play makes no sound. The serial number is this machine's id.
using System;
using System.IO;

namespace HSM.Embedded.Hardware
{
    public class Sound
    {
        public enum SoundTypes
        {
            PositiveSound,
            NegativeSound,
        }

        public void Play(SoundTypes type)
        {
        }
    }

    public class DecodeComponent : IDisposable
    {
        public DecodeComponent()
        {
            Sound = new Sound();
        }

        public Sound Sound { get; private set; }

        public void Dispose()
        {
        }
    }
}

namespace HSM.Embedded.Utility
{
    public static class UtilMethods
    {
        public static string GetSerialNumber()
        {
            return File.ReadAllText("/etc/machine-id").Trim().ToUpperInvariant();
        }
    }
}
