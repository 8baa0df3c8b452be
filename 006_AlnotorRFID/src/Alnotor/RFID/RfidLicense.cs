namespace Alnotor.RFID
{
    /// <summary>
    /// Licence of the RFID component: further folders where its licence files are looked for.
    /// </summary>
    public static class RfidLicense
    {
        public static string[] AdditionalLicensePathes { get; set; }
    }
}
