/*
 * Signing contract: auth data and documents, each given as a string or bytes, signed with a
 * certificate chosen by thumbprint.
 */
using System.Security.Cryptography.X509Certificates;

namespace Alnotor.Markirovka.ISMP.Security
{
	public interface IISMPSecurity
	{
		string SignAuthData(string data, string certificateThumb);
		byte[] SignAuthData(byte[] data, string certificateThumb);
		string SignDocument(string document, string certificateThumb);
		string SignDocument(byte[] document, string certificateThumb);
	}
}
