/*
 * Maps API error codes to localized texts, built once in the static constructor. Codes missing
 * from the table get the localized "No description".
 */
using System.Collections.Generic;

namespace Alnotor.ExtensionServer.v1
{
    public static class ApiErrorDescription
    {
        static ApiErrorDescription()
        {
            // The texts are looked up once, when the class is first used.
            _descriptions = new Dictionary<ApiError, string>()
            {
                {ApiError.None, LR.Get("No error")},
                {ApiError.Unknown, LR.Get("Unknown error")},
                {ApiError.RequestNullOrEmpty, LR.Get("Request body null or empty")},
                {ApiError.SignDataNullOrEmpty, LR.Get("Signature data is null or empty")},
                {ApiError.CertificateNoFound, LR.Get("Certificate no found")}
            };
        }

        private static Dictionary<ApiError, string> _descriptions;

        public static string GetDescription(ApiError errorCode)
        {
            if (_descriptions.ContainsKey(errorCode))
                return _descriptions[errorCode];
            return LR.Get("No description");
        }
    }
}
