namespace Alnotor.Licensing
{
    /// <summary>
    /// Внешняя система, для которой проверяется лицензия
    /// </summary>
    public class LicenseExternalSystem
    {
        public string Type { get; set; }

        public bool RemoteCallsEnabled { get; set; }
    }
}
