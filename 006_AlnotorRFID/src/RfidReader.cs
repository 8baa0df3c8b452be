using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Alnotor.RFID
{
    /// <summary>
    /// How the trigger starts and stops reading.
    /// </summary>
    public enum RfidTriggerMode
    {
        /// <summary>Reads while the trigger is held.</summary>
        Press,
        /// <summary>A press starts reading, the next press stops it.</summary>
        Switch
    }

    /// <summary>
    /// A reader of the handheld client: it runs read and write commands on its reader device
    /// and hands the tags to the host.
    /// </summary>
    public abstract class RfidReader : IDisposable
    {
        protected const string NOT_SUPPORT_ANY_OPERATION_WITH_READER_CONFIGURATIUON_LOG_MESSAGE =
            "The RFID reader does not support operations with its configuration";

        protected IRfidReaderDevice _reader;
        protected RfidReaderState _state = RfidReaderState.Disconnected;
        protected bool _fIsTurnedOn;
        protected uint _nPower;
        protected RfidReadCommand _cmdRead;
        protected RfidWriteCommand _cmdWrite;
        protected bool readerIsWritingTags;
        protected bool keyDown;

        private readonly HashSet<string> bannedTags = new HashSet<string>();

        protected RfidReader()
        {
            Enabled = true;
        }

        /// <summary>Type of the reader device (assembly-qualified name), created on connecting.</summary>
        public string DeviceTypeName { get; set; }

        public bool Enabled { get; set; }

        public RfidTriggerMode TriggerMode { get; set; }

        public abstract bool AllowTagReading { get; }
        public abstract bool AllowTagWriting { get; }
        public abstract RfidReaderState State { get; }
        public abstract bool IsTurnedOn { get; }
        public abstract UInt32 TxPower { get; set; }

        public abstract void TurnOn(Control control);
        public abstract void TurnOff();
        public abstract void StartReading();
        public abstract void StopReading();
        public abstract void ReadTags(RfidReadCommand command);
        protected abstract void WriteTagsInt(RfidWriteCommand command, bool immediately);
        public abstract void SetGPO(Int32 gpoNumber, bool status);

        public event EventHandler StateChanged;
        public event EventHandler TxPowerChanged;

        /// <summary>Tags read (passing the read command's filters) or written.</summary>
        public event RfidSuccessEventHandler SuccessfulTagsReading;

        public event RfidFailEventHandler FailedTagsReading;

        protected void OnStateChanged()
        {
            if (StateChanged != null)
                StateChanged(this, EventArgs.Empty);
        }

        protected void OnTxPowerChanged()
        {
            if (TxPowerChanged != null)
                TxPowerChanged(this, EventArgs.Empty);
        }

        protected void OnFailedRead(RfidCommand command, Exception error, RfidTag[] tags)
        {
            Log.Write("RFID reading failed", error);
            if (FailedTagsReading != null)
                FailedTagsReading(this, new RfidFailEventArgs(command, error, tags));
        }

        /// <summary>A new command starts: tags already handled may come again.</summary>
        protected void LoadBannedTags()
        {
            bannedTags.Clear();
        }

        /// <summary>Hands on the tags that pass the read command's filters, each once per command.</summary>
        protected void ProcessInputTags(IEnumerable<RfidTag> tags)
        {
            var accepted = new List<RfidTag>();
            foreach (RfidTag tag in tags)
            {
                if (bannedTags.Contains(tag.TagId))
                    continue;
                if (_cmdRead != null && !_cmdRead.ApplyPostFilters(tag))
                    continue;
                tag.Command = _cmdRead;
                bannedTags.Add(tag.TagId);
                accepted.Add(tag);
            }

            if (accepted.Count > 0 && SuccessfulTagsReading != null)
                SuccessfulTagsReading(this, new RfidSuccessEventArgs(_cmdRead, accepted.ToArray()));
        }

        /// <summary>Writes the armed write command to the tags in the field.</summary>
        protected void StartWriting()
        {
            if (_cmdWrite == null || _reader == null)
                return;

            _state = RfidReaderState.WritingTags;
            OnStateChanged();
            RfidTag[] tags = new RfidTag[0];
            try
            {
                _cmdWrite.Validate();
                tags = _reader.Execute(new LLRP.Command(_cmdWrite));

                var written = new List<RfidTag>();
                foreach (RfidTag tag in tags)
                {
                    if (bannedTags.Add(tag.TagId))
                    {
                        tag.Command = _cmdWrite;
                        written.Add(tag);
                    }
                }
                if (written.Count > 0 && SuccessfulTagsReading != null)
                    SuccessfulTagsReading(this, new RfidSuccessEventArgs(_cmdWrite, written.ToArray()));
            }
            catch (Exception ex)
            {
                if (FailedTagsReading != null)
                    FailedTagsReading(this, new RfidFailEventArgs(_cmdWrite, ex, tags));
            }
            finally
            {
                _state = RfidReaderState.Connected;
                OnStateChanged();
            }
        }

        /// <summary>Creates the reader device (again, when reconnect) and waits for commands.</summary>
        protected void ConnectToReader(bool reconnect)
        {
            if (_reader != null)
            {
                if (!reconnect)
                    return;
                _reader.Disconnect();
                _reader = null;
            }

            _state = RfidReaderState.Connecting;
            OnStateChanged();
            try
            {
                Type type = Type.GetType(DeviceTypeName, true);
                _reader = (IRfidReaderDevice)Activator.CreateInstance(type);
                _state = RfidReaderState.Connected;
            }
            catch (Exception ex)
            {
                Log.Write("Couldn't connect to the RFID reader", ex);
                _state = RfidReaderState.Error;
            }
            OnStateChanged();
        }

        /// <summary>The device tells its capabilities (antennas, power) and lets them be set.</summary>
        protected bool CheckSupportAnyOperationWithReaderConfiguration(IRfidReaderDevice reader)
        {
            try
            {
                return reader.GetCapabilities() != null;
            }
            catch (NotSupportedException)
            {
                return false;
            }
        }

        public virtual void Dispose()
        {
        }
    }
}
