/*
 * Wraps the update service's SOAP initialize and dispose operations as synchronous calls. It
 * shares the data client's XML namespace, and its endpoint path is fixed to UpdateService.asmx.
 * Neither call returns a value, so server failures appear only as exceptions from Invoke.
 */
using System.Xml.Serialization;

namespace Alnotor.ZalvaVik
{
    [System.Web.Services.WebServiceBindingAttribute(Name="UpdateServiceSoap", Namespace="http://alnotor.ru/EasyWarehouse")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(object[]))]
    public class UpdateServiceWebClient : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public UpdateServiceWebClient(string protocol, string server, int port) { 
			
			this.Url = string.Format("{0}://{1}:{2}/ZalvaVik/UpdateService.asmx", protocol, server, port);
        }
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alnotor.ru/EasyWarehouse/InitializeService", RequestNamespace="http://alnotor.ru/EasyWarehouse", ResponseNamespace="http://alnotor.ru/EasyWarehouse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void InitializeService(string strAppInstance) {
            // Invoke finds the operation by this name string, which must match the C# method's
            // name.
            this.Invoke("InitializeService", new object[] {
                        strAppInstance});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alnotor.ru/EasyWarehouse/DisposeService", RequestNamespace="http://alnotor.ru/EasyWarehouse", ResponseNamespace="http://alnotor.ru/EasyWarehouse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DisposeService() {
            this.Invoke("DisposeService", new object[0]);
        }
    }
}
