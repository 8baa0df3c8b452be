/*
 * Describes a read of chosen fields under where conditions, in inventory session S0 unless
 * changed. Validate feeds the explicit where params and then each known read field's implied
 * conditions into one shared dictionary, so explicit and implied conditions are checked against
 * each other. DecodeResult lets each read field decode its part of the bank data before the tag
 * decodes the whole.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Alnotor.RFID {
	/// <summary>
	/// RfidReadCommand
	/// </summary>
	public class RfidReadCommand : RfidCommand {
		public RfidReadCommand() {
			Session = InventorySession.S0;
		}


		/// <summary>
		/// gets/sets the session.
		/// </summary>
		public InventorySession Session { get; set; }


		/// <summary>
		/// adds params here to tell the reader which memory 
		/// banks/fields needed.
		/// </summary>
		public RfidCommandParamCollection<RfidCommandReadParam> ReadParams {
			get { return readParams; }
		}

		private RfidCommandParamCollection<RfidCommandReadParam> readParams = new RfidCommandParamCollection<RfidCommandReadParam>();

		public override void Validate() {
			var whereList = new Dictionary<RfidField, KeyValuePair<RfidCommandParam, RfidCommandWhereParam>>();
			foreach (var where in this.WhereParams) {
				Validate_CheckContradictingWhereConditions(whereList, where, where);
			}

			// Read params whose field is not a KnownRfidField add no conditions.
			foreach (var read in this.ReadParams) {
				var k = read.Field as KnownRfidField;
				if (k != null) {
					foreach (var knownWhere in k.Where) {
						Validate_CheckContradictingWhereConditions(whereList, read, knownWhere);
					}
				}
			}
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder("READ");

			if (ReadParams.Count > 0) { sb.Append(" ").Append(ReadParams, ", "); }
			if (WhereParams.Count > 0) { sb.Append(" WHERE ").Append(WhereParams, ", "); }

			return sb.ToString();
		}

		public void DecodeResult(RfidBankData data, RfidTag intoTag) {
			foreach (var param in this.ReadParams) { param.Field.DecodeInto(data, intoTag); }
			intoTag.Decode(data);
		}
	}
}
