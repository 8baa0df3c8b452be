/*
 * Decodes and encodes the payload of an ISO 15693 tag memory. The payload is one DSFID octet
 * (2-bit access method, reserved bit, 5-bit data format) followed by data elements. Each element
 * has a header with a long-length flag, a 3-bit compaction code and a tag, then a length octet and
 * the compacted value. The public Decode overloads pass a BitStream to
 * BinaryCoding.Decode_Private, which checks the DSFID, picks a root OID and reads elements until a
 * zero tag or the end of the stream; per-element problems become warnings and a fatal read error
 * becomes the error string. Encode writes the DSFID, then encodes each valid element's value with
 * the narrowest scheme or an OID-specific handler into a scratch stream to learn its length, and
 * appends header, length and data. The ISIL reader and writer use a shift/latch code over three
 * character tables built once in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Alnotor.RFID.ISO {
    /// <summary>
    /// <para>Представляет область памяти кода ISO 15693. Область памяти ISO 15693 является полезной нагрузкой кода,
    /// и содержит идентификатор применения DSFID, за которым следуют элементы с данными (<see cref="DataElement"/>).</para>
    /// </summary>
    public class MemoryBank {
        /// <summary>
        /// errorString marks a fatal failure and makes IsValid false; warningString collects
        /// per-element problems found while decoding and leaves IsValid unchanged.
        /// </summary>
        internal string errorString;
        internal string warningString;

        /// <summary>
        /// Hex text of the decoded input, set by the Decode overloads after parsing; it stays null
        /// for banks built through the constructors, which makes GetHashCode return 0.
        /// </summary>
        private string binaryString;

        internal bool isValid = true;

        /// <summary>
        /// Replaced by the internal constructor; FromError leaves this default instance and the
        /// empty element collection in place.
        /// </summary>
        private BinaryCoding.DSFID       dsfid        = new BinaryCoding.DSFID();
        private DataElementCollection    dataElements = new DataElementCollection();

        /// <summary>
        /// Used by Decode_NonDirectory, which then fills dataElements through the private field.
        /// </summary>
        internal MemoryBank(BinaryCoding.DSFID dsfid) {
            this.dsfid = dsfid;
        }

        private MemoryBank(string errorString) {
            this.errorString = errorString;
        }

        /// <summary>
        /// Warnings alone keep a bank valid; only a non-null errorString or a cleared isValid flag
        /// makes it invalid.
        /// </summary>
        public bool IsValid => isValid && (errorString == null);
        /// <summary>
        /// Reports the fatal error when present, otherwise the "; "-joined warnings, or null when
        /// there are neither.
        /// </summary>
        public string ErrorString => errorString ?? warningString;
        internal BinaryCoding.DSFID DSFID => dsfid;
        public string BinaryString => binaryString;
        public DataElementCollection DataElements => dataElements;

        /// <summary>
        /// For an error bank the message is returned so the bank prints its failure; otherwise the
        /// default type name is returned.
        /// </summary>
        public override string ToString() {
            if (errorString != null)
                return errorString;

            return base.ToString();
        }

        /// <summary>
        /// Парсит содержимое кода
        /// </summary>
        /// <param name="hexString">hex-значения ячеек памяти кода, заполненных на предприятии-изготовителе</param>
        public static MemoryBank Decode(string hexString) {
            // Throwing variant: any exception from the DSFID checks or from reading propagates to
            // the caller instead of producing an error bank.
            return Decode(hexString, true);
        }

        /// <summary>
        /// Парсит содержимое кода
        /// </summary>
        /// <param name="hexString">hex-значения ячеек памяти кода, заполненных на предприятии-изготовителе</param>
        /// <param name="throwException">определяет, будет ли выброшено исключение при возникновении ошибки</param>
        public static MemoryBank Decode(string hexString, bool throwException) {
            // With throwException false, a failure comes back as a FromError bank whose message is
            // the exception text; binaryString is still set on that bank.
            var memoryBank = BinaryCoding.Decode_Private(new BitStream(hexString), throwException);
            memoryBank.binaryString = hexString;
            return memoryBank;
        }

        /// <summary>
        /// Парсит содержимое кода
        /// </summary>
        /// <param name="bytes">hex-значения ячеек памяти кода, заполненных на предприятии-изготовителе</param>
        /// <param name="throwException">определяет, будет ли выброшено исключение при возникновении ошибки</param>
        public static MemoryBank Decode(byte[] bytes, bool throwException) {
            var memoryBank = BinaryCoding.Decode_Private(new BitStream(bytes), throwException);
            // Here binaryString is derived from the input bytes rather than taken from a
            // caller-supplied string.
            memoryBank.binaryString = HexString.GetBinaryString(bytes);
            return memoryBank;
        }

        /// <summary>
        /// Парсит содержимое кода
        /// </summary>
        /// <param name="bytes">hex-значения ячеек памяти кода, заполненных на предприятии-изготовителе</param>
        public static MemoryBank Decode(byte[] bytes) {
            return Decode(new BitStream(bytes));
        }

        /// <summary>
        /// Парсит содержимое кода
        /// </summary>
        /// <param name="stream">hex-значения ячеек памяти кода, заполненных на предприятии-изготовителе</param>
        public static MemoryBank Decode(BitStream stream) {
            var memoryBank = BinaryCoding.Decode_Private(stream, true);
            // The hex text is built from stream.ToBytesArray() after the decode has read from the
            // stream.
            memoryBank.binaryString = HexString.GetBinaryString(stream.ToBytesArray());
            return memoryBank;
        }

        /// <summary>
        /// Парсит содержимое кода
        /// </summary>
        /// <param name="stream">hex-значения ячеек памяти кода, заполненных на предприятии-изготовителе</param>
        /// <param name="accessMethod">Метод хранения данных в коде, <see cref="DSFID.AccessMethod"/></param>
        /// <param name="dataFormat">Схема проектирования кода, <see cref="DSFID.DataFormat"/></param>
        public static MemoryBank Decode(BitStream stream, DSFID.AccessMethod accessMethod, DSFID.DataFormat dataFormat) {
            // No DSFID octet is read: the caller supplies access method and data format, so the
            // stream must start at the first data element.
            var memoryBank = BinaryCoding.Decode_Private(stream, true, accessMethod, dataFormat);
            memoryBank.binaryString = HexString.GetBinaryString(stream.ToBytesArray());
            return memoryBank;
        }

        /// <summary>
        /// Кодирование данных для записи в контроллер
        /// </summary>
        public byte[] Encode() {
            // Defaults to byte-aligned output with the DSFID octet in front.
            return Encode(false);
        }

        /// <summary>
        /// Кодирование данных для записи в контроллер
        /// </summary>
        /// <param name="alignToWords">Выравнивание по Word</param>
        public byte[] Encode(bool alignToWords) {
            return Encode(alignToWords, true);
        }

        /// <summary>
        /// Кодирование данных для записи в контроллер
        /// </summary>
        /// <param name="alignToWords">Выравнивание по Word</param>
        /// <param name="writeDSFID">Наличие идентификатора DSFID</param>
        public byte[] Encode(bool alignToWords, bool writeDSFID) {
            // Throws NotImplementedException when the bank's access method is not NonDirectory;
            // elements whose IsValid is false are left out of the output.
            return BinaryCoding.Encode_Private(this, alignToWords, writeDSFID);
        }

        /// <summary>
        /// The hash follows only the hex text of the decoded input, so every bank built in code,
        /// with no binaryString, hashes to 0 whatever its elements.
        /// </summary>
        public override int GetHashCode() {
            if (string.IsNullOrEmpty(binaryString))
                return 0;
            return binaryString.GetHashCode();
        }

        /// <summary>
        /// Produces a bank whose IsValid is false and whose ToString and ErrorString return the
        /// given message; DSFID and elements stay at their defaults.
        /// </summary>
        public static MemoryBank FromError(string error) {
            return new MemoryBank(error);
        }

        /// <summary>
        /// Static bit-level codec for the memory bank: value compaction schemes, element headers
        /// and the ISIL shift/latch code.
        /// </summary>
        internal class BinaryCoding {
            // Table 39 — 4-bit BCD set
            private static readonly char[] FourBitNumericSet = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '-', '+', 'C', 'D', 'E', '\0' };
            /// <summary>
            /// These bounds are used by DetermineCompactionScheme; its upper checks use a strict
            /// less-than, so '_' and '~' fall outside the 5-bit, 6-bit and ASCII ranges, while 0xFF
            /// stays inside the 8-bit range.
            /// </summary>
            private const char fiveBitsMinChar               = 'A';
            private const char fiveBitsMaxChar               = '_';

            private const char sixBitsMinChar                = ' ';
            private const char sixBitsMaxChar                = '_';

            private const char asciiMinChar                  = '\x0000';
            private const char asciiMaxChar                  = '~';

            private const char ansiMinChar                   = '\x0000';
            private const char ansiMaxChar                   = '\x00FF';

            /// <summary>
            /// The numeric values are the 3-bit compaction codes stored in each element header and
            /// switched on by ReadCompactedValue and WriteCompactedValue.
            /// </summary>
            internal enum CompactionScheme {
                ApplicationDefined      = 0,
                Integer                 = 1,
                NumericString           = 2,
                UppercaseAlphabetic     = 3,
                UppercaseAlphaNumeric   = 4,
                ASCII                   = 5,
                Unaltered8Bit           = 6,
                UTF8                    = 7,
            }

            /// <summary>
            /// Control markers for the ISIL tables, placed at 0xFA..0xFF so they can share the char
            /// dictionaries with printable characters; none of the tables maps a code to Null.
            /// </summary>
            const char Null             = '\x0000';
            const char LatchLower       = '\x00FA';
            const char ShiftLower       = '\x00FB';
            const char LatchNumeric     = '\x00FC';
            const char ShiftNumeric     = '\x00FD';
            const char LatchUpper       = '\x00FE';
            const char ShiftUpper       = '\x00FF';

            /// <summary>
            /// Two-way code table for one ISIL character set. Width is the code size in bits.
            /// ShiftTo and LatchTo are the markers another table writes to switch into this one for
            /// one character or permanently.
            /// </summary>
            class Lookup {
                Dictionary<byte, char> byteToChar = new Dictionary<byte, char>();
                Dictionary<char,byte> charToByte  = new Dictionary<char, byte>();

                public Lookup(int width, char shiftTo, char latchTo) {
                    Width      = width;
                    ShiftTo    = shiftTo;
                    LatchTo    = latchTo;
                }

                public int Width    {get; private set;}
                public char ShiftTo {get; private set;}
                public char LatchTo {get; private set;}

                /// <summary>
                /// The indexers throw KeyNotFoundException for an absent char or code, which is why
                /// WriteISIL checks Contains before looking up.
                /// </summary>
                public byte this[char c] {
                    get {return charToByte[c];}
                }

                public char this[byte b] {
                    get {return byteToChar[b];}
                }

                public bool Contains(char c) {
                    return charToByte.ContainsKey(c);
                }

                /// <summary>
                /// Both dictionaries reject duplicates, so each code and each char can be added
                /// only once per table.
                /// </summary>
                public void Add(byte b, char c) {
                    charToByte.Add(c, b);
                    byteToChar.Add(b, c);
                }

                public void Add(string bits, char c) {
                    Add(FromBinary(bits), c);
                }

                /// <summary>
                /// Adds a contiguous run in which codes from bitsA to bitsZ map to consecutive
                /// chars starting at cA; 00001..11010 with 'A' gives the 26 entries 'A'..'Z'.
                /// </summary>
                public void Add(string bitsA, char cA, string bitsZ, char cZ) {
                    byte a = FromBinary(bitsA),
                         z = FromBinary(bitsZ);

                    for (byte b = a;  b <= z;  b++, cA++)
                        Add(b, cA);
                }

                /// <summary>
                /// Parses a string of '0' and '1' most significant bit first: for "11010" test
                /// starts at 16, and the set bits 16, 8 and 2 give 26.
                /// </summary>
                static byte FromBinary (string bits) {
                    byte ret = 0;
                    byte test = (byte) (1 << (bits.Length - 1));

                    foreach (char c in bits) {
                        if (c == '1')
                            ret |= test;
                        test >>= 1;
                    }
                    return ret;
                }
            }

            /// <summary>
            /// The three ISIL tables; reading and writing both start in UppercaseSet.
            /// </summary>
            private static Lookup UppercaseSet = new Lookup (5, ShiftUpper, LatchUpper);

            private static Lookup LowercaseSet = new Lookup (5, ShiftLower, LatchLower);

            private static Lookup NumericSet   = new Lookup (4, ShiftNumeric, LatchNumeric);

            /// <summary>
            /// Fills all 32 five-bit codes of the two letter tables and all 16 four-bit codes of
            /// the numeric table; the top four codes of each table are shift and latch markers into
            /// the other two tables.
            /// </summary>
            static BinaryCoding () {
                UppercaseSet.Add ("00000",     '-');
                UppercaseSet.Add ("00001", 'A', "11010", 'Z');
                UppercaseSet.Add ("11011",     ':');
                UppercaseSet.Add ("11100",     LatchLower);
                UppercaseSet.Add ("11101",     ShiftLower);
                UppercaseSet.Add ("11110",     LatchNumeric);
                UppercaseSet.Add ("11111",     ShiftNumeric);

                LowercaseSet.Add ("00000",     '-');
                LowercaseSet.Add ("00001", 'a', "11010", 'z');
                LowercaseSet.Add ("11011",     '/');
                LowercaseSet.Add ("11100",     LatchUpper);
                LowercaseSet.Add ("11101",     ShiftUpper);
                LowercaseSet.Add ("11110",     LatchNumeric);
                LowercaseSet.Add ("11111",     ShiftNumeric);

                NumericSet.Add   ( "0000", '0', "1001", '9');
                NumericSet.Add   ( "1010",     '-');
                NumericSet.Add   ( "1011",     ':');
                NumericSet.Add   ( "1100",     LatchUpper);
                NumericSet.Add   ( "1101",     ShiftUpper);
                NumericSet.Add   ( "1110",     LatchLower);
                NumericSet.Add   ( "1111",     ShiftLower);
            }

            /// <summary>
            /// Signatures of per-OID codecs on RelativeOid; when present they replace compaction,
            /// with length given in bits when reading.
            /// </summary>
            public delegate string CustomDecodeHandler (BitStream bits, int length);
            public delegate void   CustomEncodeHandler (BitStream bits, string value);

            /// <summary>
            /// Picks the narrowest scheme whose alphabet holds every char, trying the all-digit
            /// forms first; a null or empty value falls back to Unaltered8Bit.
            /// </summary>
            internal static CompactionScheme DetermineCompactionScheme (string value) {
                // No attempt has been made to optimize this routine.
                if (String.IsNullOrEmpty (value))
                    return CompactionScheme.Unaltered8Bit;

                // Will the data string fit into the values from the numeric only set?
                bool isNumeric = true;

                foreach (char c in value) {
                    if (!Char.IsDigit (c)) {
                        isNumeric = false;
                        break;
                    }
                }

                // Integer needs 2 to 19 digits and no leading zero; 19 digits stay below the ulong
                // maximum. "12345" becomes Integer, while "0123" and "7" become NumericString.
                if (isNumeric) {
                    if ((value.Length > 1) && (value.Length <= 19) && (value[0] != '0')) {
                        return CompactionScheme.Integer;
                    } else {
                        return CompactionScheme.NumericString;
                    }
                }

                // Each flag only moves from true to false. Scanning stops at the first char above
                // 0xFF; by then every narrower flag has also failed for that char, which leaves
                // UTF8.
                bool isNumericOnly               = true,
                     isUpperAlphaOnly            = true,
                     isUpperAlphaNumericOnly     = true,
                     isAsciiOnly                 = true,
                     is8bitOnly                  = true;

                foreach (char c in value) {
                    if (isNumericOnly)            { isNumericOnly            = ((Array.IndexOf (FourBitNumericSet, c) >= 0)); }
                    if (isUpperAlphaOnly)         { isUpperAlphaOnly         = ((c >= fiveBitsMinChar) && (c < fiveBitsMaxChar)); }
                    if (isUpperAlphaNumericOnly)  { isUpperAlphaNumericOnly  = ((c >= sixBitsMinChar)  && (c < sixBitsMaxChar)); }
                    if (isAsciiOnly)              { isAsciiOnly              = ((c >= asciiMinChar)     && (c < asciiMaxChar)); }
                    // The continue keeps scanning while the widest 8-bit test still holds; a char
                    // that fails it reaches the break below and ends the loop.
                    if (is8bitOnly)               { is8bitOnly               = ((c >= ansiMinChar)      && (c <= ansiMaxChar));              if (is8bitOnly)              continue; }
                    break;
                }

                // The tests run from the narrowest alphabet to the widest; "12-34" is not all
                // digits but fits the BCD set, so it becomes NumericString.
                if (isNumericOnly)           return CompactionScheme.NumericString;
                if (isUpperAlphaOnly)        return CompactionScheme.UppercaseAlphabetic;
                // A value ending in a space goes to ASCII because the 6-bit reader strips one
                // trailing space as padding and would lose it.
                if (isUpperAlphaNumericOnly) return (value[value.Length - 1] == ' ') ? CompactionScheme.ASCII : CompactionScheme.UppercaseAlphaNumeric;
                if (isAsciiOnly)             return CompactionScheme.ASCII;
                if (is8bitOnly)              return CompactionScheme.Unaltered8Bit;

                return CompactionScheme.UTF8;
            }

            /// <summary>
            /// compactionCode comes from the 3 header bits, so only 0..7 occur; code 0 has no
            /// generic decoder here and needs an OID DecodeHandler instead.
            /// </summary>
            static string ReadCompactedValue (BitStream bits, int length, int compactionCode) {
                switch ((CompactionScheme) compactionCode) {
                    case CompactionScheme.ApplicationDefined:    throw new NotSupportedException();
                    case CompactionScheme.Integer:               return ReadInteger       (bits, length).ToString();
                    case CompactionScheme.NumericString:         return ReadNumericString (bits, length);
                    case CompactionScheme.UppercaseAlphabetic:   return Read5BitString    (bits, length);
                    case CompactionScheme.UppercaseAlphaNumeric: return Read6BitString    (bits, length);
                    case CompactionScheme.ASCII:                 return ReadASCIIString   (bits, length);
                    case CompactionScheme.Unaltered8Bit:         return ReadANSIString    (bits, length);
                    case CompactionScheme.UTF8:                  return ReadUTF8String    (bits, length);
                    default:                                    throw new ArgumentException();
                }
            }

            /// <summary>
            /// Integer values go through UInt64.Parse, which throws for non-digits or values too
            /// large for ulong.
            /// </summary>
            static void WriteCompactedValue (BitStream bits, string value, CompactionScheme compactionScheme) {
                switch (compactionScheme) {
                    case CompactionScheme.ApplicationDefined:    throw new NotSupportedException();
                    case CompactionScheme.Integer:               WriteInteger       (bits, UInt64.Parse (value)); break;
                    case CompactionScheme.NumericString:         WriteNumericString (bits, value);    break;
                    case CompactionScheme.UppercaseAlphabetic:   Write5BitString    (bits, value);    break;
                    case CompactionScheme.UppercaseAlphaNumeric: Write6BitString    (bits, value);    break;
                    case CompactionScheme.ASCII:                 WriteASCIIString   (bits, value);    break;
                    case CompactionScheme.Unaltered8Bit:         WriteANSIString    (bits, value);    break;
                    case CompactionScheme.UTF8:                  WriteUTF8String    (bits, value);    break;
                    default:                                    throw new ArgumentException();
                }
            }

            /// <summary>
            /// Reads the whole field as one unsigned number; length is the element length in bits.
            /// </summary>
            public static ulong ReadInteger (BitStream bits, int length) {
                return (ulong) bits.Read (length);
            }

            /// <summary>
            /// Writes the value in as few whole bytes as it needs. On a little-endian platform,
            /// reversing the BitConverter output puts the most significant byte first; the leading
            /// zero bytes are counted and the rest sets the width. For 1000 (0x03E8) six bytes are
            /// zero, so 16 bits are written; for 0 all eight are zero and the width is 0.
            /// </summary>
            public static void WriteInteger (BitStream bits, ulong value) {
                byte[] ba = BitConverter.GetBytes (value);
                Array.Reverse (ba);

                int i;

                for (i = 0; i < ba.Length;  i++)
                    if (ba[i] != 0)
                        break;

                int len = ba.Length - i;

                bits.Write (value, len * 8);
            }

            /// <summary>
            /// Read a numeric string encoded in four-bit BCD using Table-39
            /// </summary>
            public static string ReadNumericString (BitStream bits, int length) {
                // Reads whole nibbles only; code 15 is the pad nibble and is dropped, and every
                // other code maps through FourBitNumericSet.
                StringBuilder builder = new StringBuilder (length / 4 + 1);

                for (int i = 0;  i + 4 <= length;  i += 4) {
                    byte b = (byte) bits.Read (4);

                    if (b < 15)
                        builder.Append (FourBitNumericSet[b]);
                }

                return builder.ToString();
            }

            /// <summary>
            /// Writes one nibble per char, plus a 0xF pad nibble when the count is odd, so "123"
            /// takes 16 bits and the value ends on a byte boundary.
            /// </summary>
            public static void WriteNumericString (BitStream bits, string value) {
                foreach (char c in value) {
                    int index = Array.IndexOf (FourBitNumericSet, c);

                    if (index >= 0)
                        bits.Write ((ulong) index, 4);
                    else
                        throw new ArgumentException (String.Format (SR.Illegal_char_for_encoding, c, "4-bit BCD", value), nameof(value));
                }

                if (value.Length % 2 != 0)
                    bits.Write (0x0f, 4);
            }

            /// <summary>
            /// Each 5-bit code c becomes (c | 0x40), so 1 gives 'A' and 26 gives 'Z'. Code 0 is
            /// padding and is skipped. Leftover bits shorter than a code are consumed so the stream
            /// stops at the element's end.
            /// </summary>
            public static string Read5BitString (BitStream bits, int length) {
                StringBuilder builder = new StringBuilder (length / 5 + 1);

                int i;

                for (i = 0;  i + 5 <= length;  i += 5) {
                    byte b = (byte) bits.Read (5);

                    if (b > 0)
                        builder.Append ((char) (b | 0x40));
                }

                if (i < length)
                    bits.Read (length - i);

                if (builder[builder.Length - 1] == '@')
                    builder.Remove (builder.Length - 1, 1);

                return builder.ToString();
            }

            /// <summary>
            /// c &amp; 0x1f reverses the reader's mapping, e.g. 'A' (0x41) becomes 1; chars from
            /// 'A' up to '^' are accepted.
            /// </summary>
            public static void Write5BitString (BitStream bits, string str) {
                foreach (char c in str) {
                    if ((c < 'A') || (c >= 0x5F))
                        throw new ArgumentException (String.Format (SR.Illegal_char_for_encoding, c, "5-bit", str),  nameof (str));

                    ulong val = (ulong) (c & 0x1f);

                    bits.Write (val, 5);
                }

                // Zero-pads to a byte boundary: "AB" uses 10 bits and gets 6 zero bits, which the
                // reader sees as one skipped code 0 plus a 1-bit remainder.
                int extraBits = str.Length * 5 % 8;

                if (extraBits > 0)
                    bits.Write (0x00, 8 - extraBits);
            }

            /// <summary>
            /// Codes 0x20..0x3F stand for themselves (space to '?'); codes below 0x20 get 0x40
            /// added, covering '@' to '_'.
            /// </summary>
            public static string Read6BitString (BitStream bits, int length) {
                StringBuilder builder = new StringBuilder (length / 6 + 1);

                int i;

                for (i = 0;  i + 6 <= length;  i += 6) {
                    byte b = (byte) bits.Read (6);

                    if ((b & 0x20) != 0)
                        builder.Append ((char) b);
                    else
                        builder.Append ((char) (b | 0x40));
                }

                if (i < length)
                    bits.Read (length - i);

                if (builder[builder.Length - 1] == ' ')
                    builder.Remove (builder.Length - 1, 1);

                return builder.ToString();
            }

            /// <summary>
            /// c &amp; 0x3f keeps space through '?' as 0x20..0x3F and folds 'A' (0x41) to 0x01,
            /// matching the reader.
            /// </summary>
            public static void Write6BitString (BitStream bits, string str) {
                foreach (char c in str) {
                    if ((c < ' ') || (c >= 0x5F))
                        throw new ArgumentException (String.Format (SR.Illegal_char_for_encoding, c, "6-bit", str), nameof (str));

                    ulong val = (ulong) (c & 0x3f);
                    bits.Write (val, 6);
                }

                // Pads with a 1 bit and then zeros to the byte boundary. Since 6n mod 8 is 0, 2, 4
                // or 6, the pad is 6, 4 or 2 bits. For "ABC" (18 bits) the pad is 100000, which
                // the reader decodes as a trailing space and then removes.
                int extraBits = (str.Length * 6) % 8;

                if (extraBits > 0) {
                    bits.Write (true);

                    if (extraBits < 7)
                        bits.Write (0, 7 - extraBits);
                }
            }

            /// <summary>
            /// Drops code 0 and 0x7F, so padding read as a full 7-bit code adds nothing; leftover
            /// bits shorter than 7 are consumed.
            /// </summary>
            public static string ReadASCIIString (BitStream bits, int length) {
                StringBuilder builder = new StringBuilder (length / 7 + 1);

                int i;

                for (i = 0;  i + 7 <= length;  i += 7) {
                    byte b = (byte) bits.Read (7);

                    if ((b != 0) && (b <= 0x7e))
                        builder.Append ((char) b);
                }

                if (i < length)
                    bits.Read (length - i);

                if (builder[builder.Length - 1] == '~')
                    builder.Remove (builder.Length - 1, 1);

                return builder.ToString();
            }

            /// <summary>
            /// Accepts chars 0x00 to 0x7D, the same range DetermineCompactionScheme allows for
            /// ASCII, and writes 7 bits each.
            /// </summary>
            public static void WriteASCIIString (BitStream bits, string str) {
                foreach (char c in str) {
                    if ((c < 0) || (c >= 0x7E))
                        throw new ArgumentException (String.Format (SR.Illegal_char_for_encoding, c, "ASCII", str), nameof (str));

                    ulong val = (ulong) (c & 0x7f);
                    bits.Write (val, 7);
                }

                // Pads 7n bits to a byte boundary with a field written from 0x7F; "AB" (14 bits)
                // gets 2 pad bits, while 8 chars fill 56 bits exactly.
                int extraBits = (str.Length * 7) % 8;

                if (extraBits > 0)
                    bits.Write (0x7F, 8 - extraBits);
            }

            /// <summary>
            /// One char per octet, with the byte value as the code point; the length is a multiple
            /// of 8 when called from ReadDataElement.
            /// </summary>
            public static string ReadANSIString (BitStream bits, int length) {
                var builder = new System.Text.StringBuilder (length / 8 + 1);

                for (int i = 0;  i < length;  i += 8) {
                    byte b = (byte) bits.Read (8);
                    builder.Append ((char) b);
                }

                return builder.ToString();
            }

            /// <summary>
            /// No padding is needed because each char takes exactly one byte; chars above 0xFF are
            /// rejected.
            /// </summary>
            public static void WriteANSIString (BitStream bits, string str) {
                foreach (char c in str) {
                    if ((c < 0) || (c > 0xFF))
                        throw new ArgumentException (String.Format (SR.Illegal_char_for_encoding, c, "ANSI", str),  nameof (str));

                    ulong val = (ulong) (c & 0xff);
                    bits.Write (val, 8);
                }
            }

            /// <summary>
            /// Decodes length / 8 whole bytes with Encoding.UTF8; a trailing partial byte, if any,
            /// is not read.
            /// </summary>
            public static string ReadUTF8String (BitStream bits, int length) {
                int byteLength = length / 8;

                byte[] bytes = new byte [byteLength];


                for (int i = 0;  i < byteLength;  i++) {
                    byte b = (byte) bits.Read (8);
                    bytes[i] = b;
                }

                return Encoding.UTF8.GetString (bytes, 0, bytes.Length);
            }

            /// <summary>
            /// Writes the UTF-8 bytes of the value 8 bits each, so the bit length is a whole number
            /// of bytes.
            /// </summary>
            public static void WriteUTF8String (BitStream bits, string str) {
                foreach (byte b in Encoding.UTF8.GetBytes (str))
                    bits.Write (b, 8);
            }

            /// <summary>
            /// Holds the two DSFID fields of a bank. It shares its name with the
            /// Alnotor.RFID.ISO.DSFID type, which is why the enums are written with their full
            /// names inside BinaryCoding.
            /// </summary>
            internal class DSFID {
                public Alnotor.RFID.ISO.DSFID.AccessMethod AccessMethod {get; set;}
                public Alnotor.RFID.ISO.DSFID.DataFormat   DataFormat   {get; set;}
            }

            /// <summary>
            /// The DSFID octet is read most significant bit first as 2 bits access method, 1
            /// reserved bit and 5 bits data format, the same layout Encode_Private writes.
            /// </summary>
            internal static MemoryBank Decode_Private(BitStream bits, bool throwException) {
                try {
                    Alnotor.RFID.ISO.DSFID.AccessMethod accessMethod = (Alnotor.RFID.ISO.DSFID.AccessMethod) (byte) bits.Read (2);
                    bits.Read(); // Reserved bit
                    Alnotor.RFID.ISO.DSFID.DataFormat   dataFormat   = (Alnotor.RFID.ISO.DSFID.DataFormat  ) (byte) bits.Read (5);

                    return Decode_Private(bits, throwException, accessMethod, dataFormat);
                } catch (Exception e) when (!throwException) {
                    // The when filter lets the exception escape when throwException is true;
                    // otherwise its message becomes an error bank.
                    return MemoryBank.FromError (e.Message);
                }
            }

            internal static MemoryBank Decode_Private(BitStream bits, bool throwException, Alnotor.RFID.ISO.DSFID.AccessMethod accessMethod, Alnotor.RFID.ISO.DSFID.DataFormat dataFormat) {
                try {
                    // Only the non-directory access method is decoded. Each of the three supported
                    // data formats selects a root OID, which RelativeOid.GetOid uses to resolve
                    // tags.
                    if (accessMethod != Alnotor.RFID.ISO.DSFID.AccessMethod.NonDirectory)
                        throw new NotImplementedException(string.Format(SR.accessMethod_not_implemented, accessMethod.ToString()));
                    RootOid rootOid;
                    if (dataFormat == Alnotor.RFID.ISO.DSFID.DataFormat.Iso28560)
                        rootOid = RootOid.ISO28560;
                    else if (dataFormat == Alnotor.RFID.ISO.DSFID.DataFormat.Di)
                        rootOid = RootOid.ANSI_MH10_8_2;
                    else if (dataFormat == Alnotor.RFID.ISO.DSFID.DataFormat.AnsiDiMappingTable)
                        rootOid = RootOid.ANSI_MH10_8_2_Optimised;
                    else
                        throw new NotImplementedException(string.Format(SR.dataFormat_not_implemented, dataFormat.ToString()));

                    return Decode_NonDirectory(bits, dataFormat, rootOid);
                } catch (Exception e) when (!throwException) {
                    return MemoryBank.FromError(e.Message);
                }
            }

            /// <summary>
            /// Reads elements back to back until the stream reports EOF or a zero tag returns null.
            /// </summary>
            private static MemoryBank Decode_NonDirectory(BitStream bits, Alnotor.RFID.ISO.DSFID.DataFormat dataFormat, RootOid rootOid) {
                MemoryBank mb = new MemoryBank(new DSFID {
                    DataFormat = dataFormat,
                    AccessMethod = Alnotor.RFID.ISO.DSFID.AccessMethod.NonDirectory,
                });

                while (!bits.IsEOF()) {
                    try {
                        var dataElement = BinaryCoding.ReadDataElement(bits, Alnotor.RFID.ISO.DSFID.AccessMethod.NonDirectory, rootOid);
                        if (dataElement == null)
                            break;

                        mb.dataElements.Add(dataElement);
                        // Element-level problems become warnings joined with "; ", so the bank
                        // stays valid while ErrorString still reports them.
                        if (dataElement.ErrorString != null) {
                            if (string.IsNullOrEmpty(mb.warningString))
                                 mb.warningString = dataElement.ErrorString;
                            else mb.warningString += "; " + dataElement.ErrorString;
                        }
                    }
                    catch(Exception e) {
                        // An exception that escapes ReadDataElement is fatal: its message becomes
                        // errorString, the elements read so far are kept, and reading stops.
                        mb.errorString = e.Message;
                        break;
                    }
                }
                return mb;
            }

            /// <summary>
            /// The header octet holds 1 flag bit for the long length form, 3 bits of compaction
            /// code and 4 bits of data tag. Tag 0 ends the element list, tags 1..14 name an OID
            /// directly, and 15 announces an extended tag.
            /// </summary>
            static DataElement ReadDataElement (BitStream bits, Alnotor.RFID.ISO.DSFID.AccessMethod accessMethod, RootOid rootOid) {
                RelativeOid relativeOid = null;
                DataElement dataElement = null;

                try {
                    bool longEncokeLength = bits.Read();
                    int compactionCode = (int) bits.Read (3);

                    int dataTag = (int) bits.Read (4);

                    if (dataTag == 0)
                        return null;

                    if (dataTag < 15)
                        relativeOid = RelativeOid.GetOid (rootOid, dataTag);

                    // With the flag set, one extra octet follows the 4-bit tag; it is read and
                    // discarded here.
                    if (longEncokeLength) {
                        bits.Read (8);
                    }
                    // In an extended tag, a leading 0 bit means the next 7 bits hold tag minus 15,
                    // so 0 then 5 gives tag 20. A leading 1 bit means the 7 bits hold the count of
                    // following tag octets plus one, and 0 there is rejected.
                    if (dataTag == 0xf) {
                        if (!bits.Read()) {
                            dataTag = (int) bits.Read (7) + 0x0f;
                        } else {
                            int additionalLength = (int) bits.Read(7) - 1;

                            if (additionalLength == -1)
                                throw new System.ArgumentException("RELATIVE-OID length < 0");

                            dataTag = (int) bits.Read (additionalLength * 8);
                        }

                        relativeOid = RelativeOid.GetOid (rootOid, dataTag);
                    }

                    // Tags without a registered OID still decode, under a placeholder named
                    // Unknown.
                    if (relativeOid == null)
                        relativeOid = new RelativeOid(rootOid, dataTag, "Unknown", SR.Unknown);

                    dataElement = ReadDataElement (bits, relativeOid, compactionCode);
                } catch (IndexOutOfRangeException) {
                    // An IndexOutOfRangeException is treated as running past the data. The element
                    // is kept with an end-of-memory error, and the rest of the stream is read so
                    // the caller's EOF check stops the loop.
                    if (relativeOid == null)
                        relativeOid = new RelativeOid(rootOid, 0, "Unknown", SR.Unknown);

                    if (dataElement == null)
                        dataElement = new DataElement(relativeOid, null);

                    dataElement.ErrorString = String.Format(SR.Unexpected_end_of_memory_bank, relativeOid.Name, relativeOid.Oid, bits.ReadOffset);
                    bits.ReadToEnd();
                }

                return dataElement;
            }

            /// <summary>
            /// The length is one octet, so an element holds at most 255 bytes; the value is then
            /// decoded from exactly that many bits.
            /// </summary>
            static DataElement ReadDataElement (BitStream bits, RelativeOid relativeOid, int compactionCode) {
                DataElement dataElement = new DataElement (relativeOid, null);

                int dataElementOctetLength = (byte) bits.Read(8);
                int dataElementBitLength = dataElementOctetLength * 8;

                // A length larger than what remains keeps the leftover bytes raw and marks the
                // element with an error instead of failing the bank.
                if (bits.ReadOffset + dataElementBitLength > bits.Length) {
                    // Fewer than data-element-octet-length octets remain in the bit sequence
                    dataElement.ErrorString = String.Format (SR.Unexpected_end_of_memory_bank, relativeOid.Name, relativeOid.Oid, bits.Length);
                    dataElement.NativeBytes = HexString.GetBytes(bits.ReadToEnd());
                } else try {
                    // The raw octets are kept in NativeBytes before the value is decoded from the
                    // stream.
                    dataElement.NativeBytes = bits.PeekBytes (dataElementBitLength);

                    // An OID-specific DecodeHandler takes precedence over the header's compaction
                    // code.
                    if (dataElement.RelativeOid.DecodeHandler != null) {
                        dataElement.Value = dataElement.RelativeOid.DecodeHandler(bits, dataElementBitLength);
                    } else {
                        dataElement.Value = ReadCompactedValue (bits, dataElementBitLength, compactionCode);
                    }
                } catch (Exception e) {
                    // Decoding errors stay on the element, which is still returned and added to
                    // the bank.
                    dataElement.ErrorString = e.Message;
                }
                return dataElement;
            }

            /// <summary>
            /// Refuses any access method but NonDirectory, then optionally writes the DSFID octet
            /// in the 2/1/5 bit layout the decoder reads, with the reserved bit cleared.
            /// </summary>
            internal static byte[] Encode_Private(MemoryBank mb, bool alignToWords, bool writeDSFID) {
                if (mb.dsfid.AccessMethod != Alnotor.RFID.ISO.DSFID.AccessMethod.NonDirectory)
                    throw new NotImplementedException(string.Format(SR.accessMethod_not_implemented, mb.dsfid.AccessMethod.ToString()));

                var bits = new BitStream();

                if (writeDSFID) {
                    uint    AMI = (byte)mb.dsfid.AccessMethod;
                    bool    RFU = default;
                    uint    DSF = (byte)mb.dsfid.DataFormat;

                    bits.Write(AMI, 2);
                    bits.Write(RFU);
                    bits.Write(DSF, 5);
                }

                Encode_NonDirectory(bits, mb, alignToWords);

                // Word alignment returns the stream as a double-byte array, otherwise as plain
                // bytes.
                if (alignToWords)
                    return bits.ToDoubleBytesArray();
                else
                    return bits.ToBytesArray();
            }

            /// <summary>
            /// Elements whose IsValid is false are skipped without error.
            /// </summary>
            private static void Encode_NonDirectory(BitStream bits, MemoryBank mb, bool alignToWords) {
                foreach (DataElement dataElement in mb.DataElements) {
                    if (dataElement.IsValid)
                        WriteDataElement (bits, Alnotor.RFID.ISO.DSFID.AccessMethod.NonDirectory, dataElement, alignToWords);
                }
            }

            /// <summary>
            /// Write data element in a tag-based memory bank.
            /// This routine determines the relevant RELATIVE-OID and the most economic compaction
            /// schema, unless the value is fixed.
            /// </summary>
            /// <param name="bits">(Partial) memory bank to which the value is appended.</param>
            /// <param name="accessMethod">Access method as per DSFID, typically only non-directory-access</param>
            /// <param name="dataElement">DataElement to append. May have an explicit RelativeOid.</param>
            static void WriteDataElement (BitStream bits, Alnotor.RFID.ISO.DSFID.AccessMethod accessMethod, DataElement dataElement, bool alignToWords) {
                // When the OID has an EncodeHandler no scheme is chosen, so the header carries
                // code 0 (ApplicationDefined); reading it back then relies on the OID's
                // DecodeHandler.
                ulong ingOId;

                ingOId = (ulong) dataElement.RelativeOid.Oid;

                // Most economic encoding scheme
                CompactionScheme compactionScheme = CompactionScheme.ApplicationDefined; // Initialize to invalid value.

                if (dataElement.RelativeOid.EncodeHandler == null)
                    compactionScheme = DetermineCompactionScheme (dataElement.Value);

                ulong cp = (ulong) compactionScheme;

                // encode data into temporary buffer since the length must be known
                bool encokeLengthEncoding = false;
                // The value is encoded into a scratch stream first because the length octet comes
                // before the data.
                BitStream seed = new BitStream();

                if (dataElement.RelativeOid.EncodeHandler != null)
                    dataElement.RelativeOid.EncodeHandler(seed, dataElement.Value);
                else
                    WriteCompactedValue (seed, dataElement.Value, compactionScheme);

                // For a locked element whose data is not a multiple of 32 bits, the long form adds
                // an octet holding (data bits mod 32) / 8 - 1: 40 bits give 0 and 24 bits give 2.
                if (dataElement.Lock && seed.Length % 32 > 0)
                    encokeLengthEncoding = true;

                bits.Write (encokeLengthEncoding);
                bits.Write (cp, 3);

                // Tags 1..14 fit the 4-bit field; larger OIDs write 15 there and follow with an
                // extended tag.
                if (ingOId < 0x0f) {
                    bits.Write (ingOId, 4);
                } else {
                    // Data tag
                    bits.Write (0x0f, 4);
                }

                // The optional octet sits between the 4-bit tag and any extended tag, the order
                // ReadDataElement expects.
                if (encokeLengthEncoding)
                    bits.Write((ulong) (seed.Length % 32 / 8 - 1), 8);

                // Extended DataTag
                if (ingOId >= 0x0f) {
                    // OIDs 15..127 are stored as one octet holding OID - 15. Because that is at
                    // most 112, the top bit is 0, which selects the short extended form on
                    // reading; OID 20 is written as 5.
                    if (ingOId <= 0x7f) {
                        bits.Write (ingOId - 15, 8);
                    } else {
                        // For larger OIDs, bits 100 and then the octet count + 1 in 5 bits form an
                        // octet whose first bit is 1 and whose low 7 bits give count + 1; the OID
                        // follows in that many octets. OID 300 needs 2 octets, so the prefix
                        // carries 3.
                        bits.Write (0x04, 3);

                        int OIDOctets = 1;

                        if (ingOId > 0xffffff)
                            OIDOctets = 4;
                        else if (ingOId > 0xffff)
                            OIDOctets = 3;
                        else if (ingOId > 0xff)
                            OIDOctets = 2;

                        bits.Write ((uint) OIDOctets + 1, 5);
                        bits.Write (ingOId, OIDOctets * 8);
                    }
                }

                // The length octet counts whole bytes of the scratch data, which is then copied
                // after the header.
                var length = (uint) seed.Length / 8;
                bits.Write(length, 8);
                seed.CopyTo(bits);

                // The element's NativeBytes is updated to the value bytes just written.
                dataElement.NativeBytes = seed.ToBytesArray();
            }

            /// <summary>
            /// Read an ISO-15511 International Library ID encoded in L5-code using table C.2.
            /// </summary>
            /// <param name="bits">bitstream with remaining data for the scheme</param>
            /// <param name="length">length of ISIL bits in stream</param>
            public static string ReadISIL (BitStream bits, int length) {
                // reading is the table for the next code and exit is the table to return to after
                // it. A latch sets both, while a shift changes only reading, for one code.
                // Decoding starts in uppercase.
                StringBuilder builder = new StringBuilder (length / 5 + 1);

                Lookup reading = UppercaseSet,
                       exit    = UppercaseSet;

                int i;

                for (i = 0;  i + reading.Width <= length;  ) {
                    byte b = (byte) bits.Read (reading.Width);
                    i += reading.Width;

                    char c = reading[b];

                    // After one code read from a shifted table, the next code goes back to the
                    // exit table.
                    if (reading != exit)
                        reading = exit;

                    if (c == Null)
                        continue;

                    // For example, 00100 11111 0111 decodes to "D7": 'D', then a shift to numeric
                    // for one 4-bit code, then back to uppercase.
                    if (c == LatchUpper)        { exit = reading = UppercaseSet; }
                    else if (c == LatchLower)   { exit = reading = LowercaseSet; }
                    else if (c == LatchNumeric) { exit = reading = NumericSet; }
                    else if (c == ShiftUpper)   { exit = reading; reading = UppercaseSet; }
                    else if (c == ShiftLower)   { exit = reading; reading = LowercaseSet; }
                    else if (c == ShiftNumeric) { exit = reading; reading = NumericSet; }
                    else                        { builder.Append (c); }
                }

                // Bits left over that are narrower than the current code width are read so the
                // stream stops at the element's end.
                if (i < length)
                    bits.Read (length - i);

                return builder.ToString();
            }

            /// <summary>
            /// Write an ISO-15511 International Library ID using table C.2.
            /// </summary>
            /// <param name="bits">bits to which data string is appended.</param>
            /// <param name="str">data string</param>
            public static void WriteISIL (BitStream bits, string str) {
                // Check.
                foreach (char c in str) {
                    // Every char must appear in at least one of the three tables, or the whole
                    // string is rejected before anything is written.
                    if ((! UppercaseSet.Contains (c)) && (! LowercaseSet.Contains (c)) && (! NumericSet.Contains (c)))
                        throw new ArgumentException (String.Format (SR.Illegal_char_for_encoding, c, "ISO 15511 (ISIL)", str), nameof (str));
                }

                // The start offset of this value, used at the end to pad the ISIL code to a byte
                // boundary.
                int localWriteOffset = bits.WriteOffset;

                Lookup current = UppercaseSet;

                for (int i = 0;  i < str.Length;  i++) {
                    char c = str[i];

                    // Chars in the current table are written directly, at that table's width.
                    if (current.Contains (c))
                        bits.Write (current [c] , current.Width);
                    else {
                        Lookup newCharSet;

                        // A char outside the current table is taken from the first of uppercase,
                        // lowercase and numeric that holds it.
                        if (UppercaseSet.Contains (c)) {
                            newCharSet = UppercaseSet;
                        } else if (LowercaseSet.Contains (c)) {
                            newCharSet = LowercaseSet;
                        } else {
                            newCharSet = NumericSet;
                        }

                        // Latch when the next char also belongs to the new table, otherwise shift
                        // for this char only. In "DEab1" the 'a' is preceded by the latch 11100
                        // because 'b' is lowercase too, and the '1' by the shift 11111 because it
                        // is last.
                        bool permanent = false;
                        int j = i + 1;

                        if (j < str.Length) {
                            if (newCharSet.Contains (str[j]))
                                permanent = true;
                        }

                        if (permanent) {
                            // The switch marker is looked up in the current table and written at
                            // the current width, since the reader decodes it in that table.
                            bits.Write (current[newCharSet.LatchTo], current.Width);
                        } else {
                            bits.Write (current[newCharSet.ShiftTo], current.Width);
                        }

                        bits.Write (newCharSet [c], newCharSet.Width);

                        if (permanent) {
                            current = newCharSet;
                        }
                    }
                }

                // Pads to a byte boundary with a field written from 0xff. If that field is all
                // ones and at least one code wide, ReadISIL decodes it as a shift marker (11111 or
                // 1111) and appends nothing.
                int extraBits = (bits.WriteOffset - localWriteOffset) % 8;

                if (extraBits > 0)
                    bits.Write (0xff, 8 - extraBits);
            }
        }
    }
}
