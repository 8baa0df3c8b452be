/*
 * Turns an AppDescription into a plain object with settable properties. The constructor copies
 * identifiers, flags, links and the comment as they are, and turns each version value into text
 * with ToString. A null source leaves the object exactly as the parameterless constructor would:
 * null strings and false flags.
 */
using Alnotor.Infrastructure;

namespace Alnotor.ZalvaVik.API.V1
{
  public class AppDescriptionWrapper
  {
    public AppDescriptionWrapper()
    {
    }

    public AppDescriptionWrapper(AppDescription instance)
    {
      // Returning early on null lets callers pass a possibly missing description and still get an
      // object rather than an exception.
      if (instance == null)
      {
        return;
      }

      this.AppId = instance.AppId;
      this.AppName = instance.AppName;
      this.DesktopReqPayment = instance.DesktopReqPayment;
      this.ConfigId = instance.ConfigId;

      this.ServerModeSupported = instance.ServerModeSupported;
      this.OnlineCallsSupported = instance.OnlineCallsSupported;
      this.BatchModeSupported = instance.BatchModeSupported;
      this.AppLink = instance.AppLink;
      this.AppSupportLink = instance.AppSupportLink;
      this.AboutLicLink = instance.AboutLicLink;
      this.AppVersionsLink = instance.AppVersionsLink;
      this.Comment = instance.Comment;

      // The null-conditional operator keeps a missing version as null instead of throwing; a
      // present version becomes its ToString text, so all seven version properties are strings.
      this.AppVersion = instance.AppVersion?.ToString();
      this.ClientVersion = instance.ClientVersion?.ToString();
      this.PanelVersion = instance.PanelVersion?.ToString();
      this.MainServerVersion = instance.MainServerVersion?.ToString();
      this.AppServerVersion = instance.AppServerVersion?.ToString();
      this.MinPlatformVersion = instance.MinPlatformVersion?.ToString();
      this.MinPlatform35Version = instance.MinPlatform35Version?.ToString();
    }

    public string AppId { get; set; }
    public string AppName { get; set; }
    public bool DesktopReqPayment { get; set; }
    public string ConfigId { get; set; }

    public bool ServerModeSupported { get; set; }
    public bool OnlineCallsSupported { get; set; }
    public bool BatchModeSupported { get; set; } 
    public string AppLink { get; set; }
    public string AppSupportLink { get; set; }
    public string AboutLicLink { get; set; }
    public string AppVersionsLink { get; set; }
    public string Comment { get; set; }
    public string AppVersion { get; set; }
    public string ClientVersion { get; set; }
    public string PanelVersion { get; set; }
    public string MainServerVersion { get; set; }
    public string AppServerVersion { get; set; }
    public string MinPlatformVersion { get; set; }
    public string MinPlatform35Version { get; set; }
  }
}
