/*
 * Builds a snapshot of an AppInstance for the API. It copies the instance's identifying fields and
 * converts its description through AppDescriptionWrapper. It adds platform and configuration
 * versions taken from static sources, and connection strings plus a QR connection string taken
 * from the instance's ConnectionBarcode.
 */
using System;
using Alnotor.Infrastructure;
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik.API.V1
{
  public class AppInstanceWrapper
  {

    public AppInstanceWrapper()
    {
    }

    /// <summary>
    /// The instance and its ConnectionBarcode are dereferenced with no null check, so both must be
    /// non-null.
    /// </summary>
    public AppInstanceWrapper(AppInstance instance)
    {
      this.Id = instance.Id;
      this.Name = instance.Name;
      this.Folder = instance.Folder;
      this.AppId = instance.AppId;
      this.App = instance.App;
      this.AppName = instance.AppName;
      this.Comment = instance.Comment;
      // These two versions come from PlatformComponents and Warehouse.Environment, not from the
      // instance.
      this.ServerVersion = PlatformComponents.GetMsiPlatformVersion(false).ToString();
      this.ConfigurationVersion = Alnotor.Warehouse.Environment.Version.ToString();
      this.AllConnectionStrings = instance.ConnectionBarcode.GetAllConnectionStrings();
      // If GetAppDescription returns null, this still yields an AppDescriptionWrapper with every
      // property at its default.
      this.AppDescription = new AppDescriptionWrapper(instance.GetAppDescription());
      this.AppInstanceSettings = instance.GetSettings();
      this.ConnectionQRCode = instance.ConnectionBarcode.GetQRConnectionString(true);
    }

    public string Id { get; set; }

    public string Name { get; set; }

    public string Folder { get; set; }

    public string AppId { get; set; }

    public App App { get; set; }

    public string AppName { get; set; }

    public string Comment { get; set; }

    public string ServerVersion { get; set; }

    public string ConfigurationVersion { get; set; }

    public string[] AllConnectionStrings { get; set; }

    public string ConnectionQRCode { get; set; }

    public AppDescriptionWrapper AppDescription { get; set; }

    public AppInstanceSettings AppInstanceSettings { get; set; }

  }
}
