/*
 * Value structures exchanged with the scanner library. MCBarCodeType holds one on/off flag per
 * symbology, MCModuleOption holds three integer module settings, and MCReadOption holds four read
 * flags. Each constructor copies its arguments into the fields of the same name, in declaration
 * order. M3Black1DScanner fetches an MCBarCodeType with GetBarCodeType, clears bMC_BOOKLAND and
 * passes it back to SetBarCodeType, so every other flag keeps the driver's value.
 */
namespace SELTAREL
{
    /// <summary>
    /// A default instance has every flag false. The scanner code first reads the driver's current
    /// values into it, then changes one flag.
    /// </summary>
    public struct MCBarCodeType
    {
        // 1D
        public bool bMC_UPCA;
        public bool bMC_UPCA_ADDON;
        public bool bMC_UPCE;
        public bool bMC_EAN13;
        public bool bMC_EAN13_ADDON;
        public bool bMC_BOOKLAND;
        public bool bMC_EAN8;

        public bool bMC_CODE39;
        public bool bMC_CODE32;    //SAP PZN
        public bool bMC_PZN;
        public bool bMC_CODE128;
        public bool bMC_UCCEAN128;  //EAN 128
        public bool bMC_CODE93;
        public bool bMC_CODE35;
        public bool bMC_CODE11;

        public bool bMC_I2OF5;
        public bool bMC_CODE25_ITF14;
        public bool bMC_CODE25_MATRIX;
        public bool bMC_CODE25_DLOGIC;
        public bool bMC_CODE25_INDUSTRY;
        public bool bMC_CODE25_IATA;

        public bool bMC_CODABAR;
        public bool bMC_COUPON;
        public bool bMC_MSI;
        public bool bMC_PLESSEY;

        public bool bMC_GS1;
        public bool bMC_GS1_LIMITED;
        public bool bMC_GS1_EXPANDED;

        /// <summary>
        /// All 28 flags must be supplied, since a C# struct constructor has to assign every field
        /// before it returns.
        /// </summary>
        public MCBarCodeType(bool aMC_UPCA, bool aMC_UPCA_ADDON, bool aMC_UPCE, bool aMC_EAN13, bool aMC_EAN13_ADDON, bool aMC_BOOKLAND, bool aMC_EAN8,
               bool aMC_CODE39, bool aMC_CODE32, bool aMC_PZN, bool aMC_CODE128, bool aMC_UCCEAN128, bool aMC_CODE93, bool aMC_CODE35, bool aMC_CODE11,
               bool aMC_I2OF5, bool aMC_CODE25_ITF14, bool aMC_CODE25_MATRIX, bool aMC_CODE25_DLOGIC, bool aMC_CODE25_INDUSTRY, bool aMC_CODE25_IATA,
               bool aMC_CODABAR, bool aMC_COUPON, bool aMC_MSI, bool aMC_PLESSEY,
               bool aMC_GS1, bool aMC_GS1_LIMITED, bool aMC_GS1_EXPANDED)
        {
            // 1D
            bMC_UPCA = aMC_UPCA;
            bMC_UPCA_ADDON = aMC_UPCA_ADDON;
            bMC_UPCE = aMC_UPCE;
            bMC_EAN13 = aMC_EAN13;
            bMC_EAN13_ADDON = aMC_EAN13_ADDON;
            bMC_BOOKLAND = aMC_BOOKLAND;
            bMC_EAN8 = aMC_EAN8;

            bMC_CODE39 = aMC_CODE39;
            bMC_CODE32 = aMC_CODE32;    //SAP PZN
            bMC_PZN = aMC_PZN;
            bMC_CODE128 = aMC_CODE128;
            bMC_UCCEAN128 = aMC_UCCEAN128;  //EAN 128
            bMC_CODE93 = aMC_CODE93;
            bMC_CODE35 = aMC_CODE35;
            bMC_CODE11 = aMC_CODE11;

            bMC_I2OF5 = aMC_I2OF5;
            bMC_CODE25_ITF14 = aMC_CODE25_ITF14;
            bMC_CODE25_MATRIX = aMC_CODE25_MATRIX;
            bMC_CODE25_DLOGIC = aMC_CODE25_DLOGIC;
            bMC_CODE25_INDUSTRY = aMC_CODE25_INDUSTRY;
            bMC_CODE25_IATA = aMC_CODE25_IATA;

            bMC_CODABAR = aMC_CODABAR;
            bMC_COUPON = aMC_COUPON;
            bMC_MSI = aMC_MSI;
            bMC_PLESSEY = aMC_PLESSEY;


            bMC_GS1 = aMC_GS1;
            bMC_GS1_LIMITED = aMC_GS1_LIMITED;
            bMC_GS1_EXPANDED = aMC_GS1_EXPANDED;
        }
    }

    /// <summary>
    /// Three integer settings held as plain fields; the constructor copies them without any range
    /// check.
    /// </summary>
    public struct MCModuleOption
    {
        public int nMC_TimeOutSec;
        public int nMC_MinLen;
        public int nMC_SecurityLevel;

        public MCModuleOption(int aMC_TimeOutSec, int aMC_MinLen, int aMC_SecurityLevel)
        {
            nMC_TimeOutSec = aMC_TimeOutSec;
            nMC_MinLen = aMC_MinLen;
            nMC_SecurityLevel = aMC_SecurityLevel;
        }
    }

    /// <summary>
    /// Four read flags. new MCReadOption() leaves all of them false, while the constructor sets
    /// each one explicitly.
    /// </summary>
    public struct MCReadOption
    {
        public bool bMC_WIDESCANANGLE;
        public bool bMC_RETURNCHECK;
        public bool bMC_ERRORCHECK;
        public bool bMC_HIGHFILTERMODE;

        public MCReadOption(bool aMC_WIDESCANANGLE, bool aMC_RETURNCHECK, bool aMC_ERRORCHECK, bool aMC_HIGHFILTERMODE)
        {
            bMC_WIDESCANANGLE = aMC_WIDESCANANGLE;
            bMC_RETURNCHECK = aMC_RETURNCHECK;
            bMC_ERRORCHECK = aMC_ERRORCHECK;
            bMC_HIGHFILTERMODE = aMC_HIGHFILTERMODE;
        }
    }
}
