/*
 * Base for tag memory fields: a bank, a bit offset and a bit length, with subclasses supplying the
 * encoding and the per-tag get and set. The Encode and Decode overloads wrap arrays or hex text in
 * a BitStream before calling the abstract forms. DecodeInto chains Decode with SetValue to fill a
 * tag from a fetched bank block.
 */
namespace Alnotor.RFID
{
	public abstract class RfidField
	{
		public const int UndefinedOffset = -1;
		public const int UndefinedLength = -1;

		public abstract void Encode(BitStream stream, object value);

		public byte[] Encode(object value)
		{
			var stream = new BitStream();
			this.Encode(stream, value);
			return stream.ToBytesArray();
		}

		public void Encode(BitStream array, object value, int offset)
		{
			// Writing starts at the field's own offset plus the caller's, whereas Decode with an
			// offset uses only the given offset.
			array.WriteOffset = OffsetInBits + offset;
			this.Encode(array, value);
		}

		[System.Obsolete("write offset and possible bigger array it is unclear")]
		public void Encode(byte[] array, object value, int offset)
		{
			var stream = new BitStream(array);
			this.Encode(stream, value, offset);
			var bytes = stream.ToBytesArray();
			// Only as many bytes as fit in the given array are copied back.
			System.Array.Copy(bytes, array, System.Math.Min(bytes.Length, array.Length));
		}

		public abstract object Decode(BitStream stream);

		public object Decode(string hex)
		{
			return this.Decode(new BitStream(hex), 0);
		}

		public object Decode(byte[] array)
		{
			return this.Decode(new BitStream(array), 0);
		}

		public object Decode(BitStream array, int offset)
		{
			array.ReadOffset = offset;
			return this.Decode(array);
		}

		public abstract object GetValue(RfidTag tag);

		public abstract void SetValue(RfidTag tag, object value);

		protected RfidField(RfidBankId bankId, int offsetInBits, int lengthInBits)
		{
			BankId = bankId;
			OffsetInBits = offsetInBits;
			LengthInBits = lengthInBits;
		}

		public RfidBankId BankId { get; set; }
		public virtual int Priority { get { return 0; } }
		public virtual bool Readonly { get { return false; } }
		
		/// <summary>
		///  Смещение между битами памяти тега. Undefined (-1) - чтение/запись всего банка
		/// </summary>
		public int OffsetInBits { get; set; }
		
		/// <summary>
		///  Сколько бит читать/писать. Undefined (-1) - чтение/запись всего банка
		/// </summary>
		public int LengthInBits { get; set; }

		/// <summary>
		/// End bit, exclusive: offset 32 and length 96 give 128.
		/// </summary>
		public int ToBit
		{
			get { return OffsetInBits + LengthInBits; }
		}

		public MemoryBankBitRange GetRange()
		{
			return new MemoryBankBitRange(OffsetInBits, LengthInBits);
		}

		public MemoryBankBitRange GetRange(RfidChipModel forChipModel)
		{
			if (BankId == RfidBankId.None)
			{
				return MemoryBankBitRange.Any;
			}

			if (forChipModel == null)
			{
				return GetRange();
			}

			// An offset of 0 or less on EPC starts at the EPC/UII offset. A negative length runs
			// to the end of the bank for this chip, so TID with offset -1, length -1 and a 96-bit
			// TID bank gives (0, 96).
			var fromBit = -1;

			if (OffsetInBits > 0)
			{
				fromBit = OffsetInBits;
			}
			else if (BankId == RfidBankId.EPC)
			{
				fromBit = RfidTag.EPCUII_BANK.EpcUiiOffset;
			}
			else
			{
				fromBit = 0;
			}

			var lengthInBits = -1;

			if (LengthInBits >= 0)
			{
				lengthInBits = LengthInBits;
			}
			else if (BankId == RfidBankId.EPC)
			{
				lengthInBits = (int)(forChipModel.EpcUiiBankSize - fromBit);
			}
			else if (BankId == RfidBankId.RESERVED)
			{
				lengthInBits = (int)(forChipModel.ReservedBankSize - fromBit);
			}
			else if (BankId == RfidBankId.TID)
			{
				lengthInBits = forChipModel.TidBankSize - fromBit;
			}
			else if (BankId == RfidBankId.USER)
			{
				lengthInBits = (int)(forChipModel.UserBankSize - fromBit);
			}
			else
			{
				throw new System.ArgumentException();
			}

			return new MemoryBankBitRange(fromBit, lengthInBits);
		}
		
		public bool ReadFullBank
		{
			get { return OffsetInBits == UndefinedOffset; }
			// Setting false leaves the offset unchanged.
			set {
				if (value)
				{
					OffsetInBits = UndefinedOffset;
				}
			}
		}

		public bool IsFixed
		{
			get { return OffsetInBits >= 0 && LengthInBits >= 0; }
		}
		
		/// <summary>
		/// Декодирует поле из RfidField в CLR-значение и устанавливает это значение у переданного Tag
		/// </summary>
		public void DecodeInto(RfidBankData data, RfidTag intoTag)
		{
			if (data == null || data.BankId != BankId)
			{
				return;
			}

			// Converts the field offset to a position inside the fetched block: field offset 64 in
			// a block starting at bit 32 reads from 32. A field starting before the block is
			// skipped.
			int relativeOffset = OffsetInBits == UndefinedOffset ? 0 : OffsetInBits - data.MemoryRange.Offset;
			if (relativeOffset < 0)
			{
				return;
			}

			object value = this.Decode(new BitStream(data.Data), relativeOffset);
			this.SetValue(intoTag, value);
		}
	}
}
