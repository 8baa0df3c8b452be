namespace Alnotor.RFID.Properties
{
	/// <summary>
	/// The library's strings (Alnotor.RFID.SR) under the name some files use.
	/// </summary>
	internal class SR : Alnotor.RFID.SR
	{
	}
}
