// Stand-in for the handheld's scanner SDK PT.dll (PT.Barcode). The reader reads the label given to it with
// Reader.Present(text, type): when a read is pending (Actions.Read) and the label's decoder is enabled, the pending
// ReaderData is filled and ReadNotify is raised; otherwise the label stays in front of the reader until the next
// Read. A GS1-128 label (type 0x3F) is read as such only while CODE128 and its EAN128 flag are on, as CODE128 while
// only CODE128 is on. Decoders.Save/Restore keep one copy of the decoder settings.
using System;
using System.Collections.Generic;
using System.Threading;

namespace PT
{
    public enum Results
    {
        ESUCCESS = 0,
        E_CANCELED = 1,
        E_NOTREADY = 2,
    }
}

namespace PT.Barcode
{
    public enum ReaderDataTypes
    {
        Text = 0,
    }

    public enum ReaderDataLengths
    {
        MaximumLabel = 7905,
    }

    public enum DecoderTypes
    {
        AZTEC = 0x30,
        TLC39 = 0x31,
        BOOKLANDEAN = 0x32,
        CODE25 = 0x33,
        CODABAR = 0x34,
        CODABLOCKF = 0x35,
        CODE11 = 0x36,
        CODE128 = 0x37,
        CODE16K = 0x38,
        CODE32 = 0x39,
        CODE39 = 0x3A,
        CODE49 = 0x3B,
        CODE93 = 0x3C,
        CODE6 = 0x3D,
        COPRIPLAN = 0x3E,
        MATRIX = 0x40,
        EAN13_2 = 0x41,
        EAN13 = 0x42,
        EAN8 = 0x43,
        IATA25 = 0x44,
        INT25 = 0x45,
        ISSN = 0x46,
        ITALY25 = 0x47,
        KOREA35 = 0x48,
        MATRIX25 = 0x49,
        MAXICODE = 0x4A,
        EAN13_5 = 0x4B,
        MSIPLESSEY = 0x4C,
        EAN8_2 = 0x4D,
        PDF417 = 0x4E,
        ROZSS = 0x4F,
        SIGNAL = 0x50,
        QR = 0x51,
        RSS14 = 0x52,
        RSSEXP = 0x53,
        RSSLIM = 0x54,
        STD25 = 0x55,
        TELEPEN = 0x56,
        EAN8_5 = 0x57,
        TRIOPTIC39 = 0x58,
        UPCA = 0x59,
        UPCE = 0x5A,
        UPCE1 = 0x5B,
        UPCA_2 = 0x5C,
        UPCA_5 = 0x5D,
        UPCE_2 = 0x5E,
    }

    public class ReaderData : IDisposable
    {
        public ReaderData(ReaderDataTypes type, ReaderDataLengths length)
        {
            Result = Results.E_NOTREADY;
        }

        public string Text { get; internal set; }
        public string TypeHex { get; internal set; }
        public Results Result { get; internal set; }

        internal ReaderData Copy()
        {
            ReaderData copy = new ReaderData(ReaderDataTypes.Text, ReaderDataLengths.MaximumLabel);
            copy.Text = Text;
            copy.TypeHex = TypeHex;
            copy.Result = Result;
            return copy;
        }

        public void Dispose()
        {
        }
    }

    public class Code128Decoder
    {
        public bool EAN128 { get; set; }
    }

    public class Decoders
    {
        private const DecoderTypes EAN128Type = (DecoderTypes)0x3F;

        private readonly HashSet<DecoderTypes> enabled = new HashSet<DecoderTypes>();
        private HashSet<DecoderTypes> saved;
        private bool savedEan128;

        internal Decoders()
        {
            CODE128 = new Code128Decoder();
            EnableDefaults();
        }

        public Code128Decoder CODE128 { get; private set; }

        public void EnableDefaults()
        {
            enabled.Clear();
            foreach (DecoderTypes type in Enum.GetValues(typeof(DecoderTypes)))
                enabled.Add(type);
            CODE128.EAN128 = false;
        }

        public void DisableAll()
        {
            enabled.Clear();
            CODE128.EAN128 = false;
        }

        public void SetEnabled(DecoderTypes type, bool value)
        {
            if (!Enum.IsDefined(typeof(DecoderTypes), type))
                throw new ArgumentException("unknown decoder " + type);
            if (value) enabled.Add(type); else enabled.Remove(type);
        }

        public void Save()
        {
            saved = new HashSet<DecoderTypes>(enabled);
            savedEan128 = CODE128.EAN128;
        }

        public void Restore()
        {
            if (saved == null) return;
            enabled.Clear();
            enabled.UnionWith(saved);
            CODE128.EAN128 = savedEan128;
        }

        /// <summary>The type the label is read as, or null when its decoder is off.</summary>
        internal DecoderTypes? ReadAs(DecoderTypes type)
        {
            if (type == EAN128Type)
            {
                if (!enabled.Contains(DecoderTypes.CODE128)) return null;
                return CODE128.EAN128 ? EAN128Type : DecoderTypes.CODE128;
            }
            return enabled.Contains(type) ? (DecoderTypes?)type : null;
        }
    }

    public class Actions
    {
        private readonly Reader reader;

        internal Actions(Reader reader)
        {
            this.reader = reader;
        }

        public void Enable() { reader.enabled = true; }
        public void Disable() { reader.enabled = false; reader.pending = null; }
        public void Flush() { lock (reader) { reader.pending = null; reader.results.Clear(); } }
        public void CancelRead(ReaderData data) { lock (reader) { if (reader.pending == data) reader.pending = null; } }

        public void Read(ReaderData data)
        {
            if (!reader.enabled) throw new InvalidOperationException("reader is not enabled");
            lock (reader)
            {
                reader.pending = data;
                if (reader.labelText != null) ThreadPool.QueueUserWorkItem(delegate { reader.Decode(); });
            }
        }
    }

    public class Reader : IDisposable
    {
        private static Reader current;

        internal bool enabled;
        internal ReaderData pending;
        internal readonly Queue<ReaderData> results = new Queue<ReaderData>();
        internal string labelText;
        internal DecoderTypes labelType;

        public Reader()
        {
            Actions = new Actions(this);
            Decoders = new Decoders();
            current = this;
        }

        public Actions Actions { get; private set; }
        public Decoders Decoders { get; private set; }

        public event EventHandler ReadNotify;

        public ReaderData GetNextReaderData()
        {
            lock (this) return results.Count > 0 ? results.Dequeue() : null;
        }

        /// <summary>Puts a label in front of the reader.</summary>
        public static void Present(string text, DecoderTypes type)
        {
            Reader reader = current;
            if (reader == null) throw new InvalidOperationException("no reader");
            lock (reader)
            {
                reader.labelText = text;
                reader.labelType = type;
            }
            reader.Decode();
        }

        internal void Decode()
        {
            lock (this)
            {
                if (pending == null || labelText == null) return;
                DecoderTypes? readAs = Decoders.ReadAs(labelType);
                if (readAs == null) return;
                pending.Text = labelText;
                pending.TypeHex = ((int)readAs.Value).ToString("X2");
                pending.Result = Results.ESUCCESS;
                results.Enqueue(pending.Copy());
                pending = null;
                labelText = null;
            }
            EventHandler handler = ReadNotify;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            if (current == this) current = null;
        }
    }
}
