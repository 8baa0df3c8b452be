/*
 * Extension helpers on RfidBankId that give a lowercase bank name and a chip model's default bank
 * size.
 */
using System;

namespace Alnotor.RFID {
	public static class RfidTagBankId_ExternalMethods {
		/// <summary>
		/// Instance methods win over extension methods, so bankId.ToString() binds to
		/// Enum.ToString; this method runs only through a static call.
		/// </summary>
		public static string ToString(this RfidBankId bankId) {
			if (bankId == RfidBankId.EPC) { return "epc"; }
			if (bankId == RfidBankId.TID) { return "tid"; }
			if (bankId == RfidBankId.USER) { return "user"; }
			if (bankId == RfidBankId.RESERVED) { return "reserved"; }
			return "Undefined";
		}


		/// <summary>
		/// A null chipModel throws; banks without a case, such as None, return 0.
		/// </summary>
		public static uint GetBankDefaultLength(this RfidBankId bankId, RfidChipModel chipModel) {
			if (chipModel == null) { throw new ArgumentNullException("chipModel"); }

			if (bankId == RfidBankId.EPC) { return chipModel.EpcUiiBankSize; }
			if (bankId == RfidBankId.TID) { return (uint)chipModel.TidBankSize; }
			if (bankId == RfidBankId.USER) { return chipModel.UserBankSize; }
			if (bankId == RfidBankId.RESERVED) { return chipModel.ReservedBankSize; }
			return 0;
		}
	}
}
