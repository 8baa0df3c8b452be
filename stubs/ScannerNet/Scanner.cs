// Stand-in for the handheld's 1D scanner SDK ScannerNet.dll. The scanner reads the label given to it with
// Scanner.Present(data, scanType): when a read is pending (Read) the label is decoded at once, otherwise it stays in
// front of the scanner until the next Read. EAN-13 without XCD loses its check digit, as on the device.
using System;
using System.Threading;

namespace ScannerNet
{
    public struct EAN13_PARAMS
    {
        public bool bEnable;
        public bool bBOOKLAND;
        public bool bXCD;
    }

    public struct CODE25_PARAMS
    {
        public bool bEnable;
        public bool bITF14;
        public bool bXCD;
    }

    public class ScannerDataArgs : EventArgs
    {
        public ScannerDataArgs(string scanData, string scanType)
        {
            ScanData = scanData;
            ScanType = scanType;
        }

        public string ScanData { get; private set; }
        public string ScanType { get; private set; }
    }

    public delegate void ScannerDataDelegate(object sender, ScannerDataArgs e);

    public class Scanner
    {
        private static Scanner current;

        private bool opened;
        private bool reading;
        private string labelData;
        private string labelType;
        private EAN13_PARAMS ean13;
        private CODE25_PARAMS code25;

        public event ScannerDataDelegate ScannerDataEvent;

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

        public void SetSymbologyAll()
        {
            ean13 = new EAN13_PARAMS { bEnable = true, bBOOKLAND = true, bXCD = true };
            code25 = new CODE25_PARAMS { bEnable = true, bITF14 = false, bXCD = true };
        }

        public void GetEAN13(out EAN13_PARAMS param) { param = ean13; }
        public void SetEAN13(ref EAN13_PARAMS param) { ean13 = param; }
        public void GetCODE25(out CODE25_PARAMS param) { param = code25; }
        public void SetCODE25(ref CODE25_PARAMS param) { code25 = param; }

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

        /// <summary>Puts a label in front of the open scanner.</summary>
        public static void Present(string data, string scanType)
        {
            Scanner scanner = current;
            if (scanner == null) throw new InvalidOperationException("no open scanner");
            lock (scanner)
            {
                scanner.labelData = data;
                scanner.labelType = scanType;
            }
            scanner.Decode();
        }

        private void Decode()
        {
            string data, type;
            lock (this)
            {
                if (!reading || labelData == null) return;
                data = labelData;
                type = labelType;
                labelData = null;
                reading = false;
                if (type == "EAN-13" && !ean13.bEnable) return;
                if (type == "EAN-13" && !ean13.bXCD && data.Length > 1) data = data.Substring(0, data.Length - 1);
            }
            ScannerDataDelegate handler = ScannerDataEvent;
            if (handler != null) handler(this, new ScannerDataArgs(data, type));
        }
    }
}
