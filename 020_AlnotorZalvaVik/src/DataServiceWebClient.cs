/*
 * Wraps the remote data storage SOAP operations as ordinary synchronous method calls. The
 * constructor sets the endpoint address. Each method packs its arguments into an object array for
 * the inherited Invoke and reads any return value from the first result slot. No call order among
 * InitializeService, CheckConnection and DisposeService is enforced here.
 */
using System.Xml.Serialization;

namespace Alnotor.ZalvaVik
{
    [System.Web.Services.WebServiceBindingAttribute(Name="DataStorageSoap", Namespace="http://alnotor.ru/EasyWarehouse")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(object[]))]
    public class DataServiceWebClient : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public DataServiceWebClient(string protocol, string server, int portVal) { 
			
			// The port is always written into the address explicitly, even when it is the scheme's
			// default, and the path is fixed to DataStorage.asmx.
			this.Url = string.Format("{0}://{1}:{2}/ZalvaVik/DataStorage.asmx", protocol, server, portVal);
        }
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alnotor.ru/EasyWarehouse/InitializeService", RequestNamespace="http://alnotor.ru/EasyWarehouse", ResponseNamespace="http://alnotor.ru/EasyWarehouse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void InitializeService(string strAppInstance) {
            // Invoke looks up the SOAP mapping by this method-name string, so it must match the C#
            // method's name.
            this.Invoke("InitializeService", new object[] {
                        strAppInstance});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alnotor.ru/EasyWarehouse/CheckConnection", RequestNamespace="http://alnotor.ru/EasyWarehouse", ResponseNamespace="http://alnotor.ru/EasyWarehouse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckConnection(string xml) {
            object[] results = this.Invoke("CheckConnection", new object[] {
                        xml});
            // A SOAP fault from the server surfaces as an exception thrown by Invoke, not as a
            // false result.
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alnotor.ru/EasyWarehouse/DisposeService", RequestNamespace="http://alnotor.ru/EasyWarehouse", ResponseNamespace="http://alnotor.ru/EasyWarehouse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DisposeService() {
            // Passes an empty array because the operation takes no parameters.
            this.Invoke("DisposeService", new object[0]);
        }
    }
}
