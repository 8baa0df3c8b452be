using System;
using System.Net;

namespace Alnotor.PocketSetup
{
    /// <summary>
    /// A WebClient whose requests give up after Timeout milliseconds.
    /// </summary>
    public class WebClientTimeout : WebClient
    {
        public int Timeout { get; set; } = 60000;

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request != null)
                request.Timeout = Timeout;
            return request;
        }
    }
}
