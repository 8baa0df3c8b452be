/*
 * Plain mutable counters and lengths, kept per key in CloudLiteSettings.DeviceTableSizes; nothing
 * here updates them.
 */
namespace Alnotor.Connectivity.CloudLite
{
  public class DeviceTablesSizes
  {
    public long TableBaseZipLength { get; set; }

    public int TableUpdatesCount { get; set; }

    public long TableUpdatesSumLength { get; set; }

    public int TableZipCounter { get; set; }
  }
}
