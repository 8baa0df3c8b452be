using System;

namespace Alnotor.Connectivity.CloudLite.Models.Response
{
    public class PingResponse
    {
        public string Version { get; set; }

        public int RecommendedDelayMilliseconds { get; set; }
    }

    /// <summary>
    /// Токены зарегистрированного сервера
    /// </summary>
    public class ServerInfo
    {
        public string ClientToken { get; set; }

        public string ServerToken { get; set; }

        public string ServerLogin { get; set; }
    }

    /// <summary>
    /// Файл в папке устройства в сервисе
    /// </summary>
    public class ContentFileInfo
    {
        public string FileName { get; set; }

        public string DownloadPath { get; set; }
    }

    /// <summary>
    /// Состояние отложенного подтверждения регистрации устройства
    /// </summary>
    public class ConfirmationState
    {
    }

    /// <summary>
    /// Резервная копия удалённого документа
    /// </summary>
    public class BackupEntryInfo
    {
        public Guid id { get; set; }

        public string fileName { get; set; }

        public string token { get; set; }

        public string deviceId { get; set; }

        public ContentTypeEnum type { get; set; }

        public string hash { get; set; }

        public DateTime backupTime { get; set; }
    }

    /// <summary>
    /// Метаданные документа резервной копии: свойства типа MetadataElement с именами свойств BackupEntryInfo
    /// </summary>
    public class DocumentMetadata
    {
    }

    public class MetadataElement
    {
        public object Value { get; set; }
    }
}
