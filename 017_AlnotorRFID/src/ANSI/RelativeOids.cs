using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;

using Alnotor.Barcoding;
using Alnotor.RFID.ISO;
using Alnotor.RFID.BinaryCoding;

namespace Alnotor.RFID.ANSI
{
	/// <summary>
	/// Provides methods for conversion between the OIDs and DIs.
	/// </summary>
	public class RelativeOids
	{
		/// <summary>
		/// Provide mappings between ANS MH10.8.2 DIs and byte arrays in ANS MH10.8.2 and 
		/// ANS MH10.8.2 Optimised Virtual Encoding Scheme
		/// </summary>
		public static class AnsiMH1082
		{
		  #region Fields

			private static List<RelativeOid> all = new List<RelativeOid>();
			private static ReadOnlyCollection<RelativeOid> all_readonly = new ReadOnlyCollection<RelativeOid>(all);

		  #endregion

			/// <summary>
			/// Initializes the <see cref="RelativeOids.AnsiMH1082"/> class.
			/// </summary>
			static AnsiMH1082()
			{
				foreach ( DataIdentifier di in DataIdentifier.All )
				{
					var oid_mapped_di = new RelativeOid(
						 RootOid.ANSI_MH10_8_2,
						 EncodeDItoRelativeOID(di.IDString),
							di.IDString, di.IDString);
					var oid_optimised = new RelativeOid(
						 RootOid.ANSI_MH10_8_2_Optimised,
						 di.RelativeOID,
							di.IDString, di.IDString);

					all.Add(oid_mapped_di);
					all.Add(oid_optimised);
				}
			}

			/// <summary>
			/// Gets the ANSI MH10.8.2 defined set of OIDs.
			/// </summary>
			public static ICollection<RelativeOid> All { get { return all_readonly; } }

			/// <summary>
			/// Find OID by idString
			/// </summary>
			/// <param name="idString">ANSI MH10.8.2 DI or Synonym to search for</param>
			/// <param name="optimized">True if OID for "ANS MH10.8.2 Optimised" scheme needed</param>
			/// <returns>RelativeOid or null if not found</returns>
			public static RelativeOid GetOid(string idString, bool optimized)
			{
				if (string.IsNullOrEmpty(idString))
					throw new ArgumentNullException("idString");

				DataIdentifier di = DataIdentifier.GetByIdString(idString);
				if (di == null)
					return null;

				if (optimized)
					return ISO.RelativeOid.GetOid(RootOid.ANSI_MH10_8_2_Optimised, di.RelativeOID);
				else
					return ISO.RelativeOid.GetOid(RootOid.ANSI_MH10_8_2, EncodeDItoRelativeOID(di.IDString));
			}

			/// <summary>
			/// Converts a DI into a relative OID - based on ISO/IEC 15962 Section 5.2.5
			/// </summary>
			/// <param name="di">The DI to convert.</param>
			/// <returns>an OID relative that can be encoded into a byte array</returns>
			public static int EncodeDItoRelativeOID(string di)
			{
				BitStream bitStream = new BitStream();
				int val;
				for (val = 0; val < di.Length; val++)
				{
					if (!char.IsDigit(di[val]))
					{
						break;
					}
				}

				char data;
				if (val > 0)
				{
					uint prefixDigitsValue = uint.Parse(di.Substring(0, val));
					bitStream.Write(prefixDigitsValue, prefixDigitsValue.GetMostSignificantBitPosition());
				}
				data = di[val];
				bitStream.Write((data - 'A') + 1, 5);
				return (int)bitStream.Read(bitStream.WriteOffset);
			}

			/// <summary>
			/// Gets the data identifier for "Fixed Asset". For convenience.
			/// </summary>
			public static ISO.RelativeOid FixedAsset
			{
				get { return MappingTable.FixedAsset; }
			}

			/// <summary>
			/// Contains RelativeOIDs used in the ANSI MH10.8.2 Mapping Table picture.
			/// </summary>
			public static class MappingTable
			{
				/// <summary>
				/// Gets the data identifier for "Fixed Asset"
				/// </summary>
				public static ISO.RelativeOid FixedAsset
				{
					get { return ISO.RelativeOid.GetOid(RootOid.ANSI_MH10_8_2_Optimised, DataIdentifier.ID_11S.RelativeOID); }
				}
			}
		}
	}
}
