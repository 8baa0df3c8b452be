
namespace Alnotor.Infrastructure.Forms
{
    public partial class UpdateRequestor
    {
        private const string PLATFORM_PRODUCT = "ZalvaVik";

        /// <summary>
        /// Platform update: the offered version and whether it is newer than the installed platform; null when the
        /// server cannot tell.
        /// </summary>
        public UpdatePlatformInfo GetPlatformUpdate(bool silent)
        {
            var description = GetVersionDescription(PLATFORM_PRODUCT, silent);
            if (description == null)
                return null;
            return new UpdateInfo
            {
                UpdDescr = description,
                CanUpgrade = description.Version > PlatformComponents.GetMsiPlatformVersion(false)
            };
        }
    }
}
