using System;

namespace Alnotor.RFID.GS1
{
    /// <summary>
    /// EPCScheme Helper
    /// </summary>
    public static class EPCSchemeHelper
    {
        /// <summary>
        /// Check if Scheme is loseless in URI during encode Binary->TextURI
        /// </summary>
        public static bool NeedAddSerialToURI(EpcScheme scheme)
        {
            switch (scheme)
            {
                case EpcScheme.SSCC:
                case EpcScheme.GIAI:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns standard prefix of Epc Tag URI if supported
        /// </summary>
        public static string GetEPCTagURIPrefix(EpcScheme scheme)
        {
            return GetEPCTagURIPrefix(scheme, 96);
        }

        /// <summary>
        /// Returns standard prefix of Epc Tag URI if supported
        /// </summary>
        public static string GetEPCTagURIPrefix(EpcScheme scheme, int bitLength)
        {
            var result = scheme.ToString().ToLower();

            switch (scheme)
            {
                case EpcScheme.SGTIN:
                case EpcScheme.SSCC:
                case EpcScheme.GRAI:
                case EpcScheme.GIAI:
                case EpcScheme.GDTI:
                    result += "-" + bitLength;
                    break;
            }
            return result;
        }
    }

}
