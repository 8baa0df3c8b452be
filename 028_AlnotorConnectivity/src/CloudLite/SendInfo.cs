/*
 * Describes one item of content from a folder to be sent to a device, with optional metadata and a
 * status of InQueue, Sending or Sent.
 */
namespace Alnotor.Connectivity.CloudLite
{
  public class SendInfo
  {
    public enum EStatus
    {
      InQueue,
      Sending,
      Sent,
    }

    /// <summary>
    /// Status is left at the enum default, which is InQueue as its first member.
    /// </summary>
    public SendInfo()
    {
    }

    public SendInfo(string deviceId, string folder, ContentType type, string metadata = null)
    {
      Folder = folder;
      DeviceId = deviceId;
      ContentType = type;
      Metadata = metadata;
      Status = EStatus.InQueue;
    }

    public string Folder { get; set; }

    public string DeviceId { get; set; }

    public ContentType ContentType { get; set; }

    public string Metadata { get; set; }

    public EStatus Status { get; set; }
  }
}
