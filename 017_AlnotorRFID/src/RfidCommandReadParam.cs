/*
 * A read parameter wrapping a field; it renders as that field's command text.
 */
using static Alnotor.RFID.GS1.Epc;

namespace Alnotor.RFID
{
	public class RfidCommandReadParam : RfidCommandParam
	{
		public RfidCommandReadParam(RfidField field)
			: base(field)
		{
		}

		public override string ToString()
		{
			return this.Field.ToString();
		}

	}
}
