/*
 * Connects the application to an RFID reader and drives tag reading and writing from a trigger,
 * which can be the Space key or calls to the trigger methods. TurnOn connects, attaches the
 * reader's tag events and hooks global key events. Key presses go through StartStopReading into
 * ProcessStartStopByTrigger, which picks reading or writing from the last command given to
 * ReadTags or WriteTagsInt. The shared state field moves between Connected, ReadingTags,
 * WritingTags and the disconnect states, and SetState raises a change event only when the value
 * really changes.
 */
using System;
using System.Windows.Forms;
using Alnotor.RFID;
using Alnotor.RFID.LLRP;
using Alnotor.DataCollection.Xml;
using Alnotor.CompactForms;
using Alnotor.Warehouse;
using Alnotor.Warehouse.Compact;
using Alnotor.Warehouse.Expressions;

#pragma warning disable 1591
namespace Alnotor.RFID
{
    public class DefaultRfidReader : RfidReader
    {
        /// <summary>
        /// Runs once before the type is first used, so the namespace registration and license path
        /// are set before any reader is created.
        /// </summary>
        static DefaultRfidReader()
        {
            SerializationContext.TryOutNamespaces.Add("Alnotor.RFID");
            RfidLicense.AdditionalLicensePathes = new string[] { MainApp.CurrentApp.AppInstance.Folders.LicenseFolder };
        }

        public bool TriggerPressed { get; set; }

        public override bool AllowTagReading
        {
            get { return true; }
        }

        public override bool AllowTagWriting
        {
            get { return true; }
        }

        public override RfidReaderState State
        {
            get { return _state; }
        }

        public override bool IsTurnedOn
        {
            get { return _fIsTurnedOn; }
        }

        /// <summary>
        /// Guarding on equality means repeated calls with the same state, such as Connected after
        /// Connected, raise no StateChanged event.
        /// </summary>
        private void SetState(RfidReaderState state)
        {
            if (_state == state)
                return;
            _state = state;
            OnStateChanged();
        }

        public override UInt32 TxPower
        {
            // With no connected reader the cached value is returned, so a power set before
            // connecting is reported back unchanged.
            get
            {
                if (_reader == null)
                    return _nPower;

                if (!CheckSupportAnyOperationWithReaderConfiguration(_reader))
                {
                    Log.Write(NOT_SUPPORT_ANY_OPERATION_WITH_READER_CONFIGURATIUON_LOG_MESSAGE, Log.LogType.Warning);
                    return _nPower;
                }

                var antennas = GetAntennas();
                if (antennas.Count == 0)
                {
                    return _nPower;
                }

                // The result is the mean of all antenna powers, truncated to an integer: antennas
                // at 20 and 25 give 45 / 2 = 22.5, returned as 22. An antenna whose TransmitPower
                // throws adds nothing to the sum but still counts in the divisor.
                decimal result = 0;

                foreach (RfidAntennaInfo antennaInfo in antennas)
                    try
                    {
                        result += antennaInfo.TransmitPower;
                    }
                    catch
                    {
                    }

                return (uint)(result / antennas.Count);
            }
            set
            {
                // Without a reader the value is only cached and the change event still fires.
                if (_reader == null)
                {
                    _nPower = value;
                    OnTxPowerChanged();
                    return;
                }

                if (!CheckSupportAnyOperationWithReaderConfiguration(_reader))
                {
                    Log.Write(NOT_SUPPORT_ANY_OPERATION_WITH_READER_CONFIGURATIUON_LOG_MESSAGE, Log.LogType.Warning);
                    return;
                }

                var intValue = (int)value;
                // A requested power of zero is sent to the reader as 1.
                if (intValue == 0)
                    intValue = 1;

                _reader.SetTransmitPower(intValue);

                OnTxPowerChanged();
            }
        }

        private RfidAntennaInfoCollection GetAntennas()
        {
            RfidReaderCapabilities capabilities = null;
            // Makes up to three attempts, reconnecting after each failure. If all three fail, or
            // the capabilities carry no antenna list, an empty collection is returned, and callers
            // treat that as "use the cached power".
            for (var i = 0; i < 3; i++)
            {
                try
                {
                    capabilities = _reader.GetCapabilities();
                }
                catch
                {
                    ConnectToReader(true);
                    continue;
                }

                break;
            }

            if (capabilities == null)
                return new RfidAntennaInfoCollection();
            
            if (capabilities.Antennas == null)
            {
                return new RfidAntennaInfoCollection();
            }

            return capabilities.Antennas;
        }

        private void GetConfig(out string strAddress, out string strUsername, out string strPassword)
        {
            // A non-empty address in the global variables wins, and then the username and password
            // are also taken from there even if they are empty. Otherwise all three values come
            // from the "rfid" configuration section.
            strAddress = GlobalVars.GetOne().GetField("RfidAddress") as string;
            strUsername = GlobalVars.GetOne().GetField("RfidUsername") as string;
            strPassword = GlobalVars.GetOne().GetField("RfidPassword") as string;

            bool isGlobalVarAssigned = true;

            if (string.IsNullOrEmpty(strAddress))
            {
                isGlobalVarAssigned = false;

                strAddress = MainApp.Configuration["rfid"]["address"];
                strUsername = MainApp.Configuration["rfid"]["username"];
                strPassword = MainApp.Configuration["rfid"]["password"];
            }

            // Empty username or password strings become null so that later checks need handle only
            // one form of "not set".
            if (strUsername == string.Empty)
                strUsername = null;

            if (strPassword == string.Empty)
                strPassword = null;

            if (string.IsNullOrEmpty(strPassword))
                return;

            try
            {
                // The stored password is expected as Base64 of UTF-16 bytes. If decoding fails,
                // the stored value is taken as plain text: it is kept as the out value and written
                // back in encoded form to wherever it was read from, so the next call decodes it.
                strPassword = System.Text.Encoding.Unicode.GetString(System.Convert.FromBase64String(strPassword));
            }
            catch
            {
                if (isGlobalVarAssigned)
                    GlobalVars.GetOne().SetField("RfidPassword", Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes(strPassword)));
                else
                    MainApp.Configuration["rfid"]["password"] = Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes(strPassword));
            }
        }

        public void StartStopReading()
        {
            StartStopReading(false);
        }

        /// <summary>
        /// Only acts once a read command exists. Whether to start or stop comes from the current
        /// state, not from the toggled TriggerPressed: Connected means start, and any other state
        /// means stop.
        /// </summary>
        public void StartStopReading(bool fKeyUp)
        {
            TriggerPressed = !TriggerPressed;

            if (_cmdRead != null)
            {
                bool fStart = _state == RfidReaderState.Connected;
                ProcessStartStopByTrigger(fStart, fKeyUp);
            }
        }

        public void TurnTriggerOn()
        {
            TriggerPressed = true;

            // Starting also requires the Connected state, so turning the trigger on while already
            // reading or writing only sets the flag.
            if (_state == RfidReaderState.Connected && _cmdRead != null)
            {
                ProcessStartStopByTrigger(true, false);
            }
        }

        public void TurnTriggerOff()
        {
            TriggerPressed = false;

            if (_state == RfidReaderState.ReadingTags)
            {
                ProcessStartStopByTrigger(false, false);
            }
        }

        private void FormControl_GlobalKeyDown(object sender, KeyEventArgs e)
        {
            // Key events are ignored until TurnOn has run and while the component is disabled.
            // Other keys pass through unhandled.
            if (!Enabled || !_fIsTurnedOn)
                return;

            if (e.KeyCode == Keys.Space)
            {
                // In Press mode the key down starts and the matching key up stops. The keyDown
                // flag stops auto-repeated key downs from toggling again.
                if (base.TriggerMode == RfidTriggerMode.Press && !keyDown)
                {
                    keyDown = true;
                    StartStopReading();
                }
                e.Handled = true;
            }
        }

        private void FormControl_GlobalKeyUp(object sender, KeyEventArgs e)
        {
            if (!Enabled || !_fIsTurnedOn)
                return;
            
            if (e.KeyCode == Keys.Space)
            {
                // In Switch mode key down only marks the event handled, so each release toggles
                // keyDown. A release with the flag set passes fKeyUp=true, which
                // ProcessStartStopByTrigger uses to ignore a stop request in Switch mode.
                if (keyDown)
                {
                    keyDown = false;
                    StartStopReading(true);
                }
                else
                {
                    keyDown = true;
                    StartStopReading();
                }
                e.Handled = true;
            }
        }

        private void ProcessStartStopByTrigger(bool start, bool fKeyUp)
        {
            if (!_fIsTurnedOn)
                return;
            // The last command received decides the path: WriteTagsInt sets writing mode and
            // ReadTags clears it.
            if (readerIsWritingTags)
            {
                if (start)
                    this.StartWriting();
                else 
                    this.StopWriting();
            }
            else
            {

                if (base.TriggerMode == RfidTriggerMode.Press)
                {
                    if (start)
                        this.StartReading();
                    else
                        this.StopReading();
                }
                else if (base.TriggerMode == RfidTriggerMode.Switch)
                {
                    if (start)
                    {
                        // In Switch mode reading starts only from Connected, so a start while
                        // writing or disconnected is ignored.
                        if (_state == RfidReaderState.Connected)
                            this.StartReading();
                    }
                    else
                    {
                        if (fKeyUp)
                            return;
                        this.StopReading();
                    }
                }
            }
        }

        public override void TurnOff()
        {
            _fIsTurnedOn = false;
            Disconnect();
        }

        public override void TurnOn(Control control)
        {
            // Key handlers are added on every call, while reader events are detached first by
            // ConnectReaderEvents.
            ConnectToReader(false);
            ConnectReaderEvents();
            Alnotor.CompactForms.FormControl.GlobalKeyDown += new KeyEventHandler(FormControl_GlobalKeyDown);
            Alnotor.CompactForms.FormControl.GlobalKeyUp += new KeyEventHandler(FormControl_GlobalKeyUp);
            _fIsTurnedOn = true;
        }

        public override void StartReading()
        {
            try
            {
                // Reading needs the Connected state. On any failure the read command's failure
                // event is raised with an empty tag list and the state returns to Connected.
                if (_state != RfidReaderState.Connected)
                    return;

                bool includeEPCBank = false;
                bool includeUserBank = false;
                bool includeTIDBank = false;
                uint userBankLength = 0;
                uint tidBankLength = 0;

                var command = new LLRP.Command(_cmdRead);
                // Scans the requested reads to decide which memory banks to include. For USER and
                // TID it keeps the word lengths, and a later entry for the same bank overwrites
                // the earlier length.
                foreach (LLRP.AccessRead read in command.Reads)
                {
                    switch (read.BankId)
                    {
                        case RfidBankId.EPC:
                            includeEPCBank = true;
                            break;
                        case RfidBankId.USER:
                            includeUserBank = true;
                            userBankLength = (uint)read.LengthInWords;
                            break;
                        case RfidBankId.TID:
                            includeTIDBank = true;
                            tidBankLength = (uint)read.LengthInWords;
                            break;
                    }
                }

                if (_reader != null)
                {
                    //processing read for length controlled banks (TID or/and user):
                    if (userBankLength == 0 && tidBankLength == 0)
                        _reader.LookupTagsBegin(int.MaxValue, (int)(command.AccessPassword), includeUserBank, includeTIDBank, includeEPCBank, int.MaxValue, (int)_cmdRead.Session);
                    else
                        _reader.LookupTagsBegin(int.MaxValue, (int)(command.AccessPassword), includeUserBank, includeTIDBank, includeEPCBank, int.MaxValue, (int)_cmdRead.Session, userBankLength, tidBankLength);
                }

                SetState(RfidReaderState.ReadingTags);

            }
            catch (Exception ex)
            {
                OnFailedRead(_cmdRead, ex, new RfidTag[] { });
                SetState(RfidReaderState.Connected);
            }
        }

        public override void StopReading()
        {
            TriggerPressed = false;
            // Clearing the trigger first means a later ReadTags will not restart reading on its
            // own.
            try
            {
                if (_state != RfidReaderState.ReadingTags)
                    return;

                if (_reader != null)
                {
                    _reader.LookupTagsEnd();
                }
            }
            catch (System.Exception ex)
            {
                Alnotor.Log.Write(LR.Get("Couldn't turn off the RFID reader after reading"), ex);
            }
            finally
            {
                // Runs even after an early return or a failed LookupTagsEnd, so the state ends up
                // Connected.
                SetState(RfidReaderState.Connected);
            }
        }

        public void StopWriting()
        {
            if (_state != RfidReaderState.WritingTags)
                return;
            SetState(RfidReaderState.Connected);
        }

        public override void ReadTags(RfidReadCommand command)
        {
            if (command == null)
                throw new ArgumentNullException("command");
            // Any running lookup is ended and the state drops back to Connected before the new
            // command is stored. Reading restarts at once only if the trigger is still held.
            LoadBannedTags();
            if (_reader != null)
                _reader.LookupTagsEnd();
            if (_state == RfidReaderState.ReadingTags)
                SetState(RfidReaderState.Connected);
            _cmdRead = command;
            readerIsWritingTags = false;
            if (TriggerPressed)
                StartReading();
        }

        protected override void WriteTagsInt(RfidWriteCommand command, bool immediately)
        {
            if (command == null)
                throw new ArgumentNullException("command");
            // A write command must name at least one bank to write.
            if (command.WriteParams.Count == 0)
                throw new ArgumentException(LR.Get("Banks are not set for recording."));

            LoadBannedTags();
            if (_reader != null)
                _reader.LookupTagsEnd();
            _cmdWrite = command;
            readerIsWritingTags = true;
            // Without the immediately flag, writing waits for the trigger, which goes through
            // ProcessStartStopByTrigger.
            if (immediately)
                this.StartWriting();
        }

        public void Disconnect()
        {
            // Listeners see Disconnecting and then Disconnected. Reader events are detached before
            // the reader is released so that no tag events arrive afterwards.
            SetState(RfidReaderState.Disconnecting);
            this.TriggerPressed = false;
            if (_reader != null)
            {
                DisconnectReaderEvents();
                _reader.Disconnect();
                _reader = null;
            }
            this.SetState(RfidReaderState.Disconnected);
        }

        public override void Dispose()
        {
            // Removing with new delegate instances works because delegates compare equal by target
            // and method.
            Alnotor.CompactForms.FormControl.GlobalKeyDown -= new KeyEventHandler(FormControl_GlobalKeyDown);
            Alnotor.CompactForms.FormControl.GlobalKeyUp -= new KeyEventHandler(FormControl_GlobalKeyUp);
            Disconnect();

            base.Dispose();
        }

        public override void SetGPO(Int32 gpoNumber, bool status)
        {
            var capabilities = _reader.GetCapabilities();

            // Sets Enable only on the first GPO whose Id matches. An unknown number changes
            // nothing.
            foreach (RfidGPOInfo item in capabilities.GPO)
            {
                if (item.Id == gpoNumber)
                {
                    item.Enable = status;
                    break;
                }
            }
        }

        private void _reader_TagChanged(object sender, RfidTagChangedEventArgs e)
        {
            // Both tag events feed the same tag processing path.
            ProcessInputTags(e.Tags);
        }

        private void _reader_TagRead(object sender, RfidReadEventArgs e)
        {
            ProcessInputTags(e.Tags);
        }

        private void ConnectReaderEvents()
        {
            if (_reader == null)
                return;

            // Detaching first keeps repeated calls from subscribing the handlers twice.
            DisconnectReaderEvents();

            _reader.TagRead += this._reader_TagRead;
            _reader.TagChanged += this._reader_TagChanged;
        }

        private void DisconnectReaderEvents()
        {
            if (_reader == null)
                return;

            _reader.TagRead -= this._reader_TagRead;
            _reader.TagChanged -= this._reader_TagChanged;
        }
    }
}
#pragma warning restore 1591
