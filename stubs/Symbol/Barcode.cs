// Stand-in for the handheld's scanner SDK Symbol.Barcode.dll (Reader, ReaderData, decoder settings) and the
// attributes of Symbol.dll that describe settings (Symbol.Attributes). The reader reads the label given to it with
// Reader.Present(text, type): while a Read is pending (Actions.Read) and the label's decoder was enabled at the last
// SetParameters, the pending ReaderData is filled, ReadNotify is raised and GetNextReaderData returns it; otherwise
// the label is not read. Decoders start enabled; SetParameters commits the settings objects' current values.
using System;
using System.Collections.Generic;

namespace Symbol.Attributes
{
    /// <summary>Allowed range of a numeric setting.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyRangeAttribute : Attribute
    {
        public int min;
        public int max;

        public PropertyRangeAttribute(int min, int max)
        {
            this.min = min;
            this.max = max;
        }
    }

    /// <summary>Display name of a setting.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyNameAttribute : Attribute
    {
        public string s;

        public PropertyNameAttribute(string s)
        {
            this.s = s;
        }
    }
}

namespace Symbol.Barcode
{
    using Symbol.Attributes;

    public enum ReaderDataTypes
    {
        Text = 0,
        Binary = 1,
    }

    public enum ReaderDataLengths
    {
        DefaultText = 55,
        MaximumLabel = 7905,
    }

    public enum DecoderTypes
    {
        UNKNOWN = 0,
        UPCE0 = 0x30,
        UPCE1 = 0x31,
        UPCA = 0x32,
        MSI = 0x33,
        EAN8 = 0x34,
        EAN13 = 0x35,
        CODABAR = 0x36,
        CODE39 = 0x37,
        D2OF5 = 0x38,
        I2OF5 = 0x39,
        CODE11 = 0x3A,
        CODE93 = 0x3B,
        CODE128 = 0x3C,
        PDF417 = 0x40,
        EAN128 = 0x4C,
        DATAMATRIX = 0x5A,
        QRCODE = 0x5B,
    }

    public enum CheckDigitSchemes
    {
        TWO_MOD_11 = 0,
        ONE_MOD_10 = 1,
    }

    public enum SecurityLevels
    {
        NONE = 0,
        LEVEL_1 = 1,
        LEVEL_2 = 2,
        LEVEL_3 = 3,
    }

    /// <summary>Result of one read.</summary>
    public class ReaderData : IDisposable
    {
        private readonly ReaderDataTypes dataType;
        private readonly int maxLength;

        public ReaderData(ReaderDataTypes type, ReaderDataLengths length)
        {
            dataType = type;
            maxLength = (int)length;
            Result = Results.E_NOTREADY;
        }

        public Results Result { get; internal set; }
        public bool IsText { get { return dataType == ReaderDataTypes.Text; } }
        public string Text { get; internal set; }
        public DecoderTypes Type { get; internal set; }

        internal void Fill(string text, DecoderTypes type)
        {
            Text = text.Length > maxLength ? text.Substring(0, maxLength) : text;
            Type = type;
            Result = Results.SUCCESS;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Settings object of one decoder.</summary>
    public abstract class DecoderParamsAPI : API
    {
        private readonly string text;
        private readonly DecoderTypes type;

        protected DecoderParamsAPI(string text, DecoderTypes type)
        {
            this.text = text;
            this.type = type;
            Enabled = true;
        }

        public override string Text { get { return text; } }
        internal DecoderTypes DecoderType { get { return type; } }
        public bool Enabled { get; set; }
        public virtual bool IsSupported { get { return true; } }
    }

    /// <summary>A decoder with no settings beyond being enabled.</summary>
    public class DecoderAPI : DecoderParamsAPI
    {
        public DecoderAPI(string text, DecoderTypes type) : base(text, type)
        {
        }
    }

    public class Code39Decoder : DecoderAPI
    {
        public Code39Decoder() : base("Code 39", DecoderTypes.CODE39)
        {
            MinimumLength = 2;
            MaximumLength = 55;
        }

        [PropertyName("Min length"), PropertyRange(0, 55)]
        public int MinimumLength { get; set; }
        [PropertyName("Max length"), PropertyRange(0, 55)]
        public int MaximumLength { get; set; }
        [PropertyName("Verify check digit")]
        public bool VerifyCheckDigit { get; set; }
        [PropertyName("Full ASCII")]
        public bool FullAscii { get; set; }
    }

    public class Code128Decoder : DecoderAPI
    {
        public Code128Decoder() : base("Code 128", DecoderTypes.CODE128)
        {
            MinimumLength = 1;
            MaximumLength = 55;
            EAN128 = true;
        }

        [PropertyName("Min length"), PropertyRange(0, 55)]
        public int MinimumLength { get; set; }
        [PropertyName("Max length"), PropertyRange(0, 55)]
        public int MaximumLength { get; set; }
        [PropertyName("GS1-128")]
        public bool EAN128 { get; set; }
    }

    public class MsiDecoder : DecoderAPI
    {
        public MsiDecoder() : base("MSI", DecoderTypes.MSI)
        {
            Enabled = false;
            CheckDigitScheme = CheckDigitSchemes.ONE_MOD_10;
        }

        [PropertyName("Check digit scheme")]
        public CheckDigitSchemes CheckDigitScheme { get; set; }
        [PropertyName("Redundancy")]
        public int Redundancy { get; set; }
    }

    /// <summary>A decoder of another device model: the reader here does not support it.</summary>
    public class UnsupportedDecoder : DecoderAPI
    {
        public UnsupportedDecoder(string text, DecoderTypes type) : base(text, type)
        {
        }

        public override bool IsSupported { get { return false; } }
    }

    /// <summary>The reader's decoders, one property each.</summary>
    public class Decoders
    {
        public Decoders()
        {
            EAN8 = new DecoderAPI("EAN-8", DecoderTypes.EAN8);
            EAN13 = new DecoderAPI("EAN-13", DecoderTypes.EAN13);
            UPCA = new DecoderAPI("UPC-A", DecoderTypes.UPCA);
            UPCE0 = new DecoderAPI("UPC-E0", DecoderTypes.UPCE0);
            CODE39 = new Code39Decoder();
            CODE128 = new Code128Decoder();
            I2OF5 = new DecoderAPI("Interleaved 2 of 5", DecoderTypes.I2OF5);
            MSI = new MsiDecoder();
            QRCODE = new DecoderAPI("QR Code", DecoderTypes.QRCODE);
            DATAMATRIX = new UnsupportedDecoder("Data Matrix", DecoderTypes.DATAMATRIX);
        }

        public DecoderAPI EAN8 { get; private set; }
        public DecoderAPI EAN13 { get; private set; }
        public DecoderAPI UPCA { get; private set; }
        public DecoderAPI UPCE0 { get; private set; }
        public Code39Decoder CODE39 { get; private set; }
        public Code128Decoder CODE128 { get; private set; }
        public DecoderAPI I2OF5 { get; private set; }
        public MsiDecoder MSI { get; private set; }
        public DecoderAPI QRCODE { get; private set; }
        public DecoderAPI DATAMATRIX { get; private set; }

        internal IEnumerable<DecoderParamsAPI> All()
        {
            return new DecoderParamsAPI[] { EAN8, EAN13, UPCA, UPCE0, CODE39, CODE128, I2OF5, MSI, QRCODE, DATAMATRIX };
        }
    }

    /// <summary>Settings shared by the UPC/EAN decoders.</summary>
    public class UPCEAN_Params : API
    {
        public override string Text { get { return "UPC/EAN"; } }

        [PropertyName("Convert UPC-E to UPC-A")]
        public bool ConvertUPCEtoA { get; set; }
        [PropertyName("Bookland")]
        public bool Bookland { get; set; }
        [PropertyName("Security level")]
        public SecurityLevels SecurityLevel { get; set; }
    }

    public class Reader : IDisposable
    {
        private readonly Dictionary<DecoderTypes, bool> committed = new Dictionary<DecoderTypes, bool>();
        private readonly Queue<ReaderData> results = new Queue<ReaderData>();
        private ReaderData pending;
        private bool enabled;

        public Reader()
        {
            Decoders = new Decoders();
            UPCEAN = new UPCEAN_Params();
            Actions = new ReaderActions(this);
            Commit();
        }

        public Decoders Decoders { get; private set; }
        public UPCEAN_Params UPCEAN { get; private set; }
        public ReaderActions Actions { get; private set; }

        public event EventHandler ReadNotify;

        public ReaderData GetNextReaderData()
        {
            return results.Count > 0 ? results.Dequeue() : null;
        }

        /// <summary>Gives a label to the scanner; true when it was read.</summary>
        public bool Present(string text, DecoderTypes type)
        {
            bool on;
            if (!enabled || pending == null || !committed.TryGetValue(type, out on) || !on)
                return false;
            ReaderData data = pending;
            pending = null;
            data.Fill(text, type);
            results.Enqueue(data);
            EventHandler handler = ReadNotify;
            if (handler != null)
                handler(this, EventArgs.Empty);
            return true;
        }

        private void Commit()
        {
            committed.Clear();
            foreach (DecoderParamsAPI decoder in Decoders.All())
                committed[decoder.DecoderType] = decoder.IsSupported && decoder.Enabled;
        }

        public void Dispose()
        {
            enabled = false;
            pending = null;
        }

        public class ReaderActions
        {
            private readonly Reader reader;

            internal ReaderActions(Reader reader)
            {
                this.reader = reader;
            }

            public void Enable()
            {
                reader.enabled = true;
            }

            public void Disable()
            {
                reader.enabled = false;
                reader.pending = null;
            }

            public void Read(ReaderData data)
            {
                if (!reader.enabled)
                    throw new InvalidOperationException("The reader is not enabled.");
                data.Result = Results.E_NOTREADY;
                reader.pending = data;
            }

            public void Flush()
            {
                if (reader.pending != null)
                    reader.pending.Result = Results.CANCELED;
                reader.pending = null;
            }

            public void SetParameters()
            {
                reader.Commit();
            }
        }
    }
}
