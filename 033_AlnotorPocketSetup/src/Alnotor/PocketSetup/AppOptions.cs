using System;
using Alnotor.Infrastructure;

namespace Alnotor.PocketSetup
{
    /// <summary>
    /// The kind of application a database belongs to, read from its description (AppId), and the
    /// Android client variant that goes with it.
    /// </summary>
    public static class AppOptions
    {
        private static bool Is(AppDescription appDescription, string kind)
        {
            return appDescription != null && appDescription.AppId != null
                && appDescription.AppId.IndexOf(kind, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static bool IsZalvaVik(AppDescription appDescription) { return appDescription == null || string.IsNullOrEmpty(appDescription.AppId) || Is(appDescription, "ZalvaVik"); }
        public static bool IsWareHouse(AppDescription appDescription) { return Is(appDescription, "WareHouse"); }
        public static bool IsKirovka(AppDescription appDescription) { return Is(appDescription, "Kirovka"); }
        public static bool IsRetail(AppDescription appDescription) { return Is(appDescription, "Retail"); }
        public static bool IsEgais3(AppDescription appDescription) { return Is(appDescription, "Egais3"); }
        public static bool IsExpress(AppDescription appDescription) { return Is(appDescription, "Express"); }
        public static bool IsPriceCheck(AppDescription appDescription) { return Is(appDescription, "PriceCheck"); }
        public static bool IsMDLPTSD(AppDescription appDescription) { return Is(appDescription, "MDLPTSD"); }
        public static bool IsMDLPRA(AppDescription appDescription) { return Is(appDescription, "MDLPRA"); }

        /// <summary>
        /// The variant part of the client's update path: "" for the base client.
        /// </summary>
        public static string GetAndroidClientVariant(AppDescription appDescription)
        {
            if (IsZalvaVik(appDescription)) return "";
            if (IsWareHouse(appDescription)) return "WH";
            if (IsKirovka(appDescription)) return "Kirovka";
            if (IsRetail(appDescription)) return "Retail";
            if (IsEgais3(appDescription)) return "Egais3";
            if (IsExpress(appDescription)) return "Express";
            if (IsPriceCheck(appDescription)) return "PriceCheck";
            if (IsMDLPTSD(appDescription) || IsMDLPRA(appDescription)) return "mdlp";
            return "";
        }
    }
}
