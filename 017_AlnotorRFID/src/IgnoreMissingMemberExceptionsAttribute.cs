using System;

namespace Alnotor.RFID
{
	/// <summary>
	/// Marks a type whose members a serializer may miss without an error.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class IgnoreMissingMemberExceptionsAttribute : Attribute
	{
	}
}
