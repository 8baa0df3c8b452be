/*
 * Converts Electronic Product Codes between the binary layout stored in an RFID tag's EPC memory
 * bank and field values (filter, company prefix, reference, serial), and derives text forms from
 * them: URIs, GTIN-14, EAN-13 and EAN-8. BinaryCoding holds the static tables. The 8-bit header
 * selects a CodingScheme, the 3-bit partition selects a PartitionCoding that fixes the company and
 * reference bit widths, and the serial fills the remaining bits. Decoding runs Epc.Decode, then
 * CodingScheme.Decode, then a FromXxx factory, then CorrectOldWrongEncoded. Encoding writes the
 * fields back using the partition cached in CompanyPrefixInfo, which keeps the company number, its
 * digit count and that partition consistent. Lookup dictionaries and the custom prefixes are
 * static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace Alnotor.RFID.GS1
{
    /// <summary>
    /// The fixed GUID keeps the COM class identity the same from build to build.
    /// </summary>
    [ComVisible(true),Guid("8AE39049-9304-4dc8-A3AC-12AF04FB7E0F")]
	public class Epc : ObjectIdentity
	{
		/// <summary>
		/// Bit-layout constants plus one CodingScheme for each supported 96-bit header. Each
		/// CodingScheme registers itself in CodingScheme.schemeLookup when it is constructed, so
		/// header lookups only work once this class's static constructor has run.
		/// </summary>
		internal static class BinaryCoding
		{
			/// <summary>
			/// Each field holds the single instance built in the static constructor; the properties
			/// below only expose it.
			/// </summary>
			private static CodingScheme sgtin96;
			private static CodingScheme gdti96;
			private static CodingScheme sscc96;
			private static CodingScheme giai96;
			private static CodingScheme grai96;

			/// <summary>
			/// The header takes bits 0-7, the filter bits 8-10 and the partition bits 11-13. The
			/// company prefix then starts at bit 14 (PartitionCoding.CompanyPrefixOffset).
			/// </summary>
			public const int EPCHeaderValueOffset = 0;
			public const int EPCHeaderValueLength = 8;
			public const int FilterOffset = 8;
			public const int FilterLength = 3;
			public const int PartitionOffset = 11;
			public const int PartitionLength = 3;

			public static CodingScheme SGTIN96
			{
				get { return sgtin96; }
			}

			public static CodingScheme GDTI96
			{
				get { return gdti96; }
			}

			public static CodingScheme SSCC96
			{
				get { return sscc96; }
			}

			public static CodingScheme GIAI96
			{
				get { return giai96; }
			}

			public static CodingScheme GRAI96
			{
				get { return grai96; }
			}

			// the fabric for memory banks invokes the static constructors in a random order, therefore leave this here to force the invocation early for itself!
			static BinaryCoding()
			{
				// Each PartitionCoding is (partition, company bits, reference bits). For SGTIN-96
				// every pair sums to 44 bits (40+4 through 20+24), so the serial starts at 14+44 =
				// 58 and its 38 bits end at 96.
				sgtin96 = new CodingScheme(HeaderValue.SGTIN96, 38,
					new CodingScheme.PartitionCoding(0, 40, 4),
					new CodingScheme.PartitionCoding(1, 37, 7),
					new CodingScheme.PartitionCoding(2, 34, 10),
					new CodingScheme.PartitionCoding(3, 30, 14),
					new CodingScheme.PartitionCoding(4, 27, 17),
					new CodingScheme.PartitionCoding(5, 24, 20),
					new CodingScheme.PartitionCoding(6, 20, 24));

				// GDTI-96 pairs sum to 41 bits, so the reference ends at bit 55 and the 41-bit
				// serial ends at 96.
				gdti96 = new CodingScheme(HeaderValue.GDTI96, 41,
					new CodingScheme.PartitionCoding(0, 40, 1),
					new CodingScheme.PartitionCoding(1, 37, 4),
					new CodingScheme.PartitionCoding(2, 34, 7),
					new CodingScheme.PartitionCoding(3, 30, 11),
					new CodingScheme.PartitionCoding(4, 27, 14),
					new CodingScheme.PartitionCoding(5, 24, 17),
					new CodingScheme.PartitionCoding(6, 20, 21));

				// SSCC-96 pairs sum to 58 bits, ending at bit 72; the remaining 24 bits are read
				// as the serial and passed on by the internal FromSSCC overload.
				sscc96 = new CodingScheme(HeaderValue.SSCC96, 24,
					new CodingScheme.PartitionCoding(0, 40, 18),
					new CodingScheme.PartitionCoding(1, 37, 21),
					new CodingScheme.PartitionCoding(2, 34, 24),
					new CodingScheme.PartitionCoding(3, 30, 28),
					new CodingScheme.PartitionCoding(4, 27, 31),
					new CodingScheme.PartitionCoding(5, 24, 34),
					new CodingScheme.PartitionCoding(6, 20, 38));

				// GIAI-96 pairs sum to 82 bits and reach bit 96 on their own. The serial length is
				// therefore 0, and DecodeSerialNumber returns an empty string.
				giai96 = new CodingScheme(HeaderValue.GIAI96, 0,
					new CodingScheme.PartitionCoding(0, 40, 42),
					new CodingScheme.PartitionCoding(1, 37, 45),
					new CodingScheme.PartitionCoding(2, 34, 48),
					new CodingScheme.PartitionCoding(3, 30, 52),
					new CodingScheme.PartitionCoding(4, 27, 55),
					new CodingScheme.PartitionCoding(5, 24, 58),
					new CodingScheme.PartitionCoding(6, 20, 62));

				// GRAI-96 uses the same partition widths and serial length as SGTIN-96.
				grai96 = new CodingScheme(HeaderValue.GRAI96, 38,
					new CodingScheme.PartitionCoding(0, 40, 4),
					new CodingScheme.PartitionCoding(1, 37, 7),
					new CodingScheme.PartitionCoding(2, 34, 10),
					new CodingScheme.PartitionCoding(3, 30, 14),
					new CodingScheme.PartitionCoding(4, 27, 17),
					new CodingScheme.PartitionCoding(5, 24, 20),
					new CodingScheme.PartitionCoding(6, 20, 24));

				_ = SGTIN96;
				_ = GDTI96;
				_ = SSCC96;
				_ = GIAI96;
				_ = GRAI96;
			}

			#region Lookup from header value

			/// <summary>
			/// Returns null for any header without a CodingScheme. That includes headers that are
			/// valid but unsupported here, such as GSRN-96 (45) or SGTIN-198 (54). Calling this
			/// static method triggers the static constructor, so the lookup is filled before it is
			/// read.
			/// </summary>
			public static CodingScheme GetCodingScheme(byte headerValue)
			{
				CodingScheme result;
				return CodingScheme.schemeLookup.TryGetValue(headerValue, out result) ? result : null;
			}

			/// <summary>
			/// Uses the header's byte value for the dictionary lookup; a null HeaderValue is
			/// rejected before that.
			/// </summary>
			public static CodingScheme GetCodingScheme(HeaderValue headerValue)
			{
				if (headerValue == null)
					throw new ArgumentNullException("headerValue");

				return GetCodingScheme(headerValue.Value);
			}

			/// <summary>
			/// Filters the registered schemes by EPC scheme. Among the five built here each
			/// EpcScheme has exactly one, so callers that take the first result get that scheme.
			/// </summary>
			public static IEnumerable<CodingScheme> GetCodingSchemes(EpcScheme scheme)
			{
				foreach (CodingScheme s in CodingScheme.schemeLookup.Values)
				{
					if (s.HeaderValue.EpcScheme == scheme)
						yield return s;
				}
			}

			#endregion

			#region Value size check

			/// <summary>
			/// The shift leaves zero only when no bit at or above numberOfBits is set. For example,
			/// 15 &gt;&gt; 4 is 0 (fits) while 16 &gt;&gt; 4 is 1 (does not fit).
			/// </summary>
			public static bool DoesValueFitInto(ulong value, int numberOfBits)
			{
				return (value >> numberOfBits) == 0;
			}

			/// <summary>
			/// Compares the base-10 logarithm of value with the digit count. For 0 the logarithm is
			/// negative infinity, so 0 always fits.
			/// </summary>
			public static bool DoesValueFitIntoDigits(ulong value, int numberOfDigits)
			{
				return Math.Log10(value) <= numberOfDigits;
			}

		    /// <summary>
		    /// Assumes 7 bits per character, so a string fits when its length is at most
		    /// numberOfBits / 7 (38 bits gives 5 characters) and every character is 127 or below.
		    /// Null fits.
		    /// </summary>
		    public static bool DoesValueFitInto(string value, int numberOfBits)
		    {
                if (value == null) return true;
		        if ((numberOfBits / 7) < value.Length) 
                    return false;
		        foreach (var c in value)
		        {
		            if (c > 127) 
                        return false;
		        }
                return true;
		    }

		    /// <summary>
		    /// Applies the same length rule as DoesValueFitInto but throws ArgumentException with
		    /// valueName and paramName. The length is checked before the characters, so an
		    /// over-long string is reported as too long even if it also holds non-ASCII characters.
		    /// </summary>
		    public static void CheckValueFitInto(string value, 
                                             int numberOfBits, 
                                             Encoding encoding,
                                             string valueName,
                                             string paramName)
		    {
                if (value != null)
                {
                    if ((numberOfBits / 7) < value.Length)
                    {
                        throw new ArgumentException(
                            string.Format(SR.Value_is_tool_long_to_fit_into_bits, valueName, value, numberOfBits),
                             paramName);
                    }
                    
                    // The per-character range check runs only when the ASCII encoding object is
                    // passed in.
                    if (encoding == Encoding.ASCII)
                    foreach (char c in value)
		            {
		                if (c > 127)
		                {
		                    throw new ArgumentException(
		                        string.Format(SR.Illegal_char_for_ASCII, valueName, value, c),
                                 paramName);
		                }
		            }
		        }
		    }
		    #endregion

			#region Coding scheme

			/// <summary>
			/// Binds one header value to its partition table and works out where the serial sits
			/// and how long the whole encoding is.
			/// </summary>
			internal class CodingScheme
			{
				/// <summary>
				/// Keyed by header byte and shared by every scheme. A later constructor with the
				/// same header replaces the earlier entry.
				/// </summary>
				internal static Dictionary<byte, CodingScheme> schemeLookup = new Dictionary<byte, CodingScheme>();

				private PartitionCodingCollection partitionCodings = new PartitionCodingCollection();


				/// <summary>
				/// SerialOffset is the largest ItemReferenceOffset + ItemReferenceLength over all
				/// partitions. For SGTIN-96 every partition gives 14+40+4 = 58, so TotalLength is
				/// 58+38 = 96. Adding two codings with the same partition number throws, because
				/// the keyed collection rejects duplicate keys.
				/// </summary>
				internal CodingScheme(HeaderValue headerValue, int serialLength, params PartitionCoding[] partitionCodings)
				{
					if (headerValue == null)
						throw new ArgumentNullException("headerValue");

					this.HeaderValue = headerValue;

					int totalLength = 0;
					foreach (PartitionCoding coding in partitionCodings)
					{
						this.partitionCodings.Add(coding);
						int t = coding.ItemReferenceOffset + coding.ItemReferenceLength;
						if (t > totalLength)
						{
							totalLength = t;
						}
					}

					this.SerialLength = serialLength;
					this.SerialOffset = totalLength;
					this.TotalLength = totalLength + serialLength;

					schemeLookup[headerValue.Value] = this;
				}

				public HeaderValue HeaderValue { get; private set; }
				public int TotalLength { get; private set; }
				public int SerialOffset { get; private set; }
				public int SerialLength { get; private set; }
				/// <summary>
				/// With the five schemes built here, the longest serial is 41 bits, so this is
				/// false for all of them.
				/// </summary>
				public bool SerialIsAlphanumeric { get { return (this.SerialLength >= 58); } } //to support SGTIN 02H FH

				/// <summary>
				/// Returns a fresh copy sorted by ascending company digits, so GetPartitionCoding
				/// tries the narrowest company field first. For SGTIN-96 that means partition 6 (6
				/// digits) first and partition 0 (12 digits) last.
				/// </summary>
				private IEnumerable<PartitionCoding> SortedPartionCoding
				{
					get
					{
						List<PartitionCoding> l = new List<PartitionCoding>();
						foreach (PartitionCoding partition in this.partitionCodings)
						{
							l.Add(partition);
						}
						l.Sort(PartitonComparation);
						return l;
					}
				}

				/// <summary>
				/// Orders partitions by CompanyPrefixDigits only. The digit counts within one
				/// scheme all differ, so ties do not arise for the tables built here.
				/// </summary>
				private int PartitonComparation(PartitionCoding p1, PartitionCoding p2)
				{
					if (p1.CompanyPrefixDigits > p2.CompanyPrefixDigits) 
						return +1;
					if (p1.CompanyPrefixDigits < p2.CompanyPrefixDigits) 
						return -1;

					return 0;
				}

				/// <summary>
				/// Both Decode overloads wrap their input in a BitStream and share the BitStream
				/// overload.
				/// </summary>
				public Epc Decode(string epc)
				{
					BitStream bits = new BitStream(epc);
					return Decode(bits);
				}

                public Epc Decode(byte[] epc)
                {
                    BitStream bits = new BitStream(epc);
                    return Decode(bits);
                }

                /// <summary>
                /// Throws when the first 8 bits are not this scheme's header. A 3-bit partition can
                /// be 0 to 7 but only 0 to 6 are registered; the keyed collection's indexer throws
                /// KeyNotFoundException for a missing key.
                /// </summary>
                internal Epc Decode(BitStream bits)
				{
					if (bits[0, 8] != this.HeaderValue.Value)
						throw new ArgumentException();

					byte filterValue = (byte)bits[FilterOffset, FilterLength];
					byte partition = (byte)bits[PartitionOffset, PartitionLength];

					PartitionCoding p = partitionCodings[partition];
					if (p == null)
						throw new ArgumentException();

					ulong company = (ulong)bits[p.CompanyPrefixOffset, p.CompanyPrefixLength];
					uint item = (uint)bits[p.ItemReferenceOffset, p.ItemReferenceLength];

					// Read before the factory call so every scheme gets the same serial text.
					// FromGIAI takes no serial, so it is dropped there.
					string serial = DecodeSerialNumber(bits);

					Epc epc = null;

					if (this.HeaderValue.EpcScheme == EpcScheme.SGTIN)
						epc = Epc.FromSGTIN(filterValue, company, item, serial);
					else if (this.HeaderValue.EpcScheme == EpcScheme.GDTI)
						epc = Epc.FromGDTI(filterValue, company, item, serial);
					else if (this.HeaderValue.EpcScheme == EpcScheme.GRAI)
						epc = Epc.FromGRAI(filterValue, company, item, serial);
					else if (this.HeaderValue.EpcScheme == EpcScheme.GIAI)
						epc = Epc.FromGIAI(filterValue, company, item);
					else if (this.HeaderValue.EpcScheme == EpcScheme.SSCC)
						epc = Epc.FromSSCC(filterValue, company, item, serial);
                    else
                        throw new NotSupportedException();

					// Assigned after the factory because setting Company recomputed
					// CompanyDigitCount from the number's printed length. The partition setter
					// replaces that with the partition's digit count. For example, company 12345
					// decoded on partition 5 gets 7 digits instead of 6, so it later prints as
					// 0012345.
					epc.company.Partition = p;
					return epc;
				}

				/// <summary>
				/// A zero-length serial field yields an empty string instead of reading zero bits.
				/// </summary>
				private string DecodeSerialNumber(BitStream bits)
				{
					if (SerialLength == 0)
						return string.Empty;

					return bits[SerialOffset, SerialLength].ToString();
				}

				/// <summary>
				/// Passing no suggested partition makes the encoder choose one by digit counts.
				/// </summary>
				public byte[] Encode(Epc epc)
				{
					return Encode(epc, null);
				}

				/// <summary>
				/// Builds a TotalLength/8 byte buffer (12 bytes for 96 bits) and writes the header
				/// and filter. A null serial is written as 0. A serial that parses as an unsigned
				/// integer must fit SerialLength bits. Any other serial must pass the 7-bit ASCII
				/// length check and is written one character per 7 bits from SerialOffset. For
				/// example, "123" becomes the number 123 in bits 58-95 of an SGTIN, while "AB12X"
				/// fills bits 58-92.
				/// </summary>
				internal byte[] Encode(Epc epc, PartitionCoding suggestedCoding)
				{
					if (epc.EpcScheme != this.HeaderValue.EpcScheme)
						throw new ArgumentException();

					BitStream bits = new BitStream(new byte[(TotalLength / 8)]);

					// Header
					bits[0, 8] = this.HeaderValue.Value;
					bits[FilterOffset, FilterLength] = epc.FilterValue.Value;

					// Serial
					ulong serial = 0;

					bool isRealSerial = false, serialIsNumeric = false;

					if (epc.serial == null)
					{
						isRealSerial = true;
					}
					else
					{
						// A parse failure is not an error; it only marks the serial as text.
						try
						                     {
						                     	serial = ulong.Parse(epc.serial, NumberStyles.Integer, CultureInfo.InvariantCulture);
						                     	serialIsNumeric = true;
						}
						catch
						{
							serial = 0;
						}
					}

					if (serialIsNumeric)
					{
						isRealSerial = true;
						if (!DoesValueFitInto(serial, SerialLength))
							throw new ArgumentException();
					}
					else
					{
						CheckValueFitInto(epc.serial, SerialLength, Encoding.ASCII, "Serial", "epc");
					}

					PartitionCoding coding;
					// The suggested partition is checked by bit width, not digit count. A decoded
					// tag's layout is therefore kept whenever its values still fit, even if
					// digit-based selection would pick a different partition.
					if (suggestedCoding != null && suggestedCoding.IsApplicableTo(epc))
					{
						coding = suggestedCoding;
					}
					else
					{
						coding = GetPartitionCoding(epc);
					}

					bits[PartitionOffset, PartitionLength] = coding.Partition;
					// The CompanyPrefixInfo is written through its implicit long conversion, which
					// yields the company number.
					bits[coding.CompanyPrefixOffset, coding.CompanyPrefixLength] = epc.company;
					bits[coding.ItemReferenceOffset, coding.ItemReferenceLength] = (long)epc.reference;

					if (isRealSerial)
						bits[SerialOffset, SerialLength] = (long)serial;
					else if (epc.serial != null)
					{
						int i = SerialOffset;
						foreach (char c in epc.serial)
						{
							bits[i, 7] = (byte)c;
							i += 7;
						}
					}

					return bits.ToBytesArray();
				}

				/// <summary>
				/// Walks partitions in ascending company-digit order and takes the first one whose
				/// CompanyPrefixDigits is at least CompanyDigitCount and whose ItemReferenceDigits
				/// is at least the decimal length of the reference. Example (SGTIN): digit count 7
				/// and reference 12345 skip partition 6 (6 company digits) and select partition 5
				/// (7 company digits, 6 reference digits).
				/// </summary>
				internal PartitionCoding GetPartitionCoding(Epc epc)
				{
					bool companyFits = false;
					bool referenceFits = false;

					PartitionCoding selectedCoding = null;

					foreach (PartitionCoding partition in SortedPartionCoding)
					{
						//NOTE: CompanyPrefix of "0" - CompanyDigitCount == 1, GTIN14 proper zero adding
						if (epc.company.CompanyDigitCount <= partition.CompanyPrefixDigits)
						{
							companyFits = true;
							if (epc.reference.ToString().Length <= partition.ItemReferenceDigits)
							{
								referenceFits = true;
								selectedCoding = partition;
								break;
							}
						}
					}

					// referenceFits is only set once a partition has room for the company. When
					// the company fits nowhere, this combined message is thrown. When it fits
					// somewhere but the reference never does, the reference message below is
					// thrown.
					if (!companyFits && !referenceFits)
						throw new ArgumentException(
							string.Format(
								SR.Item_reference_and_company_prefix_too_big, epc.company, epc.reference, HeaderValue.DisplayName),
							"epc");

					if (!companyFits)
					{
						throw new ArgumentException(
							string.Format(
								SR.Company_prefix_too_big, epc.company, HeaderValue.DisplayName), 
							"epc");
					}

					if (!referenceFits)
					{
						throw new ArgumentException(
							string.Format(
								SR.Item_reference_too_big, epc.reference, HeaderValue.DisplayName), 
							"epc");
					}

					return selectedCoding;
				}

				/// <summary>
				/// One row of a scheme's partition table. The bit offsets are fixed, and the digit
				/// counts are derived from the bit widths.
				/// </summary>
				internal class PartitionCoding
				{
					public PartitionCoding(byte partition, int companyPrefixLength, int itemReferenceLength)
					{
						Partition = partition;

						CompanyPrefixLength = companyPrefixLength;
						// Digits are floor(log10(2^bits)), the largest d with 10^d no greater than
						// 2^bits, so every d-digit number fits in the field. For example, 24 bits
						// is 16,777,216, which gives 7 digits.
						CompanyPrefixDigits = (int)Math.Log10((ulong)(1L << companyPrefixLength));
						// A string of d zeros. Used as a numeric format, it zero-pads to d digits,
						// so 12345 formatted with "0000000" becomes 0012345.
						CompanyPrefixFormatString = new string('0', CompanyPrefixDigits);

						ItemReferenceLength = itemReferenceLength;
						ItemReferenceDigits = (int)Math.Log10((ulong)(1L << itemReferenceLength));
						ItemReferenceFormatString = new string('0', ItemReferenceDigits);
					}

					public byte Partition { get; private set; }

					/// <summary>
					/// The company always starts right after the 14 bits of header, filter and
					/// partition, and the reference immediately follows the company.
					/// </summary>
					public int CompanyPrefixOffset { get { return 14; } }
					public int CompanyPrefixLength { get; private set; }
					public int CompanyPrefixDigits { get; private set; }
					public string CompanyPrefixFormatString { get; private set; }

					public int ItemReferenceOffset { get { return CompanyPrefixOffset + CompanyPrefixLength; } }
					public int ItemReferenceLength { get; private set; }
					public int ItemReferenceDigits { get; private set; }
					public string ItemReferenceFormatString { get; private set; }

					/// <summary>
					/// Checks bit widths only, using the company's implicit ulong conversion.
					/// </summary>
					public bool IsApplicableTo(Epc epc)
					{
						return BinaryCoding.DoesValueFitInto((ulong)epc.company, this.CompanyPrefixLength)
							&& BinaryCoding.DoesValueFitInto(epc.reference, ItemReferenceLength);
					}
				}

				private delegate Epc CreateEpc(ulong company, uint reference, string serial);

				/// <summary>
				/// Keyed by partition number, so Decode can index directly with the raw 3-bit value
				/// read from the tag.
				/// </summary>
				private class PartitionCodingCollection : KeyedCollection<byte, PartitionCoding>
				{
					protected override byte GetKeyForItem(PartitionCoding item)
					{
						return item.Partition;
					}
				}
			}

			#endregion

			#region Values of the EPC header
			/// <summary>
			/// Describes every possible header byte. The static constructor registers all 256
			/// values once each, so GetValue succeeds for any byte read from a tag.
			/// </summary>
			internal class HeaderValue
			{
				private static Dictionary<byte, HeaderValue> valuesLookup;

				public static readonly HeaderValue GDTI96;
				public static readonly HeaderValue GSRN96;
				public static readonly HeaderValue DoD96;
				public static readonly HeaderValue SGTIN96;
				public static readonly HeaderValue SSCC96;
				public static readonly HeaderValue SGLN96;
				public static readonly HeaderValue GRAI96;
				public static readonly HeaderValue GIAI96;
				public static readonly HeaderValue GID96;
				public static readonly HeaderValue SGTIN198;
				public static readonly HeaderValue GRAI170;
				public static readonly HeaderValue GIAI202;
				public static readonly HeaderValue SGLN195;
				public static readonly HeaderValue GDTI113;

                /// <summary>
                /// The dictionary is created on the first constructor call, because the static
                /// constructor creates instances before anything else can use the table. Add throws
                /// if a byte is registered twice.
                /// </summary>
                private HeaderValue(EpcScheme scheme, byte value, int length, string name, bool isValid)
                {
                    this.EpcScheme = scheme;
                    this.Value = value;
                    this.EncodingLength = length;
                    this.DisplayName = name;
                    this.IsValid = isValid;

                    if (valuesLookup == null)
                        valuesLookup = new Dictionary<byte, HeaderValue>();

                    valuesLookup.Add(value, this);
                }

				/// <summary>
				/// Throws ArgumentException for a byte that was never registered.
				/// </summary>
				public static HeaderValue GetValue(byte value)
				{
					HeaderValue v;
					if (valuesLookup.TryGetValue(value, out v))
						return v;
					else
						throw new ArgumentException("value");
				}

				public EpcScheme EpcScheme { get; private set; }
				public byte Value { get; private set; }
                public bool IsValid { get; private set; }

				public int EncodingLength { get; private set; }
				public string DisplayName { get; private set; }

                /// <summary>
                /// Lets a HeaderValue be written directly as the header byte, as in bits[0, 8] =
                /// HeaderValue.Value.
                /// </summary>
                public static implicit operator byte(HeaderValue value)
                {
                    return value.Value;
                }

				/// <summary>
				/// Headers 44 to 58 carry a scheme, a bit length and IsValid = true. Every other
				/// byte is EpcScheme.Unknown with IsValid = false, and its display name is used in
				/// decode error messages. The variable v only receives the instances; registration
				/// happens inside the constructor.
				/// </summary>
				static HeaderValue()
				{
					HeaderValue v;

                    GDTI96 = new HeaderValue(EpcScheme.GDTI, 44, 96, "GDTI-96", true);
					GSRN96 = new HeaderValue(EpcScheme.GSRN, 45, 96, "GSRN-96", true);
					DoD96 = new HeaderValue(EpcScheme.USDOD, 47, 96, "DoD-96", true);
					SGTIN96 = new HeaderValue(EpcScheme.SGTIN, 48, 96, "SGTIN-96", true);
					SSCC96 = new HeaderValue(EpcScheme.SSCC, 49, 96, "SSCC-96", true);
					SGLN96 = new HeaderValue(EpcScheme.SGLN, 50, 96, "SGLN-96", true);
					GRAI96 = new HeaderValue(EpcScheme.GRAI, 51, 96, "GRAI-96", true);
					GIAI96 = new HeaderValue(EpcScheme.GIAI, 52, 96, "GIAI-96", true);
					GID96 = new HeaderValue(EpcScheme.GID, 53, 96, "GID-96", true);

					SGTIN198 = new HeaderValue(EpcScheme.SGTIN, 54, 198, "SGTIN-198", true);
					GRAI170 = new HeaderValue(EpcScheme.GRAI, 55, 170, "GRAI-170", true);
					GIAI202 = new HeaderValue(EpcScheme.GIAI, 56, 202, "GIAI-202", true);
					SGLN195 = new HeaderValue(EpcScheme.SGLN, 57, 195, "SGLN-195", true);
					GDTI113 = new HeaderValue(EpcScheme.GDTI, 58, 113, "GDTI-113", true);

					v = new HeaderValue(EpcScheme.Unknown, 0, 0, "Not Set", false);
					for (byte b = 0x1; b <= 0x7; b++)
						v = new HeaderValue(EpcScheme.Unknown, b, 0, "Reserved for Future Use", false);
					v = new HeaderValue(EpcScheme.Unknown, 0x8, 64, "Reserved until 64bit Sunset <SSCC-64>", false);
					v = new HeaderValue(EpcScheme.Unknown, 0x9, 64, "Reserved until 64bit Sunset <SGLN-64>", false);
					v = new HeaderValue(EpcScheme.Unknown, 0xa, 64, "Reserved until 64bit Sunset <GRAI-64>", false);
					v = new HeaderValue(EpcScheme.Unknown, 0xb, 64, "Reserved until 64bit Sunset <GIAI-64>", false);
					for (byte b = 0xc; b <= 0xF; b++)
						v = new HeaderValue(EpcScheme.Unknown, b, 0, "Reserved until 64 bit Sunset (Due to 64 bit encoding rule in Gen 1)", false);
					for (byte b = 0x10; b <= 0x2B; b++)
						v = new HeaderValue(EpcScheme.Unknown, b, 0, "Reserved for Future Use", false);
					v = new HeaderValue(EpcScheme.Unknown, 0x2E, 0, "Reserved for Future Use", false);
					for (byte b = 0x3B; b <= 0x3F; b++)
						v = new HeaderValue(EpcScheme.Unknown, b, 0, "Reserved for Header values", false);
					for (byte b = 0x40; b <= 0x7F; b++)
						v = new HeaderValue(EpcScheme.Unknown, b, 0, "Reserved until 64 bit Sunset", false);
					for (byte b = 0x80; b <= 0xbf; b++)
						v = new HeaderValue(EpcScheme.Unknown, b, 64, "Reserved until 64 bit Sunset <SGTIN-64> (64 header values)", false);
					for (byte b = 0xc0; b <= 0xcD; b++)
						v = new HeaderValue(EpcScheme.Unknown, b, 0, "Reserved until 64 bit Sunset", false);
					v = new HeaderValue(EpcScheme.Unknown, 0xce, 64, "Reserved until 64 bit Sunset <DoD-64>", false);
					for (byte b = 0xcf; b <= 0xe1; b++)
						v = new HeaderValue(EpcScheme.Unknown, b, 0, "Reserved until 64 bit Sunset", false);
					v = new HeaderValue(EpcScheme.Unknown, 0xe2, 0, "Reserved to avoid confusion with the first eight bits of TID memory", false);
					for (byte b = 0xe3; b <= 0xFE; b++)
						v = new HeaderValue(EpcScheme.Unknown, b, 0, "Reserved until 64 bit Sunset", false);
					v = new HeaderValue(EpcScheme.Unknown, 0xFF, 0, "Reserved for future headers longer than 8 bit", false);
				}

                /// <summary>
                /// Goes through GetValue, so any byte converts.
                /// </summary>
                public static implicit operator HeaderValue(byte value)
                {
                    return HeaderValue.GetValue(value);
                }
			}
			#endregion
		}

		/// <summary>
		/// Returns the first registered scheme for this EPC scheme, or null for schemes with none
		/// here, such as SGLN, GSRN or Unknown.
		/// </summary>
		private BinaryCoding.CodingScheme GetCodingScheme()
		{
			foreach (BinaryCoding.CodingScheme scheme in Epc.BinaryCoding.GetCodingSchemes(this.EpcScheme))
			{
				return scheme;
			}

			return null;
		}

		/// <summary>
		/// An SGTIN with company 0 is encoded from the copy built by
		/// AlterEPCforCustomCompanyCoding. Reading company.Partition runs lazy selection, which
		/// throws ArgumentException when the values fit no partition and returns null when the
		/// scheme has no coding. That partition is passed as a suggestion and is re-checked against
		/// the bit widths of the EPC actually encoded.
		/// </summary>
		public override byte[] Encode(bool alignToWords)
		{
			Epc epc = this;
			if (this is Sgtin && (long)company == 0L)
			{
				epc = (this as Sgtin).AlterEPCforCustomCompanyCoding();
			}

			if (company.Partition == null)
				throw new NotSupportedException(this.EpcScheme.ToString());

			BinaryCoding.CodingScheme scheme = GetCodingScheme();
			if (scheme != null)
				return scheme.Encode(epc, company.Partition);

			throw new ArgumentException();
		}

		/// <summary>
		/// Succeeds only for a scheme with a coding and an EPC without a serial. The range is built
		/// from 0 and the scheme's SerialOffset (58 for SGTIN-96).
		/// </summary>
		public override bool GetEncodingBitRange(ref MemoryBankBitRange range)
		{
			BinaryCoding.CodingScheme scheme = GetCodingScheme();
			if (scheme == null)
				return false;

			if (Serial != null)
				return false;

			range = new MemoryBankBitRange(0, scheme.SerialOffset);
			return true;
		}

		public static Epc Decode(string epc)
		{
			return Decode(epc, false);
		}

		/// <summary>
		/// Without the flag, any failure comes back as an error EPC from FromError instead of an
		/// exception.
		/// </summary>
		public static Epc Decode(string epc, bool throwException)
		{
			return Decode(epc, default(AttributeBits), throwException);
		}

		/// <summary>
		/// Catches exceptions from building the BitStream and from decoding. With throwException
		/// set, the original exception is rethrown unchanged.
		/// </summary>
		public static Epc Decode(string epc, AttributeBits bits, bool throwException)
		{
			try
			{
				return Decode(new BitStream(epc), bits, throwException);
			}
			catch (Exception ex)
			{
				if (throwException)
					throw;

				return FromError(ex.Message);
			}
		}

		/// <summary>
		/// For a supported header, the scheme decodes the bits and CorrectOldWrongEncoded runs on
		/// the result; the Sgtin override does the real work. Otherwise the message tells apart
		/// headers that are valid but unsupported, such as 54 for SGTIN-198, from reserved ones.
		/// </summary>
		public static Epc Decode(BitStream bits, AttributeBits abits, bool throwException)
		{
			byte header = (byte)bits[0, 8];
			BinaryCoding.CodingScheme scheme = BinaryCoding.GetCodingScheme(header);
			if (scheme != null)
			{
				Epc epc = scheme.Decode(bits);
				epc.CorrectOldWrongEncoded();
				return epc;
			}

			string error;
			BinaryCoding.HeaderValue headerValue = BinaryCoding.HeaderValue.GetValue(header);
			if (headerValue.IsValid)
				error = string.Format(SR.EPC_header_not_supported, header, bits.ToString());
			else
				error = string.Format(SR.Invalid_EPC_header, header, headerValue.DisplayName, bits.ToString());

			if (!throwException)
				return FromError(error);

			throw new ArgumentException(error, "epc");
		}

		// Class constructor
		protected Epc(EpcScheme scheme)
		{
			company = new CompanyPrefixInfo(this);
			epcScheme = scheme;
			FilterValue = EpcFilterValue.GetValue(scheme, 0);
		}

        public override string  GetTypeName()
        {
            if (this.epcScheme == EpcScheme.Unknown)
				return "EPC";

			return this.epcScheme.ToString();
        }

        /// <summary>
        /// Builds an Unknown-scheme EPC whose bracketed error text is returned by ToString and by
        /// the text getters of subclasses instead of an identifier.
        /// </summary>
        public static Epc FromError(string error)
        {
            Epc obj = new Epc(EpcScheme.Unknown);
            obj.errorString = "[" + error + "]";
			obj.IsValid = false;
            return obj;
        }

        /// <summary>
        /// When Ean128.Parse yields nothing, the barcode is treated as a plain GTIN. Otherwise
        /// SSCC-18 takes priority, then SSCC-14 and then GTIN, the last two becoming SGTINs. In
        /// that branch the serial argument is replaced by the barcode's serial number. The object
        /// cast makes the null test a plain reference comparison.
        /// </summary>
        public static Epc FromBarcode(byte filterValue, string barcode, string serial)
        {
            Epc epc;
            Alnotor.Barcoding.Ean128 ean = Alnotor.Barcoding.Ean128.Parse(barcode);
            if ((object)ean == null)
            {
                epc = FromSGTIN(filterValue, barcode, serial);
            }
            else
            {
                if (ean.SSCC18 != null)
                    epc = FromSSCC(filterValue, ean.SSCC18);
                else if (ean.SSCC14 != null)
                    epc = FromSGTIN(filterValue, ean.SSCC14, serial);
                else if (ean.GTIN != null)
                    epc = FromSGTIN(filterValue, ean.GTIN, serial);
                else
                    throw new Exception();

                epc.serial = ean.SerialNumber;
            }

            return epc;
        }

        public static Epc FromBarcode(byte filterValue, string barcode)
        {
            return FromBarcode(filterValue, barcode, null);
        }

		#region Attributes
		/// <summary>
		/// RfidField marks where each property lives in the EPC bank. Here it covers the header
		/// bits; the filter's position is taken from the same constants.
		/// </summary>
		[RfidField(RfidBankId.EPC, BinaryCoding.EPCHeaderValueOffset, BinaryCoding.EPCHeaderValueLength)]
		public EpcScheme EpcScheme
		{
			get { return epcScheme; }
		}

		[RfidField(RfidBankId.EPC, 24, 8)]
        public AttributeBits AttributeBits { get; internal set; }

		/// <summary>
		/// The setter goes through SetCompany, which recomputes the digit count from the number's
		/// printed length and clears the wrong-decoded array when anything changes.
		/// </summary>
		[RfidField(RfidBankId.EPC)]
		public ulong Company
		{
			get { return company.Company; }
            protected set { company.Company = value; }
		}

		/// <summary>
		/// Setting a different count drops the cached partition, so the next encode or URI read
		/// selects one again.
		/// </summary>
		public int CompanyDigitCount
		{
			get { return company.CompanyDigitCount; }
			set { company.CompanyDigitCount = value; }
		}

		/// <summary>
		/// The setter clears the wrong-decoded array only when the value actually changes. The
		/// factories below assign the field directly and skip this.
		/// </summary>
		[RfidField(RfidBankId.EPC)]
		public ulong Reference
		{
			get { return reference; }
            protected set
            { 
                if (this.reference != value)
                    ClearWrongDecodedArray();

                this.reference = value; 
            }
		}

		[RfidField(RfidBankId.EPC)]
		public string Serial
		{
            get { return serial; }
            set
            {
                if (this.serial != value)
                    ClearWrongDecodedArray();

                this.serial = value;
            } 
		}

        [RfidField("filter", RfidBankId.EPC, BinaryCoding.FilterOffset, BinaryCoding.FilterLength)]
        public EpcFilterValue FilterValue { get; private set; }

		#region fields

		private EpcScheme epcScheme;
        private readonly CompanyPrefixInfo company;
        private ulong reference;
        private string serial;

		#endregion

		#endregion

		/// <summary>
		/// Example: an SGTIN with filter 3, partition 5, company 1234567, item 12345 and serial 100
		/// gives the value part 3.1234567.012345.100 after the scheme prefix from EPCSchemeHelper.
		/// </summary>
		public string EPCTagURI
		{
			get { return "urn:epc:tag:" + EPCSchemeHelper.GetEPCTagURIPrefix(this.EpcScheme) + ":" + this.EPCTagURIValue; }
		}

		public string EPCTagURIValue
		{
			get { return FilterValue.Value.ToString() + "." + this.UriValue; }
		}

		public string URI
		{
			get
			{
				// Uses the runtime class name in lower case, for example sgtin for Sgtin or epc
				// for an error instance.
				var builder = new StringBuilder("urn:epc:id:").Append(this.GetType().Name.ToLower()).Append(':');
				builder.Append(UriValue);
				return builder.ToString();
			}
		}

		/// <summary>
		/// With a partition, the company and reference are zero-padded to the partition's digit
		/// counts. Reading Partition can trigger selection, which throws when the values fit no
		/// partition. A serial is added only for schemes EPCSchemeHelper names, and a null serial
		/// is written as .0.
		/// </summary>
		public virtual string UriValue
		{
			get
			{
				StringBuilder builder = new StringBuilder();
				if (company.Partition != null)
				{
					builder.Append(company.Company.ToString(company.Partition.CompanyPrefixFormatString)).Append('.').Append(reference.ToString(company.Partition.ItemReferenceFormatString));
				}
				else
				{
					builder.Append((long)company).Append('.').Append(reference);
				}

				if (EPCSchemeHelper.NeedAddSerialToURI(this.EpcScheme))
				{
					if (serial != null)
						builder.Append('.').Append(serial);
					else
						builder.Append(".0");

				}
				return builder.ToString();
			}
		}

		/// <summary>
		/// Digit-based selection against the scheme's first coding; returns null when the scheme
		/// has no coding, which leaves Partition null.
		/// </summary>
		private BinaryCoding.CodingScheme.PartitionCoding SelectPartitionCoding()
		{
			foreach (BinaryCoding.CodingScheme scheme in Epc.BinaryCoding.GetCodingSchemes(this.EpcScheme))
			{
				return scheme.GetPartitionCoding(this);
			}

			return null;
		}

		/// <summary>
		/// Accepts exactly 24 characters of digits or upper-case A to F, which is 96 bits at 4 bits
		/// per character. Lower-case hex is rejected.
		/// </summary>
		public static bool Compatible(string epc)
		{
			if (epc.Length != 24) return false;
			foreach (char c in epc)
			{
				if (!char.IsDigit(c))
				{
					if (c < 'A' || c > 'F') 
                        return false;
				}
			}
			return true;
		}
		#region typed subclasses
		/// <summary>
		/// Serialized Global Trade Item Number. The most commonly used epc
		/// </summary>
		public Sgtin SGTIN
		{
			// Each typed accessor returns null when the instance is another subclass.
			get { return this as Sgtin; }
		}

		/// <summary>
		/// Global Document Type Identifier
		/// </summary>
		public Gdti GDTI
		{
			get { return this as Gdti; }
		}

		/// <summary>
		/// Serialized Shipping Container Code
		/// </summary>
		public Sscc SSCC
		{
			get { return this as Sscc; }
		}

		#endregion

		public override string ToString()
		{
			if (this.errorString != null)
				return this.errorString;

			return URI;
		}

        /// <summary>
        /// A 14-character GTIN loses its first (indicator) character, so 01234567890128 becomes
        /// 1234567890128. Other lengths, null and empty are returned unchanged.
        /// </summary>
        public static string GetGTIN14CompanyPrefix(string gtin)
        {
            if (string.IsNullOrEmpty(gtin))
                return gtin;

            if (gtin.Length == 14)
                return gtin.Substring(1);

            return gtin;
        }

		#region Static methods to create specific EPCs

		/// <summary>
		/// The object initializer sets the fields directly, so the setters' clearing is skipped.
		/// The company is assigned afterwards through SetCompany, which gives a digit count of at
		/// least 6; for example, 12345 gets 6 and 1234567 gets 7.
		/// </summary>
		public static Epc FromGDTI(byte filterValue, ulong company, uint documentType, string documentSerial)
		{
			Epc epc;

			epc = new Gdti
				  {
					  reference = documentType,
					  serial = documentSerial,
					  FilterValue = EpcFilterValue.GetValue(EpcScheme.GDTI, filterValue),
				  };

            epc.company.Company = company; 
		    return epc;
		}

		public static Epc FromGIAI(byte filterValue, ulong company, ulong assetReference)
		{
			Epc epc;

			epc = new Giai()
				  {
					  reference = assetReference,
					  FilterValue = EpcFilterValue.GetValue(EpcScheme.GIAI,filterValue),
				  };

		    epc.Company = company;
		    return epc;
		}

		public static Epc FromGRAI(byte filterValue, ulong company, ulong assetType, string serial)
		{
			Epc epc;

			epc = new Grai()
				  {
					  reference = assetType,
					  serial = serial,
					  FilterValue = EpcFilterValue.GetValue(EpcScheme.GRAI,filterValue),
				  };

			epc.company.Company = company;
			return epc;
		}

		/// <summary>
		/// Create an SGTIN with an explicitely set company 
		/// </summary>
		public static Sgtin FromSGTIN(byte filterValue, ulong company, uint item, string serial)
		{
			Sgtin epc;

			// The nested initializer sets Company on the existing readonly CompanyPrefixInfo
			// instead of replacing it.
			epc = new Sgtin()
				  {
					  company = { Company = company },
					  reference = item,
					  serial = serial,
					  FilterValue = EpcFilterValue.GetValue(EpcScheme.SGTIN,filterValue),
				  };

			return epc;
		}

		/// <summary>
		/// Create an SGTIN from EAN13
		/// </summary>
		public static Sgtin FromSGTIN(byte filterValue, string gtin, string serial)
		{
			if (string.IsNullOrEmpty(gtin))
				throw new ArgumentNullException("gtin");

			// Parsing is left to the GTIN setter. The serial is assigned to the field after it, so
			// it is not cleared.
			Sgtin e = new Sgtin
				{
					FilterValue = EpcFilterValue.GetValue(EpcScheme.SGTIN, filterValue),
					GTIN = gtin,
					serial = serial
				};
			
			return e;
		}

        /// <summary>
        /// Create an SGTIN from GTIN in format GCP[9/7]+ItemNo[4]
        /// </summary>
        public static Sgtin FromSGTIN(byte filterValue, ulong company, int companyDigitCount, uint item, string serial)
        {
            // Goes through the property setters. A positive companyDigitCount replaces the count
            // SetCompany derived, and that count drives partition choice. For example, company
            // 40123456 with count 9 selects SGTIN partition 3 (9 company digits, 4 reference
            // digits) and prints as 040123456.
            var s = new Sgtin();

            s.FilterValue    = EpcFilterValue.GetValue(EpcScheme.SGTIN, filterValue);
            s.serial         = serial;
            s.Company        = company;
            s.Reference      = item;
            if (companyDigitCount > 0)
                s.CompanyDigitCount = companyDigitCount;
            
            return s;
        }


		public static Epc FromSSCC(byte filterValue, ulong company, ulong extension)
		{
			Epc epc;

			epc = new Sscc
				  {
					  reference = extension,
					  FilterValue = EpcFilterValue.GetValue(EpcScheme.SSCC,filterValue),
				  };

			epc.company.Company = company;
			return epc;
		}

		/// <summary>
		/// Removes the (01) prefix, rejects more than 18 characters and left-pads to 18 digits. The
		/// company is taken from the digits after the first one. The reference is the digits after
		/// the company, without the last (check) digit. Example with the fallback GCP length 7:
		/// 312345670000000019 gives company 1234567, offset 8, and reference 000000001, which is 1.
		/// The leading 3 is not kept.
		/// </summary>
		public static Epc FromSSCC(byte filterValue, string sscc)
		{
		    if (string.IsNullOrEmpty(sscc))
		        throw new ArgumentNullException("sscc");

            if (sscc.IndexOf(' ') != -1)
                sscc = sscc.Trim();

            if (sscc.StartsWith("(01)"))
                sscc = sscc.Substring("(01)".Length).Trim();

		    if (sscc.Length > 18)
		        throw new ArgumentOutOfRangeException("sscc");

		    int i = 18 - sscc.Length;
		    if (i > 0)
		        sscc = new string('0', i) + sscc;

            Epc s = new Sscc();
            s.FilterValue = EpcFilterValue.GetValue(EpcScheme.SSCC, filterValue);

            s.company.SetCompanyByGTIN(sscc.Substring(1));
            int offset = 1 + s.CompanyDigitCount;
            s.Reference = UInt64.Parse(sscc.Substring(offset, sscc.Length - offset - 1));

            return s;
		}

		/// <summary>
		/// Used by the decoder so the trailing SSCC-96 field survives as the serial.
		/// </summary>
		internal static Epc FromSSCC(byte filterValue, ulong company, ulong extension, string reserved)
		{
		    Epc epc = FromSSCC(filterValue, company, extension);
		    epc.serial = reserved;
		    return epc;
		}

		#endregion

		#region CompanyPrefixInfo

		/// <summary>
		/// Keeps the company number, its digit count and the cached partition together. Changing
		/// any of them clears the owning EPC's wrong-decoded array, and changing the digit count
		/// also drops the cached partition.
		/// </summary>
		private class CompanyPrefixInfo
		{
		    public CompanyPrefixInfo(Epc epc)
		    {
                this._epc = epc;
		    }

			/// <summary>
			/// 4 is the value the EAN8 setter assigns to codes starting with 2.
			/// </summary>
			public bool IsCustom 
			{
				get
				{
                    return (Company == 0 || Company == 4);
				}
			}

			/// <summary>
			/// At most 12 characters; ulong.Parse rejects empty or non-numeric text. The digit
			/// count is the text length but never below 6, so "0012345" gives 7 and "123" gives 6.
			/// The property setter used for the count also drops the cached partition when the
			/// count changes.
			/// </summary>
			public void SetCompany(string company)
			{
			    if (company.Length > 12)
			        throw new IndexOutOfRangeException(LR.Get("The company code must not exceed 12 characters in length"));

				ulong c = ulong.Parse(company);
				int digitCount = Math.Max(6, company.Length);
				if ((this._company != c) || (digitCount != this.CompanyDigitCount))
				{
					_epc.ClearWrongDecodedArray();
				}

				this._company = c;
				this.CompanyDigitCount = digitCount;
			}

			/// <summary>
			/// The GCP length comes from GCPStorage, with 7 as the fallback. Example: GTIN
			/// 14012345000428 is stripped to 4012345000428, and a length of 7 gives company
			/// 4012345.
			/// </summary>
			public void SetCompanyByGTIN(string gtin)
			{
			    int gcpLength = GCPStorage.Instance.GetGCPLengthByGTIN(gtin);
			    if (gcpLength <= 0)
			        gcpLength = 7; // 6 + EAN13 Payload format
                SetCompany(Epc.GetGTIN14CompanyPrefix(gtin).Substring(0, gcpLength));
			}


			/// <summary>
			/// The getter selects a partition lazily on first use. The setter writes
			/// _companyDigitCount directly, because going through CompanyDigitCount would discard
			/// the partition that was just assigned.
			/// </summary>
			public BinaryCoding.CodingScheme.PartitionCoding Partition
			{
				get
				{
					if (this.partitionCoding == null)
					{
						this.partitionCoding = _epc.SelectPartitionCoding();
					}
					return this.partitionCoding;
				}
				set
				{
					if (this.partitionCoding != value)
					{
						_epc.ClearWrongDecodedArray();
					}
					this.partitionCoding = value;

					if (this.partitionCoding != null)
					{
						this._companyDigitCount = this.partitionCoding.CompanyPrefixDigits;
					}
				}
			}

			public ulong Company
			{
				get { return this._company; }
				set
				{
					// NOTE:
					// NO ZERO-ADDING HERE! :
					// CompanyDigitCount press zero-adding!
					this.SetCompany(value.ToString());
				}
			}

			public int CompanyDigitCount
			{
				get { return this._companyDigitCount; }
				set
				{
					if (this._companyDigitCount != value)
					{
						_epc.ClearWrongDecodedArray();
						partitionCoding = null;
					}
					this._companyDigitCount = value;
				}
			}

			/// <summary>
			/// For 13-digit EANs
			/// </summary>
			public string GetCompanyEAN13PrefixString()
			{
                return this.GetCompanyEANPrefixString(6);
			}

            public string GetCompanyEAN8PrefixString()
            {
				return this.GetCompanyEANPrefixString(3);
			}

            /// <summary>
            /// For a custom company, returns the custom prefix text when the company is 0 and a
            /// prefix is set, otherwise "2". A company equal to the custom prefix is returned as
            /// that prefix's text.
            /// </summary>
            private string GetCompanyEANPrefixString(int defaultLen)
            {
				if (this.IsCustom)
                {
                    if (this.Company == 0 && CustomCompanyPrefix != 0)
				    {
						return CustomCompanyPrefix.ToString();
					}
                    else
					{
						return "2";
					}
				}

                if (this.Company == CustomCompanyPrefix)
				{
                    return CustomCompanyPrefix.ToString();
				}

                defaultLen = Partition.CompanyPrefixDigits;

                string s = "";
                s.PadLeft(defaultLen, '0');

                return Company.ToString(s);
            }

			/// <summary>
            /// For 13-digit EANs
			/// </summary>
            public string GetItemReferenceString(ulong referenceValue)
			{
                if (this.IsCustom)
                {
                    if (this.Company == 0 && CustomCompanyPrefix != 0)
						return CustomCompanyPrefix.ToString();
					else
						return "2";
				}
                
                string s = new string('0', (12 - Partition.CompanyPrefixDigits));

                return referenceValue.ToString(s);
            }

			public override string ToString()
			{
				// NOTE:
				// NO ZERO-ADDING HERE! :
 				return this.Company.ToString();
			}

			/// <summary>
			/// Compares only the company number; digit count and partition are ignored, consistent
			/// with GetHashCode.
			/// </summary>
			public override bool Equals(object obj)
			{
                if (obj != null && obj is CompanyPrefixInfo)
				{
                    return Company.Equals((obj as CompanyPrefixInfo).Company);
                }

				return false;
			}

            public override int GetHashCode()
            {
				return Company.GetHashCode();
            }

			/// <summary>
			/// These conversions let the info object be written to bit fields and compared as a
			/// plain number.
			/// </summary>
			public static implicit operator ulong(CompanyPrefixInfo d)
			{
				return d.Company;
			}

			public static implicit operator long(CompanyPrefixInfo d)
			{
				return (long)d.Company;
			}

            /// <summary>
            /// Static, so one value applies to every EPC in the process.
            /// </summary>
            public static ulong CustomCompanyPrefix
            {
                get { return _customCompanyPrefix; }
                set { _customCompanyPrefix = value; }
            }
            private static ulong _customCompanyPrefix = 0;
            private Epc _epc;
            private ulong _company;
            private int _companyDigitCount;
            private BinaryCoding.CodingScheme.PartitionCoding partitionCoding;
		}

		#endregion

		#region typed subclasses

		public class Gdti : Epc
		{
			internal Gdti()
				: base(EpcScheme.GDTI)
			{}

            /// <summary>
            /// DocumentType
            /// </summary>
            public uint DocumentType
            {
                get { return (uint)this.Reference; }
            }

			public override string ToString()
			{
			    if (this.ErrorString != null)
			        return this.ErrorString;

                // Produces documentType.serial, with no company.
                return DocumentType + "." + Serial;
			}
		}

		public class Giai : Epc
		{
			internal Giai()
				: base(EpcScheme.GIAI)
			{}
		}

		public class Grai : Epc
		{
			internal Grai()
				: base(EpcScheme.GRAI)
			{}
		}

		/// <summary>
		/// Serialized Global Trade Item Number
		/// </summary>
		public class Sgtin : Epc
		{
			/// <summary>
			/// Static and shared. The EAN13 and EAN8 setters split off this prefix when a value
			/// starts with it.
			/// </summary>
			private static uint companyPrefix;
            internal Sgtin()
                : base(EpcScheme.SGTIN)
            {
            }

            /// <summary>
            /// Company prefix for rebuild GIS Scanner barcode (fully-numeric GTIN-14)to SGTIN-96
            /// </summary>
            public static uint CompanyPrefix 
            {
                get { return companyPrefix; }
                set { companyPrefix = value; }
            }

            /// <summary>
            /// Item number
            /// </summary>
            [RfidField(RfidBankId.EPC)]
            public uint ItemNumber
			{
				get { return (uint)Reference; }
			}

            /// <summary>
            /// Global Trade Item Number (14-digits):
            /// Typical GTIN-14 consisting of GCP + Item reference + check-digit
            /// </summary>           
			[RfidField(RfidBankId.EPC)]
			public string GTIN
			{
				get
				{
                    if (ErrorString != null)
                    return this.ErrorString;

                    if (company.Partition == null)
                    {
                        // we don't have a valid partition, so return a semi-fake string
                        string companyString = Company.ToString("0000000");
                        string referenceString = Reference.ToString();
                        int refPadding = 14 - (companyString.Length + referenceString.Length);
                        if (refPadding < 0)
                        return '[' + SR.Invalid_GTIN_cannot_evaluate + ']';
                        
                        return referenceString[0] +
                               new string('0', refPadding) +
                               companyString +
                               referenceString.Substring(1);
                    }
                    else
                    {
                        // NOTE:
                        // This code must be safe for work with scanners, and zero-adding is proper for GTIN-14!!! 

                        string companyString = Company.ToString();
                        companyString = companyString.PadLeft(company.Partition.CompanyPrefixDigits, '0');

                        string itemString = Reference.ToString();
                        itemString = itemString.PadLeft(company.Partition.ItemReferenceDigits, '0');

                        string result = string.Format(
						                                    "{0}{1}{2}", 
						                                    itemString[0], 
						                                    companyString, 
						                                    itemString.Substring(1));

				        return result + Alnotor.GS1.GTIN14.GetCheckSum(result);
                    }
                }
                // Lengths up to 8 go to EAN8 and 9 to 13 go to EAN13, each left-padded with zeros.
                // A 14-digit value starting with 0 is treated as EAN-13. Any other 14-digit value
                // is split as a true GTIN-14.
                set
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("GTIN");
                    }
                    if (value.Length > 14)
                    {
                        throw new ArgumentException(string.Format(SR.Invalid_GTIN, value), "GTIN");
                    }

                    // Some pure EAN8 is used in fact
                    if (value.Length <= 8)
                    {
                        EAN8 = new string('0', 8 - value.Length) + value;
                        return;
                    }

                    // Some pure EAN13 is used (impl: 4644260000012)                    
                    if (value.Length <= 13)
                    {
                        EAN13 = new string('0', 13 - value.Length) + value;
                        return;
                    }

                    // GTIN-14
                    if (value.Length == 14)
                    {
                        if (value[0] == '0') // impl: 047888751604640 (fact: 47888.7516.04640) 
                        {
                            EAN13 = value.Substring(1);
                            return;
                        }
                        else
                        {
                            // This is a GTIN-14 proper, not a fake GTIN-18, treat accordingly
                            // SGTIN from examples format is unzipped format (14 digits)
                            SetCompanyAndRefByGTIN14(value);
                            return;
                        } 
                    }


                }
            }
            
            /// <summary>
            /// EAN13 Global Trade Item Number (13-digits, "move" Company indent) 
            /// Under capable of rebashing GTIN-14 from SGTIN (14-digit) 
            /// GTIN-14 - is Saved numbers! with comma!
            /// </summary>
			[RfidField(RfidBankId.EPC)]
			public string EAN13
			{
				// For a non-custom company the zero padding goes in front, then the item follows
				// the company. For a custom company the item follows the company directly and the
				// padding goes in front. Example: company 4012345 on partition 5 with reference 42
				// gives 401234500042 plus the check digit.
				get 
				{
					if (errorString != null)
						return errorString;

					if (Company == 0 && ItemNumber == 0)
						return "0000000000000";

					string companyString	= company.GetCompanyEAN13PrefixString();
					string itemString		= company.GetItemReferenceString(Reference);

                    int refPadding = 12 - (companyString.Length + itemString.Length);
					if (refPadding < 0)
						return '[' + SR.Invalid_EAN13_cannot_evaluate  + ']';

					StringBuilder builder = new StringBuilder(companyString, 13);

					if (company.IsCustom)
						builder.Append(itemString);

					if (refPadding > 0)
						builder.Insert(0, "0", refPadding);

					if (!company.IsCustom)
						builder.Append(itemString);

					// Add check digit
					builder.Append(Alnotor.GS1.GTIN14.GetCheckSum(builder.ToString()));

					return builder.ToString();
				}
				// Only 12 or 13 digits are accepted, and the last character is always treated as
				// the check digit and excluded. Example: 4012345000429 with GCP length 7 gives
				// company 4012345 and reference 00042, which is 42. Success clears errorString and
				// marks the instance valid, even if it was an error EPC before.
				set
				{
					if (value == null)
					{
						throw new ArgumentNullException("EAN13");
					}

                    foreach (char c in value)
                    {
                        if (!char.IsDigit(c))
                        {
                            throw new ArgumentException(
                                string.Format(SR.Invalid_EAN13, value), 
                                "EAN13");
                        }
                    }

					if (value.Length != 12 && value.Length != 13)
					{
                        throw new ArgumentException(
                            string.Format(SR.Invalid_EAN13, value), 
                            "EAN13");
					}

		            string strCompanyPrefix = CompanyPrefix.ToString();
		            if (CompanyPrefix != 0 && value.StartsWith(strCompanyPrefix))
		            {
		                Company = CompanyPrefix;
		                string s = value.Substring(strCompanyPrefix.Length, value.Length - strCompanyPrefix.Length - 1);
		                try
		                {
		                    Reference = UInt32.Parse(s);
		                }
		                catch (OverflowException)
		                {
		                    throw new ArgumentException(string.Format(SR.Item_reference_too_big_for_EAN13, s), "EAN13");
		                }
		            }
		            else
		            {
		                company.SetCompanyByGTIN(value);
		                int offset = company.CompanyDigitCount;
		                Reference = UInt32.Parse(value.Substring(offset, value.Length - offset - 1));
		            }
		            errorString = null;
			        IsValid = true;
                }
            }

		    /// <summary>
		    /// EAN8 Global Trade Item Number 
            /// Under capable of rebashing GTIN-14 from SGTIN (14-digit) 
            /// GTIN-14 - is Saved numbers! with comma!
		    /// </summary>
		    [RfidField(RfidBankId.EPC)]
			public string EAN8
			{
				// Built like EAN13 with 7 digits before the check digit, but here the zero padding
				// is appended after the company instead of placed in front.
				get
				{
					if (errorString != null)
						return errorString;

					if (Company == 0 && ItemNumber == 0)
						return "00000000";

					string companyString = company.GetCompanyEAN8PrefixString();
					string itemString	 = company.GetItemReferenceString(Reference);

					int refPadding = 7 - (companyString.Length + itemString.Length);
					if (refPadding < 0)
						return '[' + SR.Invalid_EAN8_cannot_evaluate + ']';

					StringBuilder builder = new StringBuilder(companyString, 8);

					if (company.IsCustom)
						builder.Append(itemString);

					if (refPadding > 0)
						builder.Append('0', refPadding);

					if (!company.IsCustom)
						builder.Append(itemString);

					// Add check digit
					builder.Append(Alnotor.GS1.GTIN14.GetCheckSum(builder.ToString()));

					return builder.ToString();
				}
				// 7 or 8 digits. A value starting with the static CompanyPrefix splits on that
				// prefix. A value starting with 2 gets company 4 and the next 6 digits as
				// reference, so 20123457 gives reference 12345. Any other value takes 3 company
				// digits and 4 reference digits, so 12345670 gives company 123 and reference 4567.
				set
				{
                    if (value == null)
                    {
                        throw new ArgumentNullException("EAN8");
                    }

					foreach (char c in value)
					{
						if (!char.IsDigit(c))
						{
							throw new ArgumentException(
								string.Format(SR.Invalid_EAN8, value), 
								"EAN8");
						}
					}

					if (value.Length != 7 && value.Length != 8)
					{
						throw new ArgumentException(
						    string.Format(SR.Invalid_EAN8, value), 
                            "EAN8");
					}
                    string strCompanyPrefix = CompanyPrefix.ToString();
                    if (CompanyPrefix != 0 && value.StartsWith(strCompanyPrefix))
                    {
                        Company = CompanyPrefix;
                        string s = value.Substring(strCompanyPrefix.Length, value.Length - strCompanyPrefix.Length - 1);

                        try
                        {
                            Reference = UInt32.Parse(s);
                        }
                        catch (OverflowException)
                        {
                            throw new ArgumentException(string.Format(SR.Item_reference_too_big_for_EAN13, s), "EAN8");
                        }
                    }
                    else
                    {
						if (value[0] == '2')
						{
							Company = 4; // Non-GCP company prefix per GS1 general specifications
							
							string s = value.Substring(1, 6);
							try
							{
								Reference = UInt32.Parse(s);
							}
							catch (OverflowException)
							{
								throw new ArgumentException(string.Format(SR.Item_reference_too_big_for_EAN13, s), "EAN8");
							}
						}
						else
						{
							company.SetCompany(value.Substring(0, 3));
							Reference = UInt32.Parse(value.Substring(3, 4));
						}
                    }
					errorString = null;
					IsValid = true;
				}
			}

            /// <summary>
            /// The reference is the indicator digit followed by the digits between the company and
            /// the check digit, which the GTIN getter reverses. Example: 14012345000428 with GCP
            /// length 7 gives company 4012345 and reference 1 + 00042 = 100042. The reference field
            /// is set directly, so the setter's clearing is skipped.
            /// </summary>
            private void SetCompanyAndRefByGTIN14(string gtin)
            {
                if (string.IsNullOrEmpty(gtin) || gtin.Length != 14)
                    throw new ArgumentException(LR.Get("GTIN-14 must contain 14 characters"));

                if (gtin[0] == '0')
                {
                    EAN13 = gtin.Substring(1);
                    return;
                }

                company.SetCompanyByGTIN(gtin);

                // Setting reference to the ROS
                int offset = company.CompanyDigitCount + 1;
                string refStr = gtin[0].ToString() + gtin.Substring(offset, gtin.Length - offset - 1);
                this.reference = UInt64.Parse(refStr);
            }
                       
            public override string ToString()
            {
                if (errorString != null)
                    return this.errorString;

                return GTIN + "." + Serial;
            }

			/// <summary>
			/// Company equality compares only the number, so two SGTINs whose company digit counts
			/// differ still compare equal. A non-Sgtin argument falls back to the base comparison.
			/// </summary>
			public override bool Equals(object obj)
			{
				Sgtin src = obj as Sgtin;
				if(src == null)
					return base.Equals(obj);

				return this.FilterValue == src.FilterValue 
					&& this.company.Equals(src.company) 
                    && this.ItemNumber == src.ItemNumber
					&& string.Equals(this.serial, src.serial);
			}

			/// <summary>
			/// A nonzero company returns this same instance. Otherwise the EAN-13 text is split
			/// into a 6-digit company and a 6-digit reference, and its check digit is ignored.
			/// </summary>
			internal Epc AlterEPCforCustomCompanyCoding()
            {
                if (Company != 0)
                {
                    return this;
				}

                string s = EAN13;

				Sgtin epc = new Sgtin();
                epc.Company = UInt64.Parse(s.Substring(0, 6));
                epc.Reference = UInt64.Parse(s.Substring(6, 6));

                return epc;
            }
        #region Correct EPC SGTIN, miscoded with PHF-01 (Core Extension adapter version 1.18)

            /// <summary>
            /// True only for an 8-digit company whose first two digits, the GTIN characters after
            /// the indicator, are 02 or 04. Any exception while building the GTIN counts as false.
            /// </summary>
            [System.Runtime.InteropServices.ComVisible(false)]
            internal bool IsOldWrongEncodedSGTIN()
            {
                // NOTE: Correct for ONLY to GTIN that is GS1_ERROR_COMPANY, [need only 12345678 02 ... and 12345678 04 ...  GTIN]

                try
                {
                    if (base.company.CompanyDigitCount != 8)
                        return false;

                    string header = GTIN.Substring(1, 2);
                    if (string.Compare(header, "02") != 0 && string.Compare(header, "04") != 0)
                        return false;

                    // NOTE: 
                    // Problem with encoding arises for structure GTIN 12345678 02 or GTIN 12345678 04 only
                    return true;
                }
                catch{}

                return false;
            }            

            /// <summary>
            /// The array is cleared first so every decode starts without stale data. Encode must
            /// run while the 8-digit partition is still cached. Setting the count to 7 afterwards
            /// clears both the partition and the array, so the save has to come last.
            /// </summary>
            [System.Runtime.InteropServices.ComVisible(false)]
            internal override void CorrectOldWrongEncoded()
            {
                // NOTE: This method correct old wrong decoded EPC SGTIN, only if it really used for encoding 
                // to grant a proper decoding next time.

                this.ClearWrongDecodedArray();
                
                if(!IsOldWrongEncodedSGTIN())
                    return;
                
                // NOTE: went around all magic of this issue, simply encode GTIN to byte-array and save it
                byte[] encoded = Encode(true);

                base.CompanyDigitCount = 7;
                this.SaveWrongDecodedArray(encoded);
            }

			#endregion
            
            /// <summary>
            /// Null when no common-core support is registered. The lookup key is the EAN-13 text.
            /// </summary>
            public object SelectedProduct
            {
                get
                {
					return RfidCommonCoreSupportHelper.RfidCommonCoreSupport?.SelectedProduct(this.ProductSearchCode);
                }
            }

            public string ProductSearchCode
            {
                get { return this.EAN13; }
            }
		}

		/// <summary>
		/// Serialized Shipping Container Code
		/// </summary>
		public class Sscc : Epc
		{
			internal Sscc()
				: base(EpcScheme.SSCC)
			{}

			public ulong Extension 
			{
				get { return Reference; }
			}

			public override string ToString()
			{
				if (errorString != null)
					return errorString;

				// Concatenates the company and the extension in plain decimal, with no padding or
				// separator.
				return this.Company.ToString() + Extension.ToString();
			}
		}
		#endregion
	}
}
