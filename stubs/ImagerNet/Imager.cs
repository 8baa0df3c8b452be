// Stand-in for the handheld's 2D imager SDK ImagerNet.dll. The imager reads the label given to it with
// Imager.Present(data, scanType): when a read is pending (Read) and the label's symbology is enabled the label is
// decoded at once, otherwise it stays in front of the imager until the next Read. Symbologies are switched on and off
// through DECODER (Get/SetSymbology) or each symbology's PARAMS; EAN-13/EAN-8 without XCD lose their check digit.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace ImagerNet
{
    public enum SCAN_DEVICE_TYPE
    {
        SCAPI100a,
        Internal_Photographic,
        Internal_Bingocode,
        Internal_Ccd,
        Internal_Laser2cm,
        Internal_OCR,
        Internal_CCDLong,
        Internal_Laser4cm,
        Internal_Imager2D,
    }

    public struct DECODER_PARAMS
    {
        public bool bEnable;
    }

    public struct DECODER
    {
        public bool bAZTEC;
        public bool bCODABAR;
        public bool bCODE11;
        public bool bCODE128;
        public bool bCODE39;
        public bool bCODE49;
        public bool bCODE93;
        public bool bCOMPOSITE;
        public bool bDATAMATRIX;
        public bool bEAN8;
        public bool bEAN13;
        public bool bOther12;
        public bool bMAXICODE;
        public bool bMICROPDF;
        public bool bOCR;
        public bool bPDF417;
        public bool bPOSTNET;
        public bool bQR;
        public bool bRSS;
        public bool bUPCA;
        public bool bOther21;
        public bool bOther22;
        public bool bOther23;
        public bool bOther24;
        public bool bOther25;
        public bool bOther26;
        public bool bCODABLOCK;
        public bool bOther28;
        public bool bPLANET;
        public bool bOther30;
        public bool bMSI;
        public bool bOther32;
        public bool bOther33;
        public bool bMATRIX25;
        public bool bPLESSEY;
        public bool bCHINAPOST;
        public bool bKOREAPOST;
        public bool bTELEPEN;
        public bool bCODE16K;
        public bool bPOSICODE;
        public bool bOther41;
        public bool bOther42;
        public bool bOther43;
        public bool bOther44;
        public bool bOther45;
        public bool bOther46;
        public bool bOther47;

        public DECODER(bool aAZTEC, bool aCODABAR, bool aCODE11, bool aCODE128, bool aCODE39, bool aCODE49, bool aCODE93, bool aCOMPOSITE, bool aDATAMATRIX, bool aEAN8, bool aEAN13, bool aOther12, bool aMAXICODE, bool aMICROPDF, bool aOCR, bool aPDF417, bool aPOSTNET, bool aQR, bool aRSS, bool aUPCA, bool aOther21, bool aOther22, bool aOther23, bool aOther24, bool aOther25, bool aOther26, bool aCODABLOCK, bool aOther28, bool aPLANET, bool aOther30, bool aMSI, bool aOther32, bool aOther33, bool aMATRIX25, bool aPLESSEY, bool aCHINAPOST, bool aKOREAPOST, bool aTELEPEN, bool aCODE16K, bool aPOSICODE, bool aOther41, bool aOther42, bool aOther43, bool aOther44, bool aOther45, bool aOther46, bool aOther47)
        {
            bAZTEC = aAZTEC;
            bCODABAR = aCODABAR;
            bCODE11 = aCODE11;
            bCODE128 = aCODE128;
            bCODE39 = aCODE39;
            bCODE49 = aCODE49;
            bCODE93 = aCODE93;
            bCOMPOSITE = aCOMPOSITE;
            bDATAMATRIX = aDATAMATRIX;
            bEAN8 = aEAN8;
            bEAN13 = aEAN13;
            bOther12 = aOther12;
            bMAXICODE = aMAXICODE;
            bMICROPDF = aMICROPDF;
            bOCR = aOCR;
            bPDF417 = aPDF417;
            bPOSTNET = aPOSTNET;
            bQR = aQR;
            bRSS = aRSS;
            bUPCA = aUPCA;
            bOther21 = aOther21;
            bOther22 = aOther22;
            bOther23 = aOther23;
            bOther24 = aOther24;
            bOther25 = aOther25;
            bOther26 = aOther26;
            bCODABLOCK = aCODABLOCK;
            bOther28 = aOther28;
            bPLANET = aPLANET;
            bOther30 = aOther30;
            bMSI = aMSI;
            bOther32 = aOther32;
            bOther33 = aOther33;
            bMATRIX25 = aMATRIX25;
            bPLESSEY = aPLESSEY;
            bCHINAPOST = aCHINAPOST;
            bKOREAPOST = aKOREAPOST;
            bTELEPEN = aTELEPEN;
            bCODE16K = aCODE16K;
            bPOSICODE = aPOSICODE;
            bOther41 = aOther41;
            bOther42 = aOther42;
            bOther43 = aOther43;
            bOther44 = aOther44;
            bOther45 = aOther45;
            bOther46 = aOther46;
            bOther47 = aOther47;
        }
    }

    public struct AZTEC_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct CHINAPOST_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct CODABAR_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct CODABLOCK_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct CODE11_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct CODE128_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct CODE16K_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct CODE39_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct CODE49_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct CODE93_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct COMPOSITE_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct DATAMATRIX_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct EAN13_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct EAN8_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct KOREAPOST_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct MATRIX25_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct MAXICODE_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct MICROPDF_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct MSI_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct OCR_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct PDF417_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct PLANET_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct PLESSEY_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct POSICODE_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct POSTNET_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct QR_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct RSS_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct TELEPEN_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public struct UPCA_PARAMS
    {
        public bool bEnable;
        public bool bXCD;
    }

    public class ImagerDataArgs : EventArgs
    {
        public ImagerDataArgs(string scanData, string scanType)
        {
            ScanData = scanData;
            ScanType = scanType;
        }

        public string ScanData { get; private set; }
        public string ScanType { get; private set; }
    }

    public delegate void ImagerDataDelegate(object sender, ImagerDataArgs e);

    public class Imager
    {
        private static readonly Dictionary<string, string> symbologyOfType = new Dictionary<string, string>
        {
            { "PDF-417", "PDF417" }, { "DataMatrix", "DATAMATRIX" }, { "QR Code", "QR" }, { "EAN-13", "EAN13" },
            { "EAN-8", "EAN8" }, { "GS1-128", "CODE128" }, { "Code 128", "CODE128" }, { "Code 39", "CODE39" },
            { "EAN-13 + 5 supplemental", "EAN13" }, { "EAN-13 + 2 Supplemental", "EAN13" }, { "UPC-A", "UPCA" },
            { "Aztec", "AZTEC" }, { "Codabar", "CODABAR" }, { "Code 93", "CODE93" },
        };

        private static Imager current;

        private DECODER decoder;
        private readonly Dictionary<string, bool> xcd = new Dictionary<string, bool>();
        private bool opened;
        private bool reading;
        private string labelData;
        private string labelType;

        public event ImagerDataDelegate ImagerDataEvent;

        public SCAN_DEVICE_TYPE GetDeviceType()
        {
            return SCAN_DEVICE_TYPE.Internal_Imager2D;
        }

        public bool Open()
        {
            opened = true;
            current = this;
            return true;
        }

        public bool Close()
        {
            opened = false;
            reading = false;
            if (current == this) current = null;
            return true;
        }

        public bool UnRegHotKey(int id)
        {
            return true;
        }

        public void SetSymbologyAll()
        {
            object boxed = decoder;
            foreach (FieldInfo fi in typeof(DECODER).GetFields())
                if (!fi.Name.StartsWith("bOther")) fi.SetValue(boxed, true);
            decoder = (DECODER)boxed;
        }

        public void GetSymbology(out DECODER value) { value = decoder; }
        public void SetSymbology(ref DECODER value) { decoder = value; }

        private bool IsEnabled(string symbology)
        {
            return (bool)typeof(DECODER).GetField("b" + symbology).GetValue(decoder);
        }

        private void SetEnabled(string symbology, bool value)
        {
            object boxed = decoder;
            typeof(DECODER).GetField("b" + symbology).SetValue(boxed, value);
            decoder = (DECODER)boxed;
        }

        private bool GetXcd(string symbology)
        {
            bool value;
            return xcd.TryGetValue(symbology, out value) && value;
        }

        public void GetAZTEC(out AZTEC_PARAMS value)
        {
            value = new AZTEC_PARAMS { bEnable = IsEnabled("AZTEC"), bXCD = GetXcd("AZTEC") };
        }

        public void SetAZTEC(ref AZTEC_PARAMS value)
        {
            SetEnabled("AZTEC", value.bEnable);
            xcd["AZTEC"] = value.bXCD;
        }

        public void GetCHINAPOST(out CHINAPOST_PARAMS value)
        {
            value = new CHINAPOST_PARAMS { bEnable = IsEnabled("CHINAPOST"), bXCD = GetXcd("CHINAPOST") };
        }

        public void SetCHINAPOST(ref CHINAPOST_PARAMS value)
        {
            SetEnabled("CHINAPOST", value.bEnable);
            xcd["CHINAPOST"] = value.bXCD;
        }

        public void GetCODABAR(out CODABAR_PARAMS value)
        {
            value = new CODABAR_PARAMS { bEnable = IsEnabled("CODABAR"), bXCD = GetXcd("CODABAR") };
        }

        public void SetCODABAR(ref CODABAR_PARAMS value)
        {
            SetEnabled("CODABAR", value.bEnable);
            xcd["CODABAR"] = value.bXCD;
        }

        public void GetCODABLOCK(out CODABLOCK_PARAMS value)
        {
            value = new CODABLOCK_PARAMS { bEnable = IsEnabled("CODABLOCK"), bXCD = GetXcd("CODABLOCK") };
        }

        public void SetCODABLOCK(ref CODABLOCK_PARAMS value)
        {
            SetEnabled("CODABLOCK", value.bEnable);
            xcd["CODABLOCK"] = value.bXCD;
        }

        public void GetCODE11(out CODE11_PARAMS value)
        {
            value = new CODE11_PARAMS { bEnable = IsEnabled("CODE11"), bXCD = GetXcd("CODE11") };
        }

        public void SetCODE11(ref CODE11_PARAMS value)
        {
            SetEnabled("CODE11", value.bEnable);
            xcd["CODE11"] = value.bXCD;
        }

        public void GetCODE128(out CODE128_PARAMS value)
        {
            value = new CODE128_PARAMS { bEnable = IsEnabled("CODE128"), bXCD = GetXcd("CODE128") };
        }

        public void SetCODE128(ref CODE128_PARAMS value)
        {
            SetEnabled("CODE128", value.bEnable);
            xcd["CODE128"] = value.bXCD;
        }

        public void GetCODE16K(out CODE16K_PARAMS value)
        {
            value = new CODE16K_PARAMS { bEnable = IsEnabled("CODE16K"), bXCD = GetXcd("CODE16K") };
        }

        public void SetCODE16K(ref CODE16K_PARAMS value)
        {
            SetEnabled("CODE16K", value.bEnable);
            xcd["CODE16K"] = value.bXCD;
        }

        public void GetCODE39(out CODE39_PARAMS value)
        {
            value = new CODE39_PARAMS { bEnable = IsEnabled("CODE39"), bXCD = GetXcd("CODE39") };
        }

        public void SetCODE39(ref CODE39_PARAMS value)
        {
            SetEnabled("CODE39", value.bEnable);
            xcd["CODE39"] = value.bXCD;
        }

        public void GetCODE49(out CODE49_PARAMS value)
        {
            value = new CODE49_PARAMS { bEnable = IsEnabled("CODE49"), bXCD = GetXcd("CODE49") };
        }

        public void SetCODE49(ref CODE49_PARAMS value)
        {
            SetEnabled("CODE49", value.bEnable);
            xcd["CODE49"] = value.bXCD;
        }

        public void GetCODE93(out CODE93_PARAMS value)
        {
            value = new CODE93_PARAMS { bEnable = IsEnabled("CODE93"), bXCD = GetXcd("CODE93") };
        }

        public void SetCODE93(ref CODE93_PARAMS value)
        {
            SetEnabled("CODE93", value.bEnable);
            xcd["CODE93"] = value.bXCD;
        }

        public void GetCOMPOSITE(out COMPOSITE_PARAMS value)
        {
            value = new COMPOSITE_PARAMS { bEnable = IsEnabled("COMPOSITE"), bXCD = GetXcd("COMPOSITE") };
        }

        public void SetCOMPOSITE(ref COMPOSITE_PARAMS value)
        {
            SetEnabled("COMPOSITE", value.bEnable);
            xcd["COMPOSITE"] = value.bXCD;
        }

        public void GetDATAMATRIX(out DATAMATRIX_PARAMS value)
        {
            value = new DATAMATRIX_PARAMS { bEnable = IsEnabled("DATAMATRIX"), bXCD = GetXcd("DATAMATRIX") };
        }

        public void SetDATAMATRIX(ref DATAMATRIX_PARAMS value)
        {
            SetEnabled("DATAMATRIX", value.bEnable);
            xcd["DATAMATRIX"] = value.bXCD;
        }

        public void GetEAN13(out EAN13_PARAMS value)
        {
            value = new EAN13_PARAMS { bEnable = IsEnabled("EAN13"), bXCD = GetXcd("EAN13") };
        }

        public void SetEAN13(ref EAN13_PARAMS value)
        {
            SetEnabled("EAN13", value.bEnable);
            xcd["EAN13"] = value.bXCD;
        }

        public void GetEAN8(out EAN8_PARAMS value)
        {
            value = new EAN8_PARAMS { bEnable = IsEnabled("EAN8"), bXCD = GetXcd("EAN8") };
        }

        public void SetEAN8(ref EAN8_PARAMS value)
        {
            SetEnabled("EAN8", value.bEnable);
            xcd["EAN8"] = value.bXCD;
        }

        public void GetKOREAPOST(out KOREAPOST_PARAMS value)
        {
            value = new KOREAPOST_PARAMS { bEnable = IsEnabled("KOREAPOST"), bXCD = GetXcd("KOREAPOST") };
        }

        public void SetKOREAPOST(ref KOREAPOST_PARAMS value)
        {
            SetEnabled("KOREAPOST", value.bEnable);
            xcd["KOREAPOST"] = value.bXCD;
        }

        public void GetMATRIX25(out MATRIX25_PARAMS value)
        {
            value = new MATRIX25_PARAMS { bEnable = IsEnabled("MATRIX25"), bXCD = GetXcd("MATRIX25") };
        }

        public void SetMATRIX25(ref MATRIX25_PARAMS value)
        {
            SetEnabled("MATRIX25", value.bEnable);
            xcd["MATRIX25"] = value.bXCD;
        }

        public void GetMAXICODE(out MAXICODE_PARAMS value)
        {
            value = new MAXICODE_PARAMS { bEnable = IsEnabled("MAXICODE"), bXCD = GetXcd("MAXICODE") };
        }

        public void SetMAXICODE(ref MAXICODE_PARAMS value)
        {
            SetEnabled("MAXICODE", value.bEnable);
            xcd["MAXICODE"] = value.bXCD;
        }

        public void GetMICROPDF(out MICROPDF_PARAMS value)
        {
            value = new MICROPDF_PARAMS { bEnable = IsEnabled("MICROPDF"), bXCD = GetXcd("MICROPDF") };
        }

        public void SetMICROPDF(ref MICROPDF_PARAMS value)
        {
            SetEnabled("MICROPDF", value.bEnable);
            xcd["MICROPDF"] = value.bXCD;
        }

        public void GetMSI(out MSI_PARAMS value)
        {
            value = new MSI_PARAMS { bEnable = IsEnabled("MSI"), bXCD = GetXcd("MSI") };
        }

        public void SetMSI(ref MSI_PARAMS value)
        {
            SetEnabled("MSI", value.bEnable);
            xcd["MSI"] = value.bXCD;
        }

        public void GetOCR(out OCR_PARAMS value)
        {
            value = new OCR_PARAMS { bEnable = IsEnabled("OCR"), bXCD = GetXcd("OCR") };
        }

        public void SetOCR(ref OCR_PARAMS value)
        {
            SetEnabled("OCR", value.bEnable);
            xcd["OCR"] = value.bXCD;
        }

        public void GetPDF417(out PDF417_PARAMS value)
        {
            value = new PDF417_PARAMS { bEnable = IsEnabled("PDF417"), bXCD = GetXcd("PDF417") };
        }

        public void SetPDF417(ref PDF417_PARAMS value)
        {
            SetEnabled("PDF417", value.bEnable);
            xcd["PDF417"] = value.bXCD;
        }

        public void GetPLANET(out PLANET_PARAMS value)
        {
            value = new PLANET_PARAMS { bEnable = IsEnabled("PLANET"), bXCD = GetXcd("PLANET") };
        }

        public void SetPLANET(ref PLANET_PARAMS value)
        {
            SetEnabled("PLANET", value.bEnable);
            xcd["PLANET"] = value.bXCD;
        }

        public void GetPLESSEY(out PLESSEY_PARAMS value)
        {
            value = new PLESSEY_PARAMS { bEnable = IsEnabled("PLESSEY"), bXCD = GetXcd("PLESSEY") };
        }

        public void SetPLESSEY(ref PLESSEY_PARAMS value)
        {
            SetEnabled("PLESSEY", value.bEnable);
            xcd["PLESSEY"] = value.bXCD;
        }

        public void GetPOSICODE(out POSICODE_PARAMS value)
        {
            value = new POSICODE_PARAMS { bEnable = IsEnabled("POSICODE"), bXCD = GetXcd("POSICODE") };
        }

        public void SetPOSICODE(ref POSICODE_PARAMS value)
        {
            SetEnabled("POSICODE", value.bEnable);
            xcd["POSICODE"] = value.bXCD;
        }

        public void GetPOSTNET(out POSTNET_PARAMS value)
        {
            value = new POSTNET_PARAMS { bEnable = IsEnabled("POSTNET"), bXCD = GetXcd("POSTNET") };
        }

        public void SetPOSTNET(ref POSTNET_PARAMS value)
        {
            SetEnabled("POSTNET", value.bEnable);
            xcd["POSTNET"] = value.bXCD;
        }

        public void GetQR(out QR_PARAMS value)
        {
            value = new QR_PARAMS { bEnable = IsEnabled("QR"), bXCD = GetXcd("QR") };
        }

        public void SetQR(ref QR_PARAMS value)
        {
            SetEnabled("QR", value.bEnable);
            xcd["QR"] = value.bXCD;
        }

        public void GetRSS(out RSS_PARAMS value)
        {
            value = new RSS_PARAMS { bEnable = IsEnabled("RSS"), bXCD = GetXcd("RSS") };
        }

        public void SetRSS(ref RSS_PARAMS value)
        {
            SetEnabled("RSS", value.bEnable);
            xcd["RSS"] = value.bXCD;
        }

        public void GetTELEPEN(out TELEPEN_PARAMS value)
        {
            value = new TELEPEN_PARAMS { bEnable = IsEnabled("TELEPEN"), bXCD = GetXcd("TELEPEN") };
        }

        public void SetTELEPEN(ref TELEPEN_PARAMS value)
        {
            SetEnabled("TELEPEN", value.bEnable);
            xcd["TELEPEN"] = value.bXCD;
        }

        public void GetUPCA(out UPCA_PARAMS value)
        {
            value = new UPCA_PARAMS { bEnable = IsEnabled("UPCA"), bXCD = GetXcd("UPCA") };
        }

        public void SetUPCA(ref UPCA_PARAMS value)
        {
            SetEnabled("UPCA", value.bEnable);
            xcd["UPCA"] = value.bXCD;
        }

        public bool Read()
        {
            if (!opened) return false;
            lock (this)
            {
                reading = true;
                if (labelData != null) ThreadPool.QueueUserWorkItem(delegate { Decode(); });
            }
            return true;
        }

        public bool ReadCancel()
        {
            lock (this) reading = false;
            return true;
        }

        /// <summary>Puts a label in front of the open imager.</summary>
        public static void Present(string data, string scanType)
        {
            Imager imager = current;
            if (imager == null) throw new InvalidOperationException("no open imager");
            lock (imager)
            {
                imager.labelData = data;
                imager.labelType = scanType;
            }
            imager.Decode();
        }

        private void Decode()
        {
            string data, type;
            lock (this)
            {
                if (!reading || labelData == null) return;
                data = labelData;
                type = labelType;
                string symbology;
                if (symbologyOfType.TryGetValue(type, out symbology))
                {
                    if (!IsEnabled(symbology)) return;
                    if ((symbology == "EAN13" || symbology == "EAN8") && !GetXcd(symbology) && data.Length > 1)
                        data = data.Substring(0, data.Length - 1);
                }
                labelData = null;
                reading = false;
            }
            ImagerDataDelegate handler = ImagerDataEvent;
            if (handler != null) handler(this, new ImagerDataArgs(data, type));
        }
    }
}
