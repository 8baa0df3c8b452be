using System;
using System.Linq;
using System.Text;

using Alnotor.Barcoding;
using Alnotor.RFID.ISO;
using Alnotor.RFID.BinaryCoding;
using DSFID = Alnotor.RFID.ISO.DSFID;

namespace Alnotor.RFID.ANSI
{
	/// <summary>
	/// Provides access to tag data of an ANSI MH10.8.2 formatted UID
	/// </summary>
	public class AnsiUii : Uii
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AnsiUii"/> class.
		/// </summary>
		public AnsiUii()
			: this(0)
		{
		}

		DataElementCollection dataElements = new DataElementCollection();

		/// <summary>
		/// Initializes a new instance of the <see cref="AnsiUii"/> class.
		/// </summary>
		/// <param name="afi">AFI value to use in the UII.</param>
		public AnsiUii(Afi afi)
			: base(afi)
		{
			Optimized = true;
		}

		/// <summary>
		/// Gets a brief description of the UII type implementation
		/// </summary>
		/// <returns>description of the UII type implementation</returns>
		public override string GetTypeName()
		{
			return "ANSI";
		}

		/// <summary>
		/// Gets or sets whether the UII should be encoded as per ANS MH10.8.2 Optimised Virtual Encoding Scheme. 
		/// Default value - optimized.
		/// </summary>
		public bool Optimized { get; set; }

		/// <summary>
		/// DI 11S "Fixed Asset" field - must be set in ANS MH10.8.2 Optimised Virtual Encoding Scheme
		/// </summary>
		[RfidField(RfidBankId.EPC)]
		public string AssetId
		{
			get { return this[DataIdentifier.ID_11S.IDString]; }
			set { if (string.IsNullOrEmpty(value)) throw new Exception("AnsiUii.AssetId cannot be null or empty"); this[DataIdentifier.ID_11S.IDString] = value; }
		}

		/// <summary>
		/// DI 26L "Location Code" field - must be set
		/// </summary>
		[RfidField(RfidBankId.EPC)]
		public string LocationCode
		{
			get { return this[DataIdentifier.ID_26L.IDString]; }
			set { if(string.IsNullOrEmpty(value)) throw new Exception("AnsiUii.LocationCode cannot be null or empty"); this[DataIdentifier.ID_26L.IDString] = value; }
		}

		/// <summary>
		/// DI 1H "Employee Code" field - must be set
		/// </summary>
		[RfidField(RfidBankId.EPC)]
		public string EmployeeCode
		{
			get { return this[DataIdentifier.ID_1H.IDString]; }
			set { if (string.IsNullOrEmpty(value)) throw new Exception("AnsiUii.EmployeeCode cannot be null or empty"); this[DataIdentifier.ID_1H.IDString] = value; }
		}

		/// <summary>
		/// Provides access to tag data by an RelativeOid
		/// </summary>
		/// <param name="oid">Relative OID of the data element.</param>
		/// <returns>Value of the data element.</returns>
		public string this[RelativeOid oid]
		{
			get
			{
				return dataElements[oid];
			}
			set
			{
				if (oid == null)
					throw new ArgumentNullException("oid");
				var di = DataIdentifier.GetByOID(oid.Oid);
				if (di == null)
					throw new ArgumentException(string.Format(Properties.SR.ANSI_unknown_di, oid), "oid");
				if (value != null && !di.IsValid(value))
					throw new ArgumentException(string.Format(Properties.SR.ANSI_invalid_di_value, value, di), "value");
				dataElements[oid] = value;
			}
		}

		/// <summary>
		/// Provides access to tag data by an DI Id string
		/// </summary>
		/// <param name="idString">DI Id string of the data element.</param>
		/// <returns>Value of the data element.</returns>
		public string this[string idString]
		{
			get
			{
				// try to search for element in the original OID space
				RelativeOid oid = RelativeOids.AnsiMH1082.GetOid(idString, Optimized);
				if (oid != null && dataElements.Contains(oid))
					return dataElements[oid];

				// try to search for element in the mapped OID space
				oid = RelativeOids.AnsiMH1082.GetOid(idString, !Optimized);
				if (oid != null && dataElements.Contains(oid))
					return dataElements[oid];

				return "";
			}
			set
			{
				if (string.IsNullOrEmpty(idString))
					throw new ArgumentNullException("idString");
				var di = DataIdentifier.GetByIdString(idString);
				if (di == null)
					throw new ArgumentException(string.Format(Properties.SR.ANSI_unknown_di, idString), "idString");
				if (value != null && !di.IsValid(value))
					throw new ArgumentException(string.Format(Properties.SR.ANSI_invalid_di_value, value, di), "value");

				dataElements[RelativeOids.AnsiMH1082.GetOid(idString, Optimized)] = value;
			}
		}

		/// <summary>
		/// Gets the product found by <see cref="ProductSearchCode"/>.
		/// </summary>
		public object SelectedProduct
		{
			get
			{
                return RfidCommonCoreSupportHelper.RfidCommonCoreSupport?.SelectedProduct(ProductSearchCode);
            }
		}

		/// <summary>
		/// Gets AssetID or if not specified, LocationCode
		/// </summary>
		public string ProductSearchCode
		{
			get
			{
				if (!String.IsNullOrEmpty(AssetId))
					return AssetId;

				return LocationCode;
			}
		}

		/// <summary>
		/// Specifies a value that identifies the type of data encoded within the UII.
		/// </summary>
		public override string Value
		{
			get { return null; }
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString()
		{
			StringBuilder result = new StringBuilder();
			foreach (DataElement item in dataElements)
			{
				if (result.Length > 0)
					result.Append(", ");
				result.Append(item.ToString());
			}
			return result.ToString();
		}

		/// <summary>
		/// If overridden in child class encodes UII in a <see cref="GTag.Epc"/> memory bank.
		/// </summary>
		/// <param name="alignToWords">if set to <c>true</c> aligns end of generated array of bytes to word.</param>
		/// <returns>Byte array that represents encoded UII.</returns>
		public override byte[] Encode(bool alignToWords)
		{
			if (!IsValid)
				return new byte[0];

			MemoryBank memoryBank = new MemoryBank(new MemoryBank.BinaryCoding.DSFID()
			{
				AccessMethod = DSFID.AccessMethod.NonDirectory,
                DataFormat = Optimized ? DSFID.DataFormat.AnsiDiMappingTable : DSFID.DataFormat.Di
            });

			foreach (DataElement item in dataElements)
			{
				if (item.Value != null)
			    memoryBank.DataElements[item.RelativeOid] = item.Value;
			}

			return memoryBank.Encode(alignToWords);
		}

		/// <summary>
		/// Decodes raw format of UII data.
		/// </summary>
		/// <param name="memoryBank">MemoryBank instance contains encoded UII bits.</param>
		/// <param name="afi">Application Family Identifier.</param>
		/// <returns>UII instance.</returns>
		public static AnsiUii Decode(MemoryBank memoryBank, Afi afi)
		{
			AnsiUii uii = new AnsiUii(afi);

			Exception lastException = null;
			foreach (DataElement de in memoryBank.DataElements)
			try
			{
				uii[de.RelativeOid] = de.Value;
			}
			catch (Exception ex)
			{
				lastException = ex;
			}
			if (lastException != null && uii.dataElements.Count == 0)
				throw lastException;

			return uii;
		}
	}
}
