using System;
using Alnotor.Barcoding;

namespace Alnotor.Warehouse.Compact {
    /// <summary>
    /// Считанный штрихкод: текст и его тип.
    /// </summary>
    public class BarcodeScannedEventArgs : EventArgs {
        public BarcodeScannedEventArgs(string barcode, BarcodeType type) {
            Barcode = barcode;
            Type = type;
        }

        public string Barcode { get; private set; }
        public BarcodeType Type { get; private set; }
    }

    /// <summary>
    /// Сканер штрихкодов устройства. Адаптер устройства сообщает считанный код через OnScan.
    /// </summary>
    public abstract class BarcodeScanner : IDisposable {
        /// <summary>
        /// Штрихкод считан
        /// </summary>
        public event EventHandler<BarcodeScannedEventArgs> Scanned;

        public abstract bool IsTurnedOn { get; }

        public abstract void TurnOn();

        public abstract void TurnOff();

        public virtual void StartScannerModule() { }

        public virtual void StopScannerModule() { }

        public virtual void BackupSymbologySettings() { }

        public virtual void RestoreSymbologySettings() { }

        public virtual void EnableDefaultBarcodeTypes() { }

        public virtual void EnableBarcodeType(BarcodeType type, bool enableOnlyThis) { }

        public virtual void DisableBarcodeType(BarcodeType type) { }

        protected internal void OnScan(string barcode) {
            OnScan(barcode, BarcodeType.Undefined);
        }

        protected internal void OnScan(string barcode, BarcodeType type) {
            EventHandler<BarcodeScannedEventArgs> handler = Scanned;
            if (handler != null) {
                handler(this, new BarcodeScannedEventArgs(barcode, type));
            }
        }

        public virtual void Dispose() { }
    }
}
