namespace Alnotor.Connectivity.CloudLite.Models
{
    /// <summary>
    /// Устройство в сервисе обмена
    /// </summary>
    public class DeviceInfo
    {
        public string DeviceId { get; set; }

        public bool IsNew { get; set; }

        public DeviceStatus Status { get; set; }

        public string Pincode { get; set; }
    }

    public enum DeviceStatus
    {
        Registered,
        PartiallyRegistered
    }

    /// <summary>
    /// Вид файла резервной копии
    /// </summary>
    public enum ContentTypeEnum
    {
        Document,
        License
    }

    /// <summary>
    /// Состояние операции с файлом от устройства
    /// </summary>
    public enum FileOperationStatusType
    {
        Uploaded,
        Processed
    }

    /// <summary>
    /// Открытый ключ устройства и сеансовый ключ
    /// </summary>
    public class KeyInfo
    {
        public string PublicKey { get; set; }

        public string SessionKey { get; set; }

        public byte[] Enc { get; set; }
    }

    /// <summary>
    /// База, которую сервер регистрирует в сервисе
    /// </summary>
    public class AppInfo
    {
        public string AppId { get; set; }

        public string DatabaseName { get; set; }

        public string DatabaseId { get; set; }
    }
}
