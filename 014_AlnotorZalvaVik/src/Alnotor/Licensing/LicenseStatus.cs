namespace Alnotor.Licensing
{
    /// <summary>
    /// Статус лицензии устройства для документа
    /// </summary>
    public enum LicenseStatus
    {
        Granted,
        PermissionDenied
    }
}
