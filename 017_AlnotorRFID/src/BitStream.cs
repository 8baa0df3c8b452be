using System;
using System.Collections.Generic;

using Alnotor.RFID.BinaryCoding;

namespace Alnotor.RFID
{
	/// <summary>
	/// Bit buffer of a memory bank. Bits are kept in stream order; a byte array holds them
	/// lowest bit first (the form of RotateBytes), hex strings hold them highest bit first.
	/// Multi-bit values are read and written with the first stream bit as the most significant.
	/// </summary>
	public class BitStream
	{
		private readonly List<bool> bits = new List<bool>();

		public BitStream()
		{
		}

		public BitStream(int bytes)
		{
			for (int i = 0; i < bytes * 8; i++)
				bits.Add(false);
		}

		public BitStream(byte[] data)
		{
			foreach (byte b in data)
			{
				for (int i = 0; i < 8; i++)
					bits.Add(((b >> i) & 1) != 0);
			}
		}

		public BitStream(string hex)
			: this(RotateBytes(HexString.GetBytes(hex)))
		{
		}

		public static byte[] RotateBytes(byte[] data)
		{
			byte[] result = new byte[data.Length];
			for (int i = 0; i < data.Length; i++)
				result[i] = data[i].RotateBits();
			return result;
		}

		public int ReadOffset { get; set; }
		public int WriteOffset { get; set; }

		public int Length
		{
			get { return bits.Count; }
		}

		public bool IsEOF()
		{
			return ReadOffset >= bits.Count;
		}

		public bool this[int index]
		{
			get
			{
				if (index < 0 || index >= bits.Count)
					throw new IndexOutOfRangeException();
				return bits[index];
			}
			set
			{
				while (bits.Count <= index)
					bits.Add(false);
				bits[index] = value;
			}
		}

		public long this[int offset, int length]
		{
			get
			{
				if (offset < 0 || length < 0 || offset + length > bits.Count)
					throw new IndexOutOfRangeException();
				ulong value = 0;
				for (int i = 0; i < length; i++)
					value = (value << 1) | (bits[offset + i] ? 1UL : 0UL);
				return (long)value;
			}
			set
			{
				for (int i = 0; i < length; i++)
				{
					int shift = length - 1 - i;
					this[offset + i] = shift < 64 && (((ulong)value >> shift) & 1) != 0;
				}
			}
		}

		public long GetRange(int from, int to)
		{
			return this[from, to - from + 1];
		}

		#region Reading

		public bool Read()
		{
			bool value = this[ReadOffset];
			ReadOffset++;
			return value;
		}

		public long Read(int length)
		{
			long value = this[ReadOffset, length];
			ReadOffset += length;
			return value;
		}

		public string ReadHex(int length)
		{
			if (ReadOffset + length > bits.Count)
				throw new IndexOutOfRangeException();
			string hex = HexString.GetString(RotateBytes(ToBytesArray(ReadOffset, length)));
			ReadOffset += length;
			return hex;
		}

		public string ReadToEnd()
		{
			return ReadHex(Math.Max(0, bits.Count - ReadOffset));
		}

		public byte[] PeekBytes(int length)
		{
			if (ReadOffset + length > bits.Count)
				throw new IndexOutOfRangeException();
			return ToBytesArray(ReadOffset, length);
		}

		#endregion

		#region Writing

		public void Write(bool value)
		{
			this[WriteOffset] = value;
			WriteOffset++;
		}

		public void Write(long value, int length)
		{
			this[WriteOffset, length] = value;
			WriteOffset += length;
		}

		public void Write(ulong value, int length)
		{
			Write((long)value, length);
		}

		public void Write(byte[] data)
		{
			foreach (byte b in data)
			{
				for (int i = 0; i < 8; i++)
					Write(((b >> i) & 1) != 0);
			}
		}

		public void WriteHex(string hex)
		{
			Write(RotateBytes(HexString.GetBytes(hex)));
		}

		public void CopyTo(BitStream target)
		{
			foreach (bool bit in bits)
				target.Write(bit);
		}

		#endregion

		#region Output

		public byte[] ToBytesArray()
		{
			return ToBytesArray(0, bits.Count);
		}

		/// <summary>Bytes of a range; bits past the end count as 0.</summary>
		public byte[] ToBytesArray(int offset, int length)
		{
			byte[] result = new byte[(length + 7) / 8];
			for (int i = 0; i < length; i++)
			{
				if (offset + i < bits.Count && bits[offset + i])
					result[i / 8] |= (byte)(1 << (i % 8));
			}
			return result;
		}

		/// <summary>Bytes padded to whole 16-bit words.</summary>
		public byte[] ToDoubleBytesArray()
		{
			byte[] bytes = ToBytesArray();
			if (bytes.Length % 2 == 0)
				return bytes;
			byte[] result = new byte[bytes.Length + 1];
			bytes.CopyTo(result, 0);
			return result;
		}

		public override string ToString()
		{
			return HexString.GetBinaryString(ToBytesArray());
		}

		#endregion
	}
}
