/*
 * Turns an RfidCommand into an LLRP Command. It copies the id and access password, then walks the
 * four memory banks twice: first to add read or write access parameters, then to add prefilters.
 * Read ranges, write payloads and EPC filter data all come from merging the bank's field bit
 * ranges and encoding the parameter values into a BitStream. Writes and EPC filters are checked
 * against the bank size of the command's minimal chip and throw ArgumentException when they
 * overflow. The remaining classes carry prefilters and the per-tag, per-bank data returned for a
 * command.
 */
using System;
using System.Collections.Generic;

using Alnotor.Core;
using Alnotor.RFID.BinaryCoding;

namespace Alnotor.RFID.LLRP
{
	static class CommandBuilder
	{
		/// <summary>
		/// The order of this array sets the order in which entries are appended to Reads, Writes
		/// and Prefilters.
		/// </summary>
		private static readonly RfidBankId[] AllBanks = new RfidBankId[] { RfidBankId.RESERVED, RfidBankId.EPC, RfidBankId.TID, RfidBankId.USER };

		internal static void BuildCommand(RfidCommand rfidCommand, Command llrpCommand)
		{
			llrpCommand.Id = rfidCommand.Id;
			llrpCommand.AccessPassword = rfidCommand.AccessPassword;
			AllBanks.
				ForEach(bankId => FillAccessParams(llrpCommand, rfidCommand, bankId));
			AllBanks.
				ForEach(bankId => FillPrefilters(llrpCommand, rfidCommand, bankId));
		}

		private static void FillAccessParams(Command llrpCommand, RfidCommand rfidCommand, RfidBankId bankId)
		{
			// A command that is neither a read nor a write command adds no access parameters.
			var rfidReadCommand = rfidCommand as RfidReadCommand;

			if (rfidReadCommand != null)
			{
				// если это Read команда
				var accessRead = GetReadAccessParam(bankId, rfidReadCommand.ReadParams);

				// Null means the command reads nothing from this bank, so no AccessRead is added
				// for it.
				if (accessRead == null)
					return;

				llrpCommand.Reads.Add(accessRead);
			}
			else if (rfidCommand is RfidWriteCommand)
			{
				// если это Write команда
				var minimalRfidChip = rfidCommand.GetMinimalRfidChip(bankId);			
				var rfidWriteCommand = rfidCommand as RfidWriteCommand;
				var writeParams = rfidWriteCommand.WriteParams;
				AccessWrite accessWrite = GetWriteAccessParam(bankId, writeParams);

				int maxSize = minimalRfidChip.GetBankMaxSize(bankId);

				// Twice the word offset gives a byte offset, and adding the data length gives the
				// end in bytes, which is converted to bits. For example, offset 2 words with 8
				// data bytes gives 12 bytes, or 96 bits, which passes only if the bank holds at
				// least 96 bits.
				if ((2 * accessWrite.OffsetInWords + accessWrite.DataLength).InBits() > maxSize)
				{
					throw new ArgumentException(String.Format(SR.Values_are_out_of_memory_bank, 
						maxSize, bankId, minimalRfidChip.DisplayName));
				}

				if (accessWrite.BankId == bankId)
				{
					foreach (var wp in rfidWriteCommand.WriteParams)
					{
						if (wp.Field.BankId == bankId)
						{
							var strValue = wp.Value as string;
							// Each character of a string value counts as 8 bits. "ABC" for a
							// 16-bit field gives 24 > 16 and throws. Null or empty strings,
							// non-string values and fields with no positive length skip the check.
							if (!String.IsNullOrEmpty(strValue) && 
								wp.Field.LengthInBits > 0 &&
								strValue.Length * 8 > wp.Field.LengthInBits)
							{
								throw new ArgumentException(LR.Get("The data size exceeds the size for writing in the command"));
							}
						}
					}
				}

				llrpCommand.Writes.Add(accessWrite);
			}
		}

		/// <summary>
		/// Joins the bit ranges of every read parameter in this bank and stops early once the range
		/// covers the whole bank. It returns null if no parameter targets the bank. Aligning to
		/// words before conversion keeps partial words inside the read.
		/// </summary>
		private static AccessRead GetReadAccessParam(RfidBankId bankId, 
			IEnumerable<RfidCommandReadParam> readParams)
		{
			MemoryBankBitRange range = new MemoryBankBitRange();
			Boolean bankFound = false;
			
			foreach (RfidCommandReadParam readParam in readParams)
			{
				if (readParam.Field.BankId == bankId)
				{
					bankFound = true;
					if (range.IsFullBank)
						break;
					range = range.Join(readParam.Field.GetRange());
				}
			}

			if (!bankFound)
				return null;

			range = range.AlignToWords();

			return new AccessRead()
			{
				BankId = bankId,
				OffsetInWords = range.Offset.InWords(),
				LengthInWords = range.Length.InWords()
			};
		}

		/// <summary>
		/// Looks up a public property named "Value" by reflection on the runtime type. When there
		/// is none it returns false and leaves value untouched.
		/// </summary>
		private static bool GetParamValue(RfidCommandParam param, 
			ref object value)
		{
			var prop = param.GetType().GetProperty("Value");
			if (prop == null)
				return false;
			value = prop.GetValue(param, null);
			return true;
		}

		private static bool GetParamConvertion(RfidCommandParam param,
			ref CustomRfidFieldConvertion convertion)
		{
			// Same lookup for "Convertion". A property of another type makes the cast throw.
			var prop = param.GetType().GetProperty("Convertion");
			if (prop == null)
				return false;
			convertion = (CustomRfidFieldConvertion)prop.GetValue(param, null);
			return true;
		}

		/// <summary>
		/// Works in three passes over the parameters of this bank. The first sets each value on a
		/// fresh RfidTag. The second joins the ranges of fixed-position fields, but the first
		/// non-fixed field turns the range into Any and stops the pass. If Any was hit, the tag
		/// encodes the bank itself and may change the range. Otherwise the stream starts empty. The
		/// third pass appends the fixed fields in parameter order, using a non-default conversion
		/// when one is set.
		/// </summary>
		private static void GetBankDataBitStream(RfidBankId bankId, IEnumerable<RfidCommandParam> pars, 
			ref BitStream array, ref MemoryBankBitRange range, ref RfidTag tag)
		{
			tag = new RfidTag();

			var tagIdIsAny = false;
			foreach (RfidCommandParam p in pars)
			{
				if (p.Field.BankId == bankId)
				{
					Object value = null;
					if (GetParamValue(p, ref value))
						p.Field.SetValue(tag, value);
				}
			}
			foreach (RfidCommandParam p in pars)
			{
				if (p.Field.BankId == bankId)
				{
					if (p.Field.IsFixed)
						range = range.Join(p.Field.GetRange());
					else
					{
						tagIdIsAny = true;
						range = MemoryBankBitRange.Any;
						break;
					}
				}
			}
			if (tagIdIsAny)
				array = new BitStream(tag.EncodeAllowAnyTagID(bankId, ref range));
			else
				array = new BitStream();
			foreach (RfidCommandParam p in pars)
			{
				if (p.Field.BankId == bankId && p.Field.IsFixed)
				{
					Object value = null;
					var convertion = CustomRfidFieldConvertion.Default;
					if (GetParamValue(p, ref value))
					{
						GetParamConvertion(p, ref convertion);
						if (convertion != CustomRfidFieldConvertion.Default)
							convertion.Encode(array, value);
						else
							p.Field.Encode(array, value);
					}
				}
			}
		}

		private static AccessWrite GetWriteAccessParam(RfidBankId bankId, IEnumerable<RfidCommandWriteParam> writeParams)
		{
			MemoryBankBitRange range = new MemoryBankBitRange();

			BitStream array = null;
			RfidTag tag = null;

			GetBankDataBitStream(bankId, writeParams.Cast<RfidCommandParam>(), ref array, ref range, ref tag);

			range = range.AlignToWords();
			// Only the first write parameter of this bank decides the lock; later ones are
			// ignored. With no parameter in the bank the lock stays None.
			LockPayload lockPayload = LockPayload.None;

			foreach (var wp in writeParams)
			{
				if (wp.Field.BankId == bankId)
				{
					lockPayload = wp.Lock;
					break;
				}
			}

			return new AccessWrite()
			{
				BankId = bankId,
				Data = array.ToDoubleBytesArray(),
				OffsetInWords = range.Offset.InWords(),
				Lock = lockPayload
			};
		}

		private static void FillPrefilters(Command llrpCommand, RfidCommand rfidCommand, RfidBankId bankId)
		{
			IEnumerable<RfidCommandReadParam> readParams = null;
			if (rfidCommand != null && rfidCommand is RfidReadCommand)
			{
				readParams = ((RfidReadCommand)rfidCommand).ReadParams;
			}

			// Outside EPC, each where condition becomes its own prefilter. This includes the Where
			// conditions attached to known fields read from this bank.
			if (bankId != RfidBankId.EPC)
			{
				// если это не фильтры эпц
				List<RfidCommandWhereParam> whereParams = new List<RfidCommandWhereParam>();
				foreach (RfidCommandWhereParam wp in rfidCommand.WhereParams)
				{
					if (wp.Field.BankId == bankId)
					{
						whereParams.Add(wp);
					}
				}
				if (readParams != null)
				{
					foreach (RfidCommandReadParam readParam in readParams)
					{
						if (readParam.Field.BankId == bankId)
						{
							KnownRfidField knownRfidField = readParam.Field as KnownRfidField;
							if (knownRfidField != null)
							{
								foreach (RfidCommandWhereParam wp in knownRfidField.Where)
								{
									whereParams.Add(wp);
								}
							}
						}
					}
				}
				// Null is passed because the known-field conditions were already merged into
				// whereParams above.
				foreach (PreFilter prefilter in GetPrefilters(whereParams, null))
				{
					llrpCommand.Prefilters.Add(prefilter);
				}
			}
			else
			{
				var minimalRfidChip = rfidCommand.GetMinimalRfidChip(bankId);
				
				// если это фильтр ЕПЦ
				PreFilter prefilterForBank = GetPrefilterForBank(bankId, rfidCommand.WhereParams, readParams);

				if (prefilterForBank == null)
					return;

				int maxSize = minimalRfidChip.GetBankMaxSize(bankId);

				if (prefilterForBank.OffsetInBits + prefilterForBank.LengthInBits > maxSize)
				{
					throw new ArgumentException(String.Format(SR.Values_are_out_of_memory_bank,
						maxSize, bankId, minimalRfidChip.DisplayName));
				}

				llrpCommand.Prefilters.Add(prefilterForBank);
			}
		}

		/// <summary>
		/// Trims the filter so it ends no later than 32 bits plus the end of the UII encoding
		/// range. For example, UII range offset 0 and length 96 gives an end of 128. A filter at
		/// offset 32 with length 112 ends at 144, so its length drops by 16 to 96. Missing parts of
		/// the tag, a false range result or any exception leave both values unchanged.
		/// </summary>
		private static void AdjustEPCGS1FilterBits(RfidTag tag, ref int offsetInBits, ref int lengthInBits)
		{
			if (tag == null)
				return;
			if (tag.EPCUIIBANK == null)
				return;
			if (tag.EPCUIIBANK.EPCUII == null)
				return;
			try
			{
				var range = new MemoryBankBitRange();
				if (!tag.EPCUIIBANK.EPCUII.GetEncodingBitRange(ref range))
					return;
				// выравниваем EPC UII (GS1)
				if (32 + range.Offset + range.Length < offsetInBits + lengthInBits)
				{
					lengthInBits = lengthInBits -
						(offsetInBits + lengthInBits - (32 + range.Offset + range.Length));
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// EPC where conditions are taken from the command and from the Where lists of every known
		/// read field. Unlike the non-EPC path, the read parameters are not narrowed to this bank
		/// first.
		/// </summary>
		private static PreFilter GetPrefilterForBank(RfidBankId bankId, 
			IEnumerable<RfidCommandWhereParam> whereParams,
			IEnumerable<RfidCommandReadParam> readParams)
		{
			MemoryBankBitRange range = new MemoryBankBitRange();

			BitStream array = null;
			RfidTag tag = null;

			List<RfidCommandParam> commandParams = new List<RfidCommandParam>();
			foreach (RfidCommandWhereParam wp in whereParams)
				commandParams.Add(wp);
			if (readParams != null)
			{
				foreach (RfidCommandReadParam rp in readParams)
				{
					KnownRfidField knownRfidField = rp.Field as KnownRfidField;
					if (knownRfidField != null)
					{
						foreach (RfidCommandWhereParam wp in knownRfidField.Where)
							commandParams.Add(wp);
					}
				}
			}

			GetBankDataBitStream(bankId, commandParams, ref array, ref range, ref tag);

			int length = range.Length;

			// A range length of -1 or 0 falls back to the number of encoded bits. If that is still
			// not positive, no prefilter is built.
			if (length == -1 || length == 0)
				length = array.Length;

			if (length <= 0)
			{
				return null;
			}

			// 0 - это начало сегмента, по которому работает фильтрация
			int offsetInBits = range.Offset;

			// A negative offset, such as one coming from an Any range, is clamped to the start of
			// the bank.
			if (offsetInBits < 0)
				offsetInBits = 0;

			// epc биты заворачиваем
			if (bankId == RfidBankId.EPC)
			{
				AdjustEPCFilterLowerBoundToTagIdBits(ref array, ref offsetInBits, ref length);
				AdjustEPCGS1FilterBits(tag, ref offsetInBits, ref length);
			}

			return new PreFilter(bankId, array.ToDoubleBytesArray(),
				offsetInBits, length);
		}

		/// <summary>
		/// Moves the filter start up to bit 32 and drops the encoded bits that lay before it. For
		/// example, offset 16 with length 64 gives bitsOutside 16, offset 32 and length 48, and the
		/// stream keeps 48 bits starting at bit 16. A filter that ends at or before bit 32 keeps
		/// length 0 and an empty stream.
		/// </summary>
		private static void AdjustEPCFilterLowerBoundToTagIdBits(ref BitStream array,
			ref int offsetInBits, ref int lengthInBits)
		{
			if (offsetInBits >= 32)
				return;

			int bitsOutside = (32 - offsetInBits);
			offsetInBits = 32; // выравниваем область фильтрации до HID, TypeBits и TagID

			lengthInBits = lengthInBits - bitsOutside;

			// ничего фильтрового задано не было - чуть меньше размера поля
			if (lengthInBits < 0)
				lengthInBits = 0;

			if (lengthInBits > 0)
			{
				byte[] newArray = array.ToBytesArray(bitsOutside, lengthInBits);
				array = new BitStream(newArray);
			}
			else
				array = new BitStream();
		}

		private static IEnumerable<PreFilter> GetPrefilters(IEnumerable<RfidCommandWhereParam> whereParams,
			IEnumerable<RfidCommandReadParam> readParams)
		{
			List<PreFilter> preFilters = new List<PreFilter>();

			foreach (RfidCommandWhereParam wp in whereParams)
			{
				preFilters.Add(GetPreFilter(wp));
			}

			if (readParams != null)
			{
				foreach (RfidCommandReadParam rp in readParams)
				{
					KnownRfidField knownRfidField = rp.Field as KnownRfidField;
					if (knownRfidField != null)
					{
						foreach (RfidCommandWhereParam wp in knownRfidField.Where)
						{
							preFilters.Add(GetPreFilter(wp));
						}
					}
				}
			}

			return preFilters;
		}

		/// <summary>
		/// Encodes one condition on its own. The offset comes from the field range, and the length
		/// falls back to the encoded bit count when the range gives -1 or 0.
		/// </summary>
		private static PreFilter GetPreFilter(RfidCommandWhereParam whereParam)
		{
			BitStream bits = new BitStream();
			MemoryBankBitRange range = whereParam.Field.GetRange();
			whereParam.Field.Encode(bits, whereParam.Value);

			byte[] data = bits.ToBytesArray();
			int length = range.Length;

			// работаем с битсрим
			if (length == -1 || length == 0)
				length = bits.Length;

			return new PreFilter(whereParam.Field.BankId,
				data, range.Offset, length);
		}
	}

	public class ExecutionResults
	{
		string commandId;
		/// <summary>
		/// The list is created once; TagsData hands out this same mutable list so callers can
		/// append results to it.
		/// </summary>
		List<TagData> tagsData = new List<TagData>();

        public ExecutionResults(string commandId)
		{
			this.commandId = commandId;
		}

		public String CommandId
		{
			get { return commandId; }
		}

        public IList<TagData> TagsData
		{
			get { return tagsData; }
		}
	}

	public class PreFilter
	{
		/// <summary>
		/// Stored exactly as built by CommandBuilder, in the bit order used while encoding.
		/// </summary>
		private byte[] _data;

		public PreFilter(RfidBankId bankId, byte[] data, 
			int offsetInBits, int lengthInBits)
		{
			this.BankId = bankId;
			this._data = data;
			this.OffsetInBits = offsetInBits;
			this.LengthInBits = lengthInBits;
		}

		public RfidBankId BankId { get; set; }

		/// <summary>
		/// Внимание!!! 
		/// Используйте метод GetRightBitOrderData() для получения данных.
		/// Поле устарело и будет удалено в будущем!
		/// </summary>
		[Obsolete("Для получения Data использовать GetRightBitOrderData()")]
		public byte[] Data
		{
			get { return _data; }
		}

		public int OffsetInBits { get; set; }
		public int LengthInBits { get; set; }

		/// <summary>
		/// Внимание всех клиентов этой библиотеки!!!
		/// Данный метод отвечает за приведение данных, заданных в обратном порядке бит к правильному,
		/// для проведения фильтрации метки по данному критерию.
		/// При фильтрации необходимо использовать исключительно данный метод!!!
		/// </summary>
		public byte[] GetRightBitOrderData()
		{
			// Only EPC data is passed through BitStream.RotateBytes. Other banks are returned as
			// the same array that Data exposes.
			if (BankId == RfidBankId.EPC)
			{
				return BitStream.RotateBytes(_data);
			}
			else
			{
				return _data;
			}
		}
	};

	public class TagData
	{
		#region Constructor

		public TagData() { }
	
		#endregion

		#region Members

		/// <summary>
		/// The bank fields are public fields that stay null until assigned.
		/// </summary>
		public BankData Reserved;
		public BankData EpcUii;
		public BankData Tid;
		public BankData User;

		#endregion
	
		#region Properties

		public String TagID { get; set; }
		public Int32 AntennaID { get; set; }

		public UInt16 PC { get; set; }
		public Int32 Rssi { get; set; }

		#endregion
	}

	public class BankData
	{
		#region Constructor

		public BankData() { }
	
		#endregion

		#region Properties

		/// <summary>
		/// A public field, unlike Data, which is a property.
		/// </summary>
		public Int32 OffsetInBits;

		public byte[] Data { get; set; }

		#endregion
	}
}
