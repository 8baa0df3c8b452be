// Stand-in for the handheld's scanner SDK Intermec.DataCollection2.dll. The reader opens the port "Internal" (the
// built-in imager); each symbology has its enable settings. The reader reads the label given to it with
// BarcodeReader.Present(data, symbologyName) while ScannerEnable is on and the label's symbology is enabled (the
// symbology of a label is named by its CSymbology class, e.g. "CODE_128" or "Code128"), and raises BarcodeRead; with PostRead off
// the read is not reported.
using System;
using System.Collections.Generic;
using System.Text;

namespace Intermec.DataCollection2
{
    public class CSymbologyOptions
    {
        public enum ESymbologyIdentifier
        {
            SymbologyIdentifierDontUse = 0,
            SymbologyIdentifierUse = 1,
        }

        public ESymbologyIdentifier SymbologyIdentifier { get; set; }
    }

    public class CSymbology
    {
        public class CAustralianPost
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CAztec
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CBpo
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CCanadaPost
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CCodabar
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CCodablockA
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CCode11
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CCode128
        {
            public enum EEnableCode128
            {
                EnableCode128Disable = 0,
                EnableCode128Enable = 1,
            }

            public EEnableCode128 EnableCode128 { get; set; }

            public enum EEnableGs1With128
            {
                EnableGs1With128Disable = 0,
                EnableGs1With128Enable = 1,
            }

            public EEnableGs1With128 EnableGs1With128 { get; set; }

            public enum EEnableIsbt128
            {
                Disable = 0,
                Enable = 1,
            }

            public EEnableIsbt128 EnableIsbt128 { get; set; }

            internal bool IsEnabled()
            {
                return (int)EnableCode128 != 0 || (int)EnableGs1With128 != 0 || (int)EnableIsbt128 != 0;
            }

            internal void DisableAll()
            {
                EnableCode128 = 0;
                EnableGs1With128 = 0;
                EnableIsbt128 = 0;
            }
        }

        public class CCode39
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CCode93
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CGs1Composite
        {
            public enum EEnableGs1CompositeAb
            {
                EnableGs1CompositeAbDisable = 0,
                EnableGs1CompositeAbEnable = 1,
            }

            public EEnableGs1CompositeAb EnableGs1CompositeAb { get; set; }

            public enum EEnableGs1CompositeC
            {
                EnableGs1CompositeCDisable = 0,
                EnableGs1CompositeCEnable = 1,
            }

            public EEnableGs1CompositeC EnableGs1CompositeC { get; set; }

            internal bool IsEnabled()
            {
                return (int)EnableGs1CompositeAb != 0 || (int)EnableGs1CompositeC != 0;
            }

            internal void DisableAll()
            {
                EnableGs1CompositeAb = 0;
                EnableGs1CompositeC = 0;
            }
        }

        public class CDatamatrix
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CDutchPost
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CEanUpc
        {
            public enum EEnableEan13
            {
                EnableEan13Disable = 0,
                EnableEan13Enable = 1,
            }

            public EEnableEan13 EnableEan13 { get; set; }

            public enum EEnableEan8
            {
                EnableEan8Disable = 0,
                EnableEan8Enable = 1,
            }

            public EEnableEan8 EnableEan8 { get; set; }

            public enum EEnableUpca
            {
                EnableUpcaDisable = 0,
                EnableUpcaEnable = 1,
            }

            public EEnableUpca EnableUpca { get; set; }

            public enum EEnableUpce
            {
                EnableUpceDisable = 0,
                EnableUpceEnable = 1,
            }

            public EEnableUpce EnableUpce { get; set; }

            public enum EEnableUpce1
            {
                EnableUpce1Disable = 0,
                EnableUpce1Enable = 1,
            }

            public EEnableUpce1 EnableUpce1 { get; set; }

            internal bool IsEnabled()
            {
                return (int)EnableEan13 != 0 || (int)EnableEan8 != 0 || (int)EnableUpca != 0 || (int)EnableUpce != 0 || (int)EnableUpce1 != 0;
            }

            internal void DisableAll()
            {
                EnableEan13 = 0;
                EnableEan8 = 0;
                EnableUpca = 0;
                EnableUpce = 0;
                EnableUpce1 = 0;
            }
        }

        public class CGs1DataBarExpanded
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CGs1DataBarLimited
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CGs1DataBarOmniDirectional
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CHanXin
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CInterleaved2Of5
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CJapanPost
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CMatrix2Of5
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CMaxicode
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CMicroPdf417
        {
            public enum EEnableMicroPdf417
            {
                EnableMicroPdf417Disable = 0,
                EnableMicroPdf417Enable = 1,
            }

            public EEnableMicroPdf417 EnableMicroPdf417 { get; set; }

            internal bool IsEnabled()
            {
                return (int)EnableMicroPdf417 != 0;
            }

            internal void DisableAll()
            {
                EnableMicroPdf417 = 0;
            }
        }

        public class CMsi
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CPdf417
        {
            public enum EEnablePdf417
            {
                EnablePdf417Disable = 0,
                EnablePdf417Enable = 1,
            }

            public EEnablePdf417 EnablePdf417 { get; set; }

            internal bool IsEnabled()
            {
                return (int)EnablePdf417 != 0;
            }

            internal void DisableAll()
            {
                EnablePdf417 = 0;
            }
        }

        public class CPlanet
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CPlessey
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CPostnet
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CQrCode
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CStandard2Of5
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CTelepen
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public class CTlc39
        {
            public enum EEnable
            {
                EnableDisable = 0,
                EnableEnable = 1,
            }

            public EEnable Enable { get; set; }

            internal bool IsEnabled()
            {
                return (int)Enable != 0;
            }

            internal void DisableAll()
            {
                Enable = 0;
            }
        }

        public CAustralianPost AustralianPost { get; private set; }
        public CAztec Aztec { get; private set; }
        public CBpo Bpo { get; private set; }
        public CCanadaPost CanadaPost { get; private set; }
        public CCodabar Codabar { get; private set; }
        public CCodablockA CodablockA { get; private set; }
        public CCode11 Code11 { get; private set; }
        public CCode128 Code128 { get; private set; }
        public CCode39 Code39 { get; private set; }
        public CCode93 Code93 { get; private set; }
        public CGs1Composite Gs1Composite { get; private set; }
        public CDatamatrix Datamatrix { get; private set; }
        public CDutchPost DutchPost { get; private set; }
        public CEanUpc EanUpc { get; private set; }
        public CGs1DataBarExpanded Gs1DataBarExpanded { get; private set; }
        public CGs1DataBarLimited Gs1DataBarLimited { get; private set; }
        public CGs1DataBarOmniDirectional Gs1DataBarOmniDirectional { get; private set; }
        public CHanXin HanXin { get; private set; }
        public CInterleaved2Of5 Interleaved2Of5 { get; private set; }
        public CJapanPost JapanPost { get; private set; }
        public CMatrix2Of5 Matrix2Of5 { get; private set; }
        public CMaxicode Maxicode { get; private set; }
        public CMicroPdf417 MicroPdf417 { get; private set; }
        public CMsi Msi { get; private set; }
        public CPdf417 Pdf417 { get; private set; }
        public CPlanet Planet { get; private set; }
        public CPlessey Plessey { get; private set; }
        public CPostnet Postnet { get; private set; }
        public CQrCode QrCode { get; private set; }
        public CStandard2Of5 Standard2Of5 { get; private set; }
        public CTelepen Telepen { get; private set; }
        public CTlc39 Tlc39 { get; private set; }

        internal CSymbology()
        {
            AustralianPost = new CAustralianPost();
            Aztec = new CAztec();
            Bpo = new CBpo();
            CanadaPost = new CCanadaPost();
            Codabar = new CCodabar();
            CodablockA = new CCodablockA();
            Code11 = new CCode11();
            Code128 = new CCode128();
            Code39 = new CCode39();
            Code93 = new CCode93();
            Gs1Composite = new CGs1Composite();
            Datamatrix = new CDatamatrix();
            DutchPost = new CDutchPost();
            EanUpc = new CEanUpc();
            Gs1DataBarExpanded = new CGs1DataBarExpanded();
            Gs1DataBarLimited = new CGs1DataBarLimited();
            Gs1DataBarOmniDirectional = new CGs1DataBarOmniDirectional();
            HanXin = new CHanXin();
            Interleaved2Of5 = new CInterleaved2Of5();
            JapanPost = new CJapanPost();
            Matrix2Of5 = new CMatrix2Of5();
            Maxicode = new CMaxicode();
            MicroPdf417 = new CMicroPdf417();
            Msi = new CMsi();
            Pdf417 = new CPdf417();
            Planet = new CPlanet();
            Plessey = new CPlessey();
            Postnet = new CPostnet();
            QrCode = new CQrCode();
            Standard2Of5 = new CStandard2Of5();
            Telepen = new CTelepen();
            Tlc39 = new CTlc39();
            foreach (object s in All()) EnableAll(s);
        }

        private IEnumerable<object> All()
        {
            return new object[] { AustralianPost, Aztec, Bpo, CanadaPost, Codabar, CodablockA, Code11, Code128, Code39, Code93, Gs1Composite, Datamatrix, DutchPost, EanUpc, Gs1DataBarExpanded, Gs1DataBarLimited, Gs1DataBarOmniDirectional, HanXin, Interleaved2Of5, JapanPost, Matrix2Of5, Maxicode, MicroPdf417, Msi, Pdf417, Planet, Plessey, Postnet, QrCode, Standard2Of5, Telepen, Tlc39 };
        }

        private static void EnableAll(object symbology)
        {
            foreach (System.Reflection.PropertyInfo pi in symbology.GetType().GetProperties())
                pi.SetValue(symbology, Enum.ToObject(pi.PropertyType, 1), null);
        }

        public void DisableAll()
        {
            AustralianPost.DisableAll();
            Aztec.DisableAll();
            Bpo.DisableAll();
            CanadaPost.DisableAll();
            Codabar.DisableAll();
            CodablockA.DisableAll();
            Code11.DisableAll();
            Code128.DisableAll();
            Code39.DisableAll();
            Code93.DisableAll();
            Gs1Composite.DisableAll();
            Datamatrix.DisableAll();
            DutchPost.DisableAll();
            EanUpc.DisableAll();
            Gs1DataBarExpanded.DisableAll();
            Gs1DataBarLimited.DisableAll();
            Gs1DataBarOmniDirectional.DisableAll();
            HanXin.DisableAll();
            Interleaved2Of5.DisableAll();
            JapanPost.DisableAll();
            Matrix2Of5.DisableAll();
            Maxicode.DisableAll();
            MicroPdf417.DisableAll();
            Msi.DisableAll();
            Pdf417.DisableAll();
            Planet.DisableAll();
            Plessey.DisableAll();
            Postnet.DisableAll();
            QrCode.DisableAll();
            Standard2Of5.DisableAll();
            Telepen.DisableAll();
            Tlc39.DisableAll();
        }

        /// <summary>Whether a label of the symbology named by its class (without the leading C; case and '_' ignored) is read.</summary>
        internal bool IsEnabled(string symbologyName)
        {
            switch (symbologyName.Replace("_", "").ToLowerInvariant())
            {
                case "australianpost": return AustralianPost.IsEnabled();
                case "aztec": return Aztec.IsEnabled();
                case "bpo": return Bpo.IsEnabled();
                case "canadapost": return CanadaPost.IsEnabled();
                case "codabar": return Codabar.IsEnabled();
                case "codablocka": return CodablockA.IsEnabled();
                case "code11": return Code11.IsEnabled();
                case "code128": return Code128.IsEnabled();
                case "code39": return Code39.IsEnabled();
                case "code93": return Code93.IsEnabled();
                case "gs1composite": return Gs1Composite.IsEnabled();
                case "datamatrix": return Datamatrix.IsEnabled();
                case "dutchpost": return DutchPost.IsEnabled();
                case "eanupc": return EanUpc.IsEnabled();
                case "gs1databarexpanded": return Gs1DataBarExpanded.IsEnabled();
                case "gs1databarlimited": return Gs1DataBarLimited.IsEnabled();
                case "gs1databaromnidirectional": return Gs1DataBarOmniDirectional.IsEnabled();
                case "hanxin": return HanXin.IsEnabled();
                case "interleaved2of5": return Interleaved2Of5.IsEnabled();
                case "japanpost": return JapanPost.IsEnabled();
                case "matrix2of5": return Matrix2Of5.IsEnabled();
                case "maxicode": return Maxicode.IsEnabled();
                case "micropdf417": return MicroPdf417.IsEnabled();
                case "msi": return Msi.IsEnabled();
                case "pdf417": return Pdf417.IsEnabled();
                case "planet": return Planet.IsEnabled();
                case "plessey": return Plessey.IsEnabled();
                case "postnet": return Postnet.IsEnabled();
                case "qrcode": return QrCode.IsEnabled();
                case "standard2of5": return Standard2Of5.IsEnabled();
                case "telepen": return Telepen.IsEnabled();
                case "tlc39": return Tlc39.IsEnabled();
            }
            return true;
        }
    }

    public class BarcodeReadEventArgs : EventArgs
    {
        public string SymbologyName { get; internal set; }
        public byte[] DataBuffer { get; internal set; }
        public string StrBarcodeData { get; internal set; }
    }

    public delegate void BarcodeReadEventHandler(object sender, BarcodeReadEventArgs bre);

    public class BarcodeReader : IDisposable
    {
        public class PortInfo
        {
            public string PortName { get; internal set; }
            public string PortDeviceType { get; internal set; }
        }

        private static BarcodeReader current;

        private readonly string port;

        public BarcodeReader(object parent, string port, int timeout)
        {
            if (port != "Internal") throw new ArgumentException("no scanner port " + port);
            this.port = port;
            PortInfoArray = new PortInfo[1];
            Symbology = new CSymbology();
            SymbologyOptions = new CSymbologyOptions();
            current = this;
        }

        public bool PostRead { get; set; }
        public bool ScannerEnable { get; set; }
        public PortInfo[] PortInfoArray { get; private set; }
        public CSymbology Symbology { get; private set; }
        public CSymbologyOptions SymbologyOptions { get; private set; }

        public event BarcodeReadEventHandler BarcodeRead;

        /// <summary>Fills the array with the reader's ports.</summary>
        public void GetPortInfo(PortInfo[] ports)
        {
            ports[0] = new PortInfo { PortName = "Internal", PortDeviceType = "EA30" };
        }

        /// <summary>Puts a label in front of the reader; true when the reader read it.</summary>
        public static bool Present(string data, string symbologyName)
        {
            BarcodeReader reader = current;
            if (reader == null || !reader.ScannerEnable || !reader.Symbology.IsEnabled(symbologyName)) return false;
            BarcodeReadEventHandler handler = reader.BarcodeRead;
            if (reader.PostRead && handler != null)
                handler(reader, new BarcodeReadEventArgs { SymbologyName = symbologyName, DataBuffer = Encoding.UTF8.GetBytes(data), StrBarcodeData = data });
            return true;
        }

        public void Dispose()
        {
            ScannerEnable = false;
            if (current == this) current = null;
        }
    }
}
