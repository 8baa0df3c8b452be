/*
 * Defines a logging contract with one method that accepts text.
 */
namespace Alnotor.ExtensionServer
{
	public interface ILogger
	{
		void Write(string text);
	}
}
