namespace Alnotor.Infrastructure.Forms
{
    /// <summary>
    /// Platform update as the update server reports it.
    /// </summary>
    public class UpdatePlatformInfo
    {
        /// <summary>
        /// The server offers a newer platform than the installed one.
        /// </summary>
        public bool CanUpgrade { get; set; }
    }

    /// <summary>
    /// Platform update with the description of the offered version.
    /// </summary>
    public class UpdateInfo : UpdatePlatformInfo
    {
        public CheckUpdate.SoftwareVersionDescription UpdDescr { get; set; }
    }
}
