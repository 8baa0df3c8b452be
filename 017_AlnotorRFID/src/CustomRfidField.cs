/*
 * Describes a bit range in one tag memory bank, optionally under a variable name, and converts it
 * through CustomRfidFieldConvertion when encoding or decoding. Named fields read and write their
 * value through the optional RfidCommonCoreSupport hook first, and fall back to the tag's
 * ExtendedFields dictionary. Unnamed fields read a substring of the tag's TagId, EPC/UII or TID
 * string. ToString renders the field back in the command syntax that RfidCommandParserV2 parses,
 * including bound expressions.
 */
using System;
using System.Text;

namespace Alnotor.RFID
{
	public class CustomRfidField : RfidField
	{
		internal CustomRfidField(string nameAs)
			: this(nameAs, RfidBankId.EPC, 0, 0, CustomRfidFieldConvertion.Default)
		{
		}

		internal CustomRfidField(string nameAs, RfidBankId bankId, uint fromBit, uint lengthInBits, CustomRfidFieldConvertion convertion)
			: base(bankId, (int)fromBit, (int)lengthInBits)
		{
			this.NameAs = nameAs;
			this.Convertion = convertion;
		}

		public string NameAs { get; private set; }

		public CustomRfidFieldConvertion Convertion { get; set; }

		/// <summary>
		/// Holds expressions for FromBit and LengthInBits that replace the numeric offset and
		/// length. ToString prints these expressions instead of the numbers.
		/// </summary>
		private BindingCollection bindings = new BindingCollection();

		public BindingCollection Bindings { get { return bindings; } }

		public override void Encode(BitStream stream, object value)
		{
			Convertion.Encode(stream, value, this.LengthInBits);
		}

		public override object Decode(BitStream stream)
		{
			return Convertion.Decode(stream, this.LengthInBits);
		}

		public override object GetValue(RfidTag tag)
		{
			// An unnamed field has no ExtendedFields key, so its value comes from the tag's bank
			// strings instead.
			if (string.IsNullOrEmpty(NameAs))
			{
				return GetValueEmptyName(tag);
			}

			// The support hook wins when it returns a non-null value. A null result falls through
			// to ExtendedFields, and a missing key yields null.
			var result = RfidCommonCoreSupportHelper.RfidCommonCoreSupport?.GetValueCustomRfidField(tag, NameAs);
			if (result != null)
			{
				return result;
			}

			if (tag.ExtendedFields.TryGetValue(NameAs, out result))
			{
				return result;
			}

			return null;
		}

		private object GetValueEmptyName(RfidTag tag)
		{
			var fromBit = this.OffsetInBits;
			var lengthInBits = this.LengthInBits;
			string extendedField = "";

			switch (this.BankId)
			{
				case RfidBankId.EPC:
					// Offset 32 marks a tagid reference, which the parser rewrites to EPC plus 32
					// bits. The text comes from TagId starting at 0, with 32 bits less length, so
					// tagid(0,*) gives length 0 - 32 = -32 and returns the whole TagId.
					if (this.OffsetInBits == 32)
					{
						fromBit = 0;
						lengthInBits -= 32;
						extendedField = tag.TagId;
					}
					else if (tag.EPCUIIBANK != null)
					{
						extendedField = tag.EPCUIIBANK.BinaryString;
					}
					break;
				case RfidBankId.TID:
					if (tag.TID != null)
					{
						extendedField = tag.TID.BinaryString;
					}
					break;
				default:
					return null;
			}

			if (!string.IsNullOrEmpty(extendedField))
			{
				// Bits become characters at two per byte, so offset 16 gives 16 / 8 * 2 = 4. The
				// start is clamped to the last character, and a length of zero or less takes the
				// rest of the string.
				int from = 0;
				if (fromBit > 0)
				{
					from = Math.Min(fromBit / 8 * 2, extendedField.Length - 1);
				}
				int length = Math.Max(extendedField.Length - from, 0);
				if (lengthInBits > 0)
				{
					length = Math.Min(lengthInBits / 8 * 2, extendedField.Length - from);
				}

				extendedField = extendedField.Substring(from, length);
			}

			return extendedField;
		}

		public override void SetValue(RfidTag tag, object value)
		{
			if (!string.IsNullOrEmpty(NameAs))
			{
				if (RfidCommonCoreSupportHelper.RfidCommonCoreSupport != null &&
					RfidCommonCoreSupportHelper.RfidCommonCoreSupport.TrySetValueCustomRfidField(tag, NameAs, value))
				{
					return;
				}

				tag.ExtendedFields[NameAs] = value;
			}
		}

		public override string ToString()
		{
			var result = new StringBuilder();
			if (!string.IsNullOrEmpty(this.NameAs))
			{
				result.Append(this.NameAs).Append(" = ");
				if (Convertion != CustomRfidFieldConvertion.Default)
				{
					result.Append('(').Append(Convertion.ToString().ToLower()).Append(')');
				}
			}

			var lengthBinding = this.bindings["LengthInBits"];
			var fromBitBinding = this.bindings["FromBit"];

			var bankId = this.BankId == RfidBankId.None ? "tagid" : RfidTagBankId_ExternalMethods.ToString(this.BankId);

			// A zero length with no binding prints '*', matching how the parser leaves length 0
			// for 'bank(from,*)'.
			if (this.LengthInBits == 0 && lengthBinding == null)
			{
				if (this.OffsetInBits == 0 && fromBitBinding == null)
					result.Append(bankId);
				else if (fromBitBinding == null)
					result.Append(bankId).Append('(').Append(this.OffsetInBits).Append(",*)");
				else
					result.Append(bankId).Append("({").Append(fromBitBinding.Expression).Append("},*)");
			}
			else
			{
				if (lengthBinding == null && fromBitBinding == null)
					result.Append(bankId).Append('(').Append(this.OffsetInBits).Append(',').Append(this.LengthInBits).Append(')');
				else if (lengthBinding == null)
					result.Append(bankId).Append("({").Append(fromBitBinding.Expression).Append("},").Append(this.LengthInBits).Append(')');
				else if (fromBitBinding == null)
					result.Append(bankId).Append('(').Append(this.OffsetInBits).Append(",{").Append(lengthBinding.Expression).Append("})");
				else
					result.Append(bankId).Append("({").Append(fromBitBinding.Expression).Append("},{").Append(lengthBinding.Expression).Append("})");
			}

			while (char.IsWhiteSpace(result[result.Length -1]))
				result.Length--;

			return result.ToString();
		}
	}
}
