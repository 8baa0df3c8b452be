/*
 * Scanner is a pass-through barcode scanner: its constructor loads the class named Scanner from
 * \Windows\Scanner\ScannerProxy.dll as an iBarScan, and every method, property and the OnScan
 * event delegate to that instance unchanged. Because loading either succeeds or throws, a
 * constructed Scanner always holds a non-null inner scanner.
 */
using System;
using CheckMark.ScanLib;

namespace ScannerProxy
{
    public class Scanner : iBarScan, IDisposable
    {
        private iBarScan _scanner;

        public Scanner()
        {
            _init();
        }

        void _init()
        {
            // Any load error is rewrapped as InvalidOperationException, with the original kept as
            // the inner exception, so callers handle one exception type.
            try
            {
                _scanner = Utils.LoadClassFromLib("\\Windows\\Scanner\\ScannerProxy.dll", "Scanner") as iBarScan;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Scanner library could not be loaded.", ex);
            }
            // The as cast yields null when the loaded object does not implement iBarScan; this
            // check turns that case into the same exception.
            if (_scanner == null)
                throw new InvalidOperationException("Scanner library could not be loaded.");
        }

        public void EnableDecoder(SCANTYPES type)
        {
            _scanner.EnableDecoder(type);
        }
        public void DisableDecoder(SCANTYPES type)
        {
            _scanner.DisableDecoder(type);
        }
        public void DisableAllDecoders()
        {
            _scanner.DisableAllDecoders();
        }
        public void SetMinLength(SCANTYPES type, uint length)
        {
            _scanner.SetMinLength(type, length);
        }
        public void SetMaxLength(SCANTYPES type, uint length)
        {
            _scanner.SetMaxLength(type, length);
        }
        public void Enable()
        {
            _scanner.Enable();
        }
        public void Disable()
        {
            _scanner.Disable();
        }
        public void Scan()
        {
            _scanner.Scan();
        }
        public ScanData ScanWait(int timeout)
        {
            return _scanner.ScanWait(timeout);
        }
        public void Stop()
        {
            _scanner.Stop();
        }
        public void Clear()
        {
            _scanner.Clear();
        }
        public barScanStatus Status
        {
            get
            {
                return _scanner.Status;
            }
        }
        public bool IsEnabled
        {
            get
            {
                return _scanner.IsEnabled;
            }
        }
        public bool IsScanPending
        {
            get
            {
                return _scanner.IsScanPending;
            }
        }
        /// <summary>
        /// Handlers are attached to the inner scanner itself, so the sender they receive is
        /// whatever the inner implementation passes.
        /// </summary>
        public event EventHandler<ScanEventArgs> OnScan
        {
            add
            {
                _scanner.OnScan += value;
            }
            remove
            {
                _scanner.OnScan -= value;
            }
        }

        /// <summary>
        /// The inner scanner must implement IDisposable; otherwise this cast throws
        /// InvalidCastException.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)_scanner).Dispose();
        }
    }

}
