// Stand-in for the handheld's decoder SDK HSM.Embedded.Decoding. The device's symbology settings are kept once per
// process (DeviceSettings); DecodeAssembly.SetDecoderProperty and SymbologyConfigurator read and write them. The
// decoder reads the label given to it with DecodeAssembly.Present(message, codeId): while a scan is triggered
// (ScanBarcode) and the label's symbology is enabled, DecodeEvent reports it with DECODE_SUCCESS; otherwise the label
// stays until the next trigger. CancelScanBarcode of a pending scan reports DECODE_E_CANCEL. An EXM settings file is
// read as lines "Symbology=0|1" (Symbology names of SymbologyConfigurator.Symbologies).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace HSM.Embedded.Decoding
{
    public enum ExmDecodeSection
    {
        BARCODE,
    }

    internal static class DeviceSettings
    {
        internal static readonly Dictionary<SymbologyConfigurator.Symbologies, bool> Enabled = new Dictionary<SymbologyConfigurator.Symbologies, bool>();

        internal static bool IsEnabled(SymbologyConfigurator.Symbologies symbology)
        {
            lock (Enabled)
            {
                bool value;
                return Enabled.TryGetValue(symbology, out value) && value;
            }
        }

        internal static void Set(SymbologyConfigurator.Symbologies symbology, bool value)
        {
            lock (Enabled) Enabled[symbology] = value;
        }
    }

    public class SymbologyConfigurator
    {
        public enum Symbologies
        {
            AztecCode = 0, Codabar, Code11, Code128, Code39, Code49, Code93, Composite, DataMatrix, EAN8,
            EAN13 = 10, Interleaved2of5, MaxiCode, MicroPDF, OCR, PDF417, USCodePostNET, QrCode, RSS, UpcA,
            UpcE = 20, UpcE1, ISBT, RoyalMail, CanadaPost, AustralianPost, IATA2Of5, Codablock, JapanesePost, USCodePlanet,
            DutchPost = 30, MSI, TLC39, Trioptic, Code32, Standard2Of5, Matrix2Of5, Plessey, ChinaPost, KoreanPost,
            Telepen = 40, Code16K, Posicode, CouponCode, USPS4CB, IDTag, LabelCode, EAN128, HanXin, GridMatrix,
            USPostals = 51,
            ENABLE_SYMBOLOGY_ALL = 100,
        }

        /// <summary>Symbology identifiers sent with each decoded label.</summary>
        public enum CodeID
        {
            AZTEC = 'z', CODABAR = 'a', CODE11 = 'h', CODE128 = 'j', CODE39 = 'b', CODE49 = 'l', CODE93 = 'i',
            COMPOSITE = 'y', DATAMATRIX = 'w', EAN8 = 'D', EAN13 = 'd', I2OF5 = 'e', MAXICODE = 'x', MICROPDF = 'R',
            OCR = 'O', PDF417 = 'r', US_POSTNET = 'P', QRCODE = 's', UPCA = 'c', UPCE = 'E', ROYAL_POST = 'B',
            CANADIAN_POST = 'C', AUSTRALIA_POST = 'A', CODABLOCK = 'q', JAPAN_POST = 'J', US_PLANET = 'L',
            DUTCH_POST = 'K', MSI = 'g', TLC39 = 'T', TRIOPTIC = '=', CODE32 = '<', D2OF5 = 'f', MATRIX_M2OF5 = 'm',
            PLESSEY = 'n', CHINA_POST = 'Q', KOREA_POST = '?', TELEPEN = 't', CODE16K = 'o', POSICODE = 'W',
            EAN128 = 'I', HANXIN = 'H', USPS4CB = 'M',
        }

        public enum SetupTypes
        {
            CAPTURE_SETTINGS,
        }

        private bool _enabled;

        public SymbologyConfigurator(Symbologies symbology)
        {
            Symbology = symbology;
        }

        public Symbologies Symbology { get; private set; }

        public void ReadConfig(SetupTypes setupType)
        {
            _enabled = DeviceSettings.IsEnabled(Symbology);
        }

        public void WriteConfig()
        {
            DeviceSettings.Set(Symbology, _enabled);
        }

        internal static Symbologies SymbologyOf(CodeID codeId)
        {
            switch (codeId)
            {
                case CodeID.AZTEC: return Symbologies.AztecCode;
                case CodeID.CODABAR: return Symbologies.Codabar;
                case CodeID.CODE11: return Symbologies.Code11;
                case CodeID.CODE128: return Symbologies.Code128;
                case CodeID.CODE39: return Symbologies.Code39;
                case CodeID.CODE49: return Symbologies.Code49;
                case CodeID.CODE93: return Symbologies.Code93;
                case CodeID.COMPOSITE: return Symbologies.Composite;
                case CodeID.DATAMATRIX: return Symbologies.DataMatrix;
                case CodeID.EAN8: return Symbologies.EAN8;
                case CodeID.EAN13: return Symbologies.EAN13;
                case CodeID.I2OF5: return Symbologies.Interleaved2of5;
                case CodeID.MAXICODE: return Symbologies.MaxiCode;
                case CodeID.MICROPDF: return Symbologies.MicroPDF;
                case CodeID.OCR: return Symbologies.OCR;
                case CodeID.PDF417: return Symbologies.PDF417;
                case CodeID.US_POSTNET: return Symbologies.USCodePostNET;
                case CodeID.QRCODE: return Symbologies.QrCode;
                case CodeID.UPCA: return Symbologies.UpcA;
                case CodeID.UPCE: return Symbologies.UpcE;
                case CodeID.ROYAL_POST: return Symbologies.RoyalMail;
                case CodeID.CANADIAN_POST: return Symbologies.CanadaPost;
                case CodeID.AUSTRALIA_POST: return Symbologies.AustralianPost;
                case CodeID.CODABLOCK: return Symbologies.Codablock;
                case CodeID.JAPAN_POST: return Symbologies.JapanesePost;
                case CodeID.US_PLANET: return Symbologies.USCodePlanet;
                case CodeID.DUTCH_POST: return Symbologies.DutchPost;
                case CodeID.MSI: return Symbologies.MSI;
                case CodeID.TLC39: return Symbologies.TLC39;
                case CodeID.TRIOPTIC: return Symbologies.Trioptic;
                case CodeID.CODE32: return Symbologies.Code32;
                case CodeID.D2OF5: return Symbologies.Standard2Of5;
                case CodeID.MATRIX_M2OF5: return Symbologies.Matrix2Of5;
                case CodeID.PLESSEY: return Symbologies.Plessey;
                case CodeID.CHINA_POST: return Symbologies.ChinaPost;
                case CodeID.KOREA_POST: return Symbologies.KoreanPost;
                case CodeID.TELEPEN: return Symbologies.Telepen;
                case CodeID.CODE16K: return Symbologies.Code16K;
                case CodeID.POSICODE: return Symbologies.Posicode;
                case CodeID.EAN128: return Symbologies.EAN128;
                case CodeID.HANXIN: return Symbologies.HanXin;
                case CodeID.USPS4CB: return Symbologies.USPS4CB;
            }
            throw new ArgumentException("unknown code id " + codeId);
        }
    }

    public class DecodeAssembly : IDisposable
    {
        public enum ResultCodes
        {
            DECODE_SUCCESS = 0,
            DECODE_E_CANCEL,
            DECODE_E_NODATA,
            DECODE_E_CHECKSUM,
            DECODE_E_SYSMSGERR,
        }

        public enum MatrixCodes { AztecCode, Composite, DataMatrix, MaxiCode, MicroPDF, PDF417, QRCode, Codablock, HanXin, Postal }
        public enum LinearCodes { Codabar, Code11, Code128, Code39, Code93, Interleaved2_of_5, RSS, ISBT, IATA2_of_5, MSI, TLC39, Trioptic, Code32, Standard2_of_5, Matrix2_of_5, ChinaPost, KoreaPost, Telepen, EAN128 }
        public enum RetailCodes { EAN8, EAN13, UPCA, UPCE0, UPCE1, CouponCode }
        public enum PostalCodes { None = 0, PostNETCode, BritishPost, CanadianPost, AustralianPost, JapanesePostal, PlanetCode, KIXCode, USPS4CB, IDTag, USPostals }
        public enum OCRSetting { OCRA }
        public enum Misc { ENABLE_SYMBOLOGY_ALL }

        public class DecodeEventArgs : EventArgs
        {
            public ResultCodes ResultCode { get; internal set; }
            public Exception Exception { get; internal set; }
            public Exception DecodeException { get; internal set; }
            public string Message { get; internal set; }
            public string CodeId { get; internal set; }
        }

        public delegate void DecodeEventHandler(object sender, DecodeEventArgs e);

        private static readonly Dictionary<Enum, SymbologyConfigurator.Symbologies> properties = new Dictionary<Enum, SymbologyConfigurator.Symbologies>
        {
            { MatrixCodes.AztecCode, SymbologyConfigurator.Symbologies.AztecCode },
            { MatrixCodes.Composite, SymbologyConfigurator.Symbologies.Composite },
            { MatrixCodes.DataMatrix, SymbologyConfigurator.Symbologies.DataMatrix },
            { MatrixCodes.MaxiCode, SymbologyConfigurator.Symbologies.MaxiCode },
            { MatrixCodes.MicroPDF, SymbologyConfigurator.Symbologies.MicroPDF },
            { MatrixCodes.PDF417, SymbologyConfigurator.Symbologies.PDF417 },
            { MatrixCodes.QRCode, SymbologyConfigurator.Symbologies.QrCode },
            { MatrixCodes.Codablock, SymbologyConfigurator.Symbologies.Codablock },
            { MatrixCodes.HanXin, SymbologyConfigurator.Symbologies.HanXin },
            { LinearCodes.Codabar, SymbologyConfigurator.Symbologies.Codabar },
            { LinearCodes.Code11, SymbologyConfigurator.Symbologies.Code11 },
            { LinearCodes.Code128, SymbologyConfigurator.Symbologies.Code128 },
            { LinearCodes.Code39, SymbologyConfigurator.Symbologies.Code39 },
            { LinearCodes.Code93, SymbologyConfigurator.Symbologies.Code93 },
            { LinearCodes.Interleaved2_of_5, SymbologyConfigurator.Symbologies.Interleaved2of5 },
            { LinearCodes.RSS, SymbologyConfigurator.Symbologies.RSS },
            { LinearCodes.ISBT, SymbologyConfigurator.Symbologies.ISBT },
            { LinearCodes.IATA2_of_5, SymbologyConfigurator.Symbologies.IATA2Of5 },
            { LinearCodes.MSI, SymbologyConfigurator.Symbologies.MSI },
            { LinearCodes.TLC39, SymbologyConfigurator.Symbologies.TLC39 },
            { LinearCodes.Trioptic, SymbologyConfigurator.Symbologies.Trioptic },
            { LinearCodes.Code32, SymbologyConfigurator.Symbologies.Code32 },
            { LinearCodes.Standard2_of_5, SymbologyConfigurator.Symbologies.Standard2Of5 },
            { LinearCodes.Matrix2_of_5, SymbologyConfigurator.Symbologies.Matrix2Of5 },
            { LinearCodes.ChinaPost, SymbologyConfigurator.Symbologies.ChinaPost },
            { LinearCodes.KoreaPost, SymbologyConfigurator.Symbologies.KoreanPost },
            { LinearCodes.Telepen, SymbologyConfigurator.Symbologies.Telepen },
            { LinearCodes.EAN128, SymbologyConfigurator.Symbologies.EAN128 },
            { RetailCodes.EAN8, SymbologyConfigurator.Symbologies.EAN8 },
            { RetailCodes.EAN13, SymbologyConfigurator.Symbologies.EAN13 },
            { RetailCodes.UPCA, SymbologyConfigurator.Symbologies.UpcA },
            { RetailCodes.UPCE0, SymbologyConfigurator.Symbologies.UpcE },
            { RetailCodes.UPCE1, SymbologyConfigurator.Symbologies.UpcE1 },
            { RetailCodes.CouponCode, SymbologyConfigurator.Symbologies.CouponCode },
            { OCRSetting.OCRA, SymbologyConfigurator.Symbologies.OCR },
        };

        private static readonly Dictionary<PostalCodes, SymbologyConfigurator.Symbologies> postals = new Dictionary<PostalCodes, SymbologyConfigurator.Symbologies>
        {
            { PostalCodes.PostNETCode, SymbologyConfigurator.Symbologies.USCodePostNET },
            { PostalCodes.BritishPost, SymbologyConfigurator.Symbologies.RoyalMail },
            { PostalCodes.CanadianPost, SymbologyConfigurator.Symbologies.CanadaPost },
            { PostalCodes.AustralianPost, SymbologyConfigurator.Symbologies.AustralianPost },
            { PostalCodes.JapanesePostal, SymbologyConfigurator.Symbologies.JapanesePost },
            { PostalCodes.PlanetCode, SymbologyConfigurator.Symbologies.USCodePlanet },
            { PostalCodes.KIXCode, SymbologyConfigurator.Symbologies.DutchPost },
            { PostalCodes.USPS4CB, SymbologyConfigurator.Symbologies.USPS4CB },
            { PostalCodes.IDTag, SymbologyConfigurator.Symbologies.IDTag },
            { PostalCodes.USPostals, SymbologyConfigurator.Symbologies.USPostals },
        };

        private static DecodeAssembly current;

        private bool connected;
        private bool scanning;
        private string labelMessage;
        private SymbologyConfigurator.CodeID labelCodeId;

        public event DecodeEventHandler DecodeEvent;

        public void Connect()
        {
            connected = true;
            current = this;
        }

        /// <summary>Sets a decoder property: a symbology's enable value (0 = off), the postal code to read, or all.</summary>
        public void SetDecoderProperty(Enum property, int value)
        {
            if (!connected) throw new InvalidOperationException("decoder is not connected");
            if (property.Equals(Misc.ENABLE_SYMBOLOGY_ALL))
            {
                foreach (SymbologyConfigurator.Symbologies s in Enum.GetValues(typeof(SymbologyConfigurator.Symbologies)))
                    DeviceSettings.Set(s, value != 0);
                return;
            }
            if (property.Equals(MatrixCodes.Postal))
            {
                foreach (KeyValuePair<PostalCodes, SymbologyConfigurator.Symbologies> p in postals)
                    DeviceSettings.Set(p.Value, (int)p.Key == value);
                return;
            }
            SymbologyConfigurator.Symbologies symbology;
            if (!properties.TryGetValue(property, out symbology))
                throw new ArgumentException("unsupported decoder property " + property);
            DeviceSettings.Set(symbology, value != 0);
        }

        public void ScanBarcode()
        {
            if (!connected) throw new InvalidOperationException("decoder is not connected");
            bool labelWaiting;
            lock (this)
            {
                scanning = true;
                labelWaiting = labelMessage != null;
            }
            // The label already in front of the decoder is read at once, so a label given right after is not raced.
            if (labelWaiting) Decode();
        }

        public void CancelScanBarcode()
        {
            bool wasScanning;
            lock (this)
            {
                wasScanning = scanning;
                scanning = false;
            }
            if (wasScanning) Raise(new DecodeEventArgs { ResultCode = ResultCodes.DECODE_E_CANCEL });
        }

        /// <summary>Puts a label in front of the connected decoder.</summary>
        public static void Present(string message, SymbologyConfigurator.CodeID codeId)
        {
            DecodeAssembly decoder = current;
            if (decoder == null) throw new InvalidOperationException("no connected decoder");
            lock (decoder)
            {
                decoder.labelMessage = message;
                decoder.labelCodeId = codeId;
            }
            decoder.Decode();
        }

        private void Decode()
        {
            DecodeEventArgs e;
            lock (this)
            {
                if (!scanning || labelMessage == null) return;
                if (!DeviceSettings.IsEnabled(SymbologyConfigurator.SymbologyOf(labelCodeId))) return;
                e = new DecodeEventArgs { ResultCode = ResultCodes.DECODE_SUCCESS, Message = labelMessage, CodeId = ((char)labelCodeId).ToString() };
                labelMessage = null;
                scanning = false;
            }
            Raise(e);
        }

        private void Raise(DecodeEventArgs e)
        {
            DecodeEventHandler handler = DecodeEvent;
            if (handler != null) handler(this, e);
        }

        public void Dispose()
        {
            connected = false;
            scanning = false;
            if (current == this) current = null;
        }
    }

    /// <summary>Applies the symbology lines of an EXM settings file to a decoder.</summary>
    internal class DecodeConfigurator : IDisposable
    {
        private readonly string[] lines;

        internal DecodeConfigurator(string exmFile)
        {
            lines = File.ReadAllLines(exmFile);
        }

        public void ApplySettings(DecodeAssembly decoder, ExmDecodeSection section)
        {
            foreach (string line in lines)
            {
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                SymbologyConfigurator.Symbologies symbology = (SymbologyConfigurator.Symbologies)Enum.Parse(typeof(SymbologyConfigurator.Symbologies), line.Substring(0, eq).Trim());
                DeviceSettings.Set(symbology, line.Substring(eq + 1).Trim() != "0");
            }
        }

        public void Dispose()
        {
        }
    }
}
