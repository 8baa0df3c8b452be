/*
 * Holds a user's code, mail address, token and name as settable properties, with no behavior of
 * its own.
 */
namespace Alnotor.Connectivity.CloudLite
{
    public class AlnotorUserInfo
    {
        public string UserCode { get; set; }
        public string UserMail { get; set; }

        public string UserToken { get; set; }
        public string UserName { get; set; }
    }
}
