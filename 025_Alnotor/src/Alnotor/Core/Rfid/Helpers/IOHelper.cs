using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Alnotor.Core.Rfid.Helpers
{
  public static class IOHelper
  {
    /// <summary>
    /// Даёт всем пользователям полный доступ к файлу или папке (только в Windows; в других системах
    /// права не меняются)
    /// </summary>
    public static void GrantAccess(string path)
    {
      if (System.Environment.OSVersion.Platform != PlatformID.Win32NT)
        return;
      var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
      if (Directory.Exists(path))
      {
        var security = Directory.GetAccessControl(path);
        security.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl,
          InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
        Directory.SetAccessControl(path, security);
      }
      else if (File.Exists(path))
      {
        var security = File.GetAccessControl(path);
        security.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, AccessControlType.Allow));
        File.SetAccessControl(path, security);
      }
    }
  }
}
