using System;
using System.Text;

namespace Alnotor.RFID
{
	/// <summary>
	/// Hex text of byte arrays.
	/// </summary>
	public static class HexString
	{
		public static byte[] GetBytes(string hex)
		{
			if (hex == null)
				throw new ArgumentNullException("hex");
			if (hex.Length % 2 != 0)
				hex += "0";
			byte[] result = new byte[hex.Length / 2];
			for (int i = 0; i < result.Length; i++)
				result[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			return result;
		}

		public static string GetString(byte[] bytes)
		{
			StringBuilder sb = new StringBuilder(bytes.Length * 2);
			foreach (byte b in bytes)
				sb.Append(b.ToString("X2"));
			return sb.ToString();
		}

		/// <summary>Hex of a bank encoded as a bit stream (bytes kept lowest bit first).</summary>
		public static string GetBinaryString(byte[] bytes)
		{
			return GetString(BitStream.RotateBytes(bytes));
		}
	}
}
