/*
 * Describes a write of field values under where conditions. Validate checks the explicit
 * conditions and those implied by each known written field in one shared dictionary.
 * GetPrepareWriteCommand derives an extra write that initializes the EPC from the chip model named
 * in a condition on the whole TID bank.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Alnotor.RFID {
	public class RfidWriteCommand : RfidCommand {
		public RfidCommandParamCollection<RfidCommandWriteParam> WriteParams
		{ get { return writeParams; } }


		private RfidCommandParamCollection<RfidCommandWriteParam> writeParams =
			new RfidCommandParamCollection<RfidCommandWriteParam>();

		public override void Validate() {
			var whereList = new Dictionary<RfidField, KeyValuePair<RfidCommandParam, RfidCommandWhereParam>>();
			foreach (var where in this.WhereParams) {
				Validate_CheckContradictingWhereConditions(whereList, where, where);
			}

			foreach (var write in this.WriteParams) {
				var k = write.Field as KnownRfidField;
				if (k != null) {
					foreach (var knownWhere in k.Where) {
						Validate_CheckContradictingWhereConditions(whereList, write, knownWhere);
					}
				}
			}
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder("WRITE");

			if (WriteParams.Count > 0) { sb.Append(" ").Append(WriteParams, ", "); }
			if (WhereParams.Count > 0) { sb.Append(" WHERE ").Append(WhereParams, ", "); }

			return sb.ToString();
		}

		public RfidWriteCommand GetPrepareWriteCommand() {
			RfidCommandWriteParam prepare = null;

			// Only a condition covering the whole TID bank (offset 0, length -1) whose value is a
			// TID_BANK with a chip model qualifies; the first one ends the search.
			foreach (var where in this.WhereParams) {
				if ((where.Field.BankId == RfidBankId.TID)
					&& (where.Field.OffsetInBits == 0)
					&& (where.Field.LengthInBits == -1)) {

					var read_tid = where.Value as RfidTag.TID_BANK;
					if (read_tid != null) {
						if (read_tid.ChipModel != null) {
							prepare = read_tid.ChipModel.CreateEPCInitializationWriteParam();
							break;
						}
					}
				}
			}

			if (prepare != null) {
				RfidWriteCommand prepareCmd = new RfidWriteCommand();
				prepareCmd.WriteParams.Add(prepare);

				// The preparation command reuses the same where param instances, so it targets the
				// same tags; null comes back when no condition qualified.
				foreach (var where in this.WhereParams) {
					prepareCmd.WhereParams.Add(where);
				}

				return prepareCmd;
			}

			return null;
		}
	}
}
