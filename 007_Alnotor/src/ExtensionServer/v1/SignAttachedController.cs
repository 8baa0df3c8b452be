/*
 * Signing controller for task type "SignAttached". It signs the data with SignAuthData of the
 * inherited security object and the given certificate thumbprint.
 */
namespace Alnotor.ExtensionServer.v1
{
    /// <summary>
    /// Контроллер для pkks/sign API
    /// </summary>
    public class SignAttachedController : SignController
    {
        public override string TaskType => "SignAttached";

        protected override string Sign(string data, string certThumb)
        {
            return _apiSecurity.SignAuthData(data, certThumb);
        }
    }
}
