#region

using System;
using System.Text;
using Alnotor.Barcoding;
using Alnotor.Warehouse.Compact;
using Intermec.DataCollection2;
using BarcodeReader = Intermec.DataCollection2.BarcodeReader;
using _BarcodeReader = Intermec.DataCollection2.BarcodeReader;

#endregion

namespace Alnotor.Compact.Core.Intermec.SK3
{
    public class IntermecBarcodeScanner : BarcodeScanner
    {
        private _BarcodeReader barcodeReader;
        private string deviceType = string.Empty;
        private IntermecBarcodeScannerSymbologies symbologiesSettings;
        private bool turnedOff;

        /// <summary>
        ///     Create instance of the scanner and prepares it for work
        /// </summary>
        public IntermecBarcodeScanner()
        {
            try
            {
                // Opens the port named "Internal". ReadPortInfo looks up the same name, so the two
                // must change together.
                barcodeReader = new _BarcodeReader(null, "Internal", 5000);
                barcodeReader.PostRead = true;
                barcodeReader.BarcodeRead += barcodeReader_BarcodeRead;

                barcodeReader.SymbologyOptions.SymbologyIdentifier = CSymbologyOptions.ESymbologyIdentifier.SymbologyIdentifierUse;
                ReadPortInfo();
                barcodeReader.ScannerEnable = false;
                turnedOff = true;
                // Created last, so the enable flags it captures as defaults are those of the
                // reader as opened here. Dispose writes them back.
                symbologiesSettings = new IntermecBarcodeScannerSymbologies(barcodeReader, deviceType);
            }
            catch (Exception ex)
            {
                Log.Write("IntermecBarcodeScanner", ex);
                if (barcodeReader != null)
                {
                    barcodeReader.BarcodeRead -= barcodeReader_BarcodeRead;
                    barcodeReader.Dispose();
                    barcodeReader = null;
                }
                // Callers see only this message. The cause is in the log.
                throw new Exception("IntermecBarcodeScanner construction error");
            }
        }


        private void ReadPortInfo()
        {
            barcodeReader.GetPortInfo(barcodeReader.PortInfoArray);
            // deviceType stays empty when no port named "Internal" is listed.
            foreach (BarcodeReader.PortInfo info in barcodeReader.PortInfoArray)
                if (info.PortName == "Internal")
                {
                    deviceType = info.PortDeviceType;
                    return;
                }
        }

        /// <summary>
        ///     Is scanner turned on?
        /// </summary>
        public override bool IsTurnedOn
        {
            // Reads the reader's own flag rather than turnedOff, and is false once Dispose has
            // cleared the reader.
            get { return barcodeReader != null && barcodeReader.ScannerEnable; }
        }

        /// <summary>
        ///     Turns on a scanner. For example: preparing, making it available to scan barcodes and so on.
        /// </summary>
        public override void TurnOn()
        {
            // After Dispose the reader is null, so this does nothing and turnedOff stays true.
            if (turnedOff && barcodeReader != null)
            {
                barcodeReader.ScannerEnable = true;
                turnedOff = false;
            }
        }

        /// <summary>
        ///     Turns off a scanner. For example: freeing system resources etc.
        /// </summary>
        public override void TurnOff()
        {
            // turnedOff is set only when the reader was actually disabled. After Dispose it keeps
            // its value.
            if (!turnedOff)
                if (TurnOffInternal())
                    turnedOff = true;
        }

        private bool TurnOffInternal()
        {
            if (barcodeReader != null)
            {
                barcodeReader.ScannerEnable = false;
                return true;
            }

            return false;
        }

        private void barcodeReader_BarcodeRead(object sender, BarcodeReadEventArgs bre)
        {
            // PDF417 text is decoded from the raw data buffer as UTF-8. Every other symbology uses
            // the reader's string. Only trailing CR and LF are removed, in any mix: "A1\r\n"
            // becomes "A1", while "A\r\n1" is unchanged.
            if (bre.SymbologyName == "PDF_417")
            {
                string code = Encoding.UTF8.GetString(bre.DataBuffer, 0, bre.DataBuffer.Length);
                OnScan(code.TrimEnd('\r', '\n'));
            }
            else
            {
                string barcode = bre.StrBarcodeData;
                OnScan(barcode.TrimEnd('\r', '\n'));
            }
        }


        /// <summary>
        ///     Releases all the resources belonging to the scanner
        /// </summary>
        public override void Dispose()
        {
            // Settings are disposed first because their Dispose writes the default symbologies
            // through barcodeReader, which must still be open at that point.
            if (symbologiesSettings != null)
            {
                symbologiesSettings.Dispose();
                symbologiesSettings = null;
            }

            if (barcodeReader != null)
            {
                // Unhooked before disposal so the handler receives no further reads. The null
                // checks make a second Dispose do nothing.
                barcodeReader.BarcodeRead -= barcodeReader_BarcodeRead;
                barcodeReader.Dispose();
                barcodeReader = null;
            }
        }

        /// <summary>
        ///     Saves the current symbology settings in memory.
        /// </summary>
        public override void BackupSymbologySettings()
        {
            // This and the symbology calls below do nothing after Dispose.
            if (symbologiesSettings != null)
                symbologiesSettings.Backup();
        }

        /// <summary>
        ///     Restores stored symbologies settings from the memory.
        /// </summary>
        public override void RestoreSymbologySettings()
        {
            if (symbologiesSettings != null)
                symbologiesSettings.Restore();
        }

        /// <summary>
        ///     Restores default symbology settings.
        /// </summary>
        public override void EnableDefaultBarcodeTypes()
        {
            if (symbologiesSettings != null)
                symbologiesSettings.RestoreDefaults();
        }

        /// <summary>
        ///     Disable reading of a specified symbology.
        /// </summary>
        /// <param name="type"> Barcode type </param>
        public override void DisableBarcodeType(BarcodeType type)
        {
            if (symbologiesSettings != null)
                symbologiesSettings.SetEnable(type, false, false);
        }

        /// <summary>
        ///     Enable reading of a specified symbology.
        /// </summary>
        /// <param name="type"> Barcode type </param>
        /// <param name="enableOnlyThis"> All symbologies excepth specified will be disabled </param>
        public override void EnableBarcodeType(BarcodeType type, bool enableOnlyThis)
        {
            if (symbologiesSettings != null)
                symbologiesSettings.SetEnable(type, true, enableOnlyThis);
        }
    }
}
