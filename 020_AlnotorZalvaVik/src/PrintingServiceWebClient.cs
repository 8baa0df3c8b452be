/*
 * Wraps the printing service's SOAP operations as synchronous calls. It uses its own XML
 * namespace, separate from the data and update clients. It offers initialization and a connection
 * check but no dispose operation.
 */
using System.Xml.Serialization;

namespace Alnotor.ZalvaVik
{
    [System.Web.Services.WebServiceBindingAttribute(Name="PrintingServiceSoap", Namespace="http://alnotor.ru/EasyWarehousePrinting")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(object[]))]
    public class PrintingServiceWebClient : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public PrintingServiceWebClient(string protocol, string server, int port) { 
			
			// Only the path segment differs from the other clients, so the same protocol, server
			// and port reach all three services on one host.
			this.Url = string.Format("{0}://{1}:{2}/ZalvaVik/PrintingService.asmx", protocol, server, port);
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alnotor.ru/EasyWarehousePrinting/InitializeService", RequestNamespace="http://alnotor.ru/EasyWarehousePrinting", ResponseNamespace="http://alnotor.ru/EasyWarehousePrinting", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void InitializeService(string strAppInstance) {
            this.Invoke("InitializeService", new object[] {
                        strAppInstance});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alnotor.ru/EasyWarehousePrinting/CheckConnection", RequestNamespace="http://alnotor.ru/EasyWarehousePrinting", ResponseNamespace="http://alnotor.ru/EasyWarehousePrinting", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckConnection(string xml) {
            // Invoke locates the operation by this name string, and the boolean is unboxed from
            // the single result slot.
            object[] results = this.Invoke("CheckConnection", new object[] {
                        xml});
            return ((bool)(results[0]));
        }
    }
}
