using Alnotor.Infrastructure;

namespace Alnotor.PocketSetup
{
    public enum DynamicLink
    {
        APK,
        Market
    }

    /// <summary>
    /// Download links of the Android client for a database's application.
    /// </summary>
    public class DynamicLinksProvider
    {
        private readonly AppDescription appDescription;

        public DynamicLinksProvider(AppDescription appDescription)
        {
            this.appDescription = appDescription;
        }

        public string this[DynamicLink link]
        {
            get
            {
                if (appDescription == null)
                    return null;
                return link == DynamicLink.APK ? appDescription.ApkUpdateLink : appDescription.AppLink;
            }
        }
    }
}
