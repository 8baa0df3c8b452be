/*
 * Wraps a PT.Barcode.Reader so that each TurnOn posts one read request. The first successful
 * result is passed to OnScan, after which the engine turns itself off. The constructor enables the
 * reader and hooks its ReadNotify event, and Dispose flushes, disables and releases the reader and
 * its data buffer. _fTurnedOn records whether a scan read is outstanding, and the symbology
 * methods use it to post a temporary read around decoder changes when no scan is active. A special
 * decoder value stands for EAN-128, which is handled as Code 128 with its EAN128 option set.
 */
using System;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Barcode scanner manager class
    /// </summary>
    public class PitechLPT20ScannerEngine : IDisposable
    {
        /// <summary>
        /// Decoder value used here and by the barcode-type table to stand for EAN-128. The enable
        /// and disable methods route it to the Code 128 decoder's EAN128 option.
        /// </summary>
        public const int EAN128Const = 63;
        #region private members
        private PT.Barcode.Reader _reader;
        /// <summary>
        /// A single text buffer, sized for the largest label, reused for every read request.
        /// </summary>
        private PT.Barcode.ReaderData _readerData;

        EventHandler _readNotifyHandler = null;

        /// <summary>
        /// Makes init and deinit run only once each; _startReading and _stopReading also check it.
        /// </summary>
        private bool _inited
            = false;

        /// <summary>
        /// True from TurnOn until the next TurnOff, successful scan or StopScannerModule.
        /// </summary>
        private bool _fTurnedOn
            = false;

        #endregion

        #region interface

        public PitechLPT20ScannerEngine()
        {
            _initModule();
        }

        public void Dispose()
        {
            _deinitModule();
        }


        /// <summary>
        /// OnScan delegate
        /// </summary>
        public delegate void OnScanEventHandler(PT.Barcode.ReaderData readerData);

        public event OnScanEventHandler OnScan;

        #endregion

        #region module methods

        private void _initModule()
        {
            if (_inited)
            {
                return;
            }

            _reader = new PT.Barcode.Reader();
            _readerData = new PT.Barcode.ReaderData(PT.Barcode.ReaderDataTypes.Text,
               PT.Barcode.ReaderDataLengths.MaximumLabel);

            _reader.Actions.Enable();
            _reader.ReadNotify += new EventHandler(_onReaderNotify);
            _reader.Actions.Flush();

            _inited = true;
        }

        private void _deinitModule()
        {
            if (!_inited)
            {
                return;
            }

            // Pending reads are flushed before the reader is disabled and disposed, and the data
            // buffer is released after the reader.
            _stopReading();
            _reader.Actions.Disable();
            _reader.Dispose();
            _reader = null;
            _readerData.Dispose();
            _readerData = null;

            _inited = false;
        }

        #endregion

        #region scanner methods
        public bool IsTurnedOn { get { return _fTurnedOn; } }

        public void TurnOn()
        {
            // Repeated calls while on do nothing, so at most one scan read is outstanding.
            if (_fTurnedOn)
            {
                return;
            }
            _fTurnedOn = true;
            _startReading();
        }

        public void TurnOff()
        {
            if (!_fTurnedOn)
            {
                return;
            }
            // Flushes the pending read before clearing the flag.
            _stopReading();
            _fTurnedOn = false;
        }

        public void StartScannerModule()
        {
            _reader.Actions.Enable();
        }

        public void StopScannerModule()
        {
            // Turns off first so that no scan read stays pending when the reader is disabled.
            // StartScannerModule only re-enables the reader, so TurnOn is still needed afterwards.
            TurnOff();

            _reader.Actions.Disable();
        }

        private void _startReading()
        {
            if (!_inited)
            {
                return;
            }

            _reader.Actions.Read(_readerData);
        }

        private void _stopReading()
        {
            if (!_inited)
            {
                return;
            }
            _reader.Actions.Flush();
        }
        #endregion

        #region scanner settings

        private void _enterChangeSymbologySettings()
        {
            // When no scan is active, a read is posted so that decoder changes are made with a
            // read pending. An active scan's read is left as it is.
            if (!IsTurnedOn)
            {
                _reader.Actions.Read(_readerData);
            }
        }

        private void _leaveChangeSymbologySettings()
        {
            // Cancels and flushes only the temporary read posted by _enterChangeSymbologySettings;
            // an active scan keeps its read.
            if (!IsTurnedOn)
            {
                _reader.Actions.CancelRead(_readerData);
                _reader.Actions.Flush();
            }
        }

        public void BackupSymbologySettings()
        {
            // Runs without the enter/leave bracket that the other settings methods use.
            _reader.Decoders.Save();
        }

        public void RestoreSymbologySettings()
        {
            _enterChangeSymbologySettings();

            _reader.Decoders.Restore();

            _leaveChangeSymbologySettings();
        }

        public void EnableDefaultBarcodeTypes()
        {
            _enterChangeSymbologySettings();

            _reader.Decoders.EnableDefaults();

            _leaveChangeSymbologySettings();
        }

        public void EnableBarcodeType(PT.Barcode.DecoderTypes type, bool enableOnlyThis)
        {
            _enterChangeSymbologySettings();

            if (enableOnlyThis)
            {
                // Disabling everything first leaves only the requested type enabled.
                _reader.Decoders.DisableAll();
            }
            // EAN-128 turns on the Code 128 decoder plus its EAN128 option, so plain Code 128
            // becomes enabled too.
            if (type == (PT.Barcode.DecoderTypes)EAN128Const)
            {
                _reader.Decoders.SetEnabled(PT.Barcode.DecoderTypes.CODE128, true);
                _reader.Decoders.CODE128.EAN128 = true;
            }
            else
            {
                _reader.Decoders.SetEnabled(type, true);
            }

            _leaveChangeSymbologySettings();
        }

        public void DisableBarcodeType(PT.Barcode.DecoderTypes type)
        {
            _enterChangeSymbologySettings();

            if (type == (PT.Barcode.DecoderTypes)EAN128Const)
            {
                // Only clears the EAN128 option; the Code 128 decoder itself stays enabled.
                _reader.Decoders.CODE128.EAN128 = false;
            }
            else
            {
                _reader.Decoders.SetEnabled(type, false);
            }

            _leaveChangeSymbologySettings();
        }

        #endregion

        #region event handlers
        private void _raiseOnScan(PT.Barcode.ReaderData readerData)
        {
            // Turning off before raising the event means each TurnOn yields at most one OnScan. A
            // handler that calls TurnOn again starts a new read, because the flag is already
            // false.
            TurnOff();
            if (OnScan != null)
            {
                OnScan(readerData);
            }
        }

        private void _onReaderNotify(object Sender, System.EventArgs e)
        {
            PT.Barcode.ReaderData readerData = _reader.GetNextReaderData();

            PT.Results result;
            result = readerData.Result;
            // Unsuccessful results are dropped and the engine stays turned on.
            if (result != PT.Results.ESUCCESS)
            {
                return;
            }

            _raiseOnScan(readerData);
        }
        #endregion
    }
}
