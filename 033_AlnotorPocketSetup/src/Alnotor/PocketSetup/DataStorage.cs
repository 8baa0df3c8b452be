using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Alnotor.PocketSetup
{
    public delegate void GetEnvironmentCompletedEventHandler(object sender, GetEnvironmentCompletedEventArgs e);

    public class GetEnvironmentCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal GetEnvironmentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <summary>
        /// The configuration (Alnotor.Warehouse.Environment) as XML.
        /// </summary>
        public string Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (string)results[0];
            }
        }
    }

    /// <summary>
    /// Client of the data server's web service ZalvaVik/DataStorage.asmx: the configuration and
    /// the users of the database, as XML.
    /// </summary>
    [WebServiceBinding(Name = "DataStorageSoap", Namespace = "http://tempuri.org/")]
    public class DataStorage : SoapHttpClientProtocol
    {
        private System.Threading.SendOrPostCallback getEnvironmentCompleted;

        public event GetEnvironmentCompletedEventHandler GetEnvironmentCompleted;

        [SoapDocumentMethod("http://tempuri.org/GetEnvironment")]
        public string GetEnvironment(object lastUpdate)
        {
            object[] results = Invoke("GetEnvironment", new object[] { lastUpdate });
            return (string)results[0];
        }

        public void GetEnvironmentAsync(object lastUpdate, object userState)
        {
            if (getEnvironmentCompleted == null)
                getEnvironmentCompleted = OnGetEnvironmentCompleted;
            InvokeAsync("GetEnvironment", new object[] { lastUpdate }, getEnvironmentCompleted, userState);
        }

        private void OnGetEnvironmentCompleted(object arg)
        {
            var ev = GetEnvironmentCompleted;
            if (ev != null)
            {
                var args = (InvokeCompletedEventArgs)arg;
                ev(this, new GetEnvironmentCompletedEventArgs(args.Results, args.Error, args.Cancelled, args.UserState));
            }
        }

        [SoapDocumentMethod("http://tempuri.org/GetAuthorization")]
        public string GetAuthorization(object lastUpdate)
        {
            object[] results = Invoke("GetAuthorization", new object[] { lastUpdate });
            return (string)results[0];
        }
    }
}
