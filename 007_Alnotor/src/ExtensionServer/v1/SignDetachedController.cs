/*
 * Signing controller for the "SignDetached" task type; each task's decoded data gets a detached
 * CMS signature, returned as Base64.
 */
using Alnotor.Markirovka;
using Alnotor.Markirovka.ISMP.Security;

namespace Alnotor.ExtensionServer.v1
{
	public class SignDetachedController : SignController
	{
		public override string TaskType => "SignDetached";
		protected override string Sign(string data, string certThumb)
		{
			return _apiSecurity.SignDocument(data, certThumb);
		}
	}
}
