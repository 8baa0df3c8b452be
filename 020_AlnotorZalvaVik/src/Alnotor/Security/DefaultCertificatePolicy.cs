using System.Net;

namespace Alnotor.Security
{
    /// <summary>
    /// Политика сертификатов для вызовов служб на этом же компьютере (localhost): сертификат сервера принимается.
    /// </summary>
    public static class DefaultCertificatePolicy
    {
        public static void SetServicePointManagerCertificateValidation()
        {
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
        }
    }
}
