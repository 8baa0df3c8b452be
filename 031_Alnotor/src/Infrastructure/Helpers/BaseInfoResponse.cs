namespace Alnotor.Infrastructure.Helpers
{
    /// <summary>
    /// Base information that the database's data server gives (api/v1/BaseInfo).
    /// </summary>
    public class BaseInfoResponse
    {
        public string ConnectionQRCode { get; set; }
        public string[] AllConnectionStrings { get; set; }
        public string[] SwaggerAccessStrings { get; set; }
        public string[] WebAppAccessStrings { get; set; }
    }
}
