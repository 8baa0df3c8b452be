/*
 * Exception whose only behaviour is passing its message to the base Exception constructor.
 */
using System;

namespace Alnotor.ZalvaVik
{
	public class LoaodTemplateException : Exception
	{

		public LoaodTemplateException(string message)
			: base(message)
		{
		}
	}
}
