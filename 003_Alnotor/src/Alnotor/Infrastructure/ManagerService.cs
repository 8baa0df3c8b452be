namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Клиент веб-службы менеджера серверов (ManagerService.asmx главного сервера).
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name="ManagerServiceSoap", Namespace="http://warehouse.example/EasyWarehouse")]
    public class ManagerService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public ManagerService(string url) {
            this.Url = url;
        }

        /// <summary>
        /// Клиент службы главного сервера по его адресу (http://host:port).
        /// </summary>
        public static ManagerService CreateManagerService(string serverAddress) {
            // база локального сервера адреса не хранит (MSServerAddress пуст): её служба - служба главного сервера этой машины
            if (string.IsNullOrEmpty(serverAddress))
                serverAddress = string.Format("http://localhost:{0}", MainServerSettings.Current.Port);
            return new ManagerService(serverAddress.TrimEnd('/') + "/ManagerService.asmx");
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://warehouse.example/EasyWarehouse/InitializeService", RequestNamespace="http://warehouse.example/EasyWarehouse", ResponseNamespace="http://warehouse.example/EasyWarehouse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void InitializeService(string targ) {
            this.Invoke("InitializeService", new object[] {
                        targ});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://warehouse.example/EasyWarehouse/DisposeService", RequestNamespace="http://warehouse.example/EasyWarehouse", ResponseNamespace="http://warehouse.example/EasyWarehouse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DisposeService() {
            this.Invoke("DisposeService", new object[0]);
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://warehouse.example/EasyWarehouse/Ping", RequestNamespace="http://warehouse.example/EasyWarehouse", ResponseNamespace="http://warehouse.example/EasyWarehouse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Ping() {
            this.Invoke("Ping", new object[0]);
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://warehouse.example/EasyWarehouse/StartDataServer", RequestNamespace="http://warehouse.example/EasyWarehouse", ResponseNamespace="http://warehouse.example/EasyWarehouse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void StartDataServer(string id) {
            this.Invoke("StartDataServer", new object[] {
                        id});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://warehouse.example/EasyWarehouse/StopDataServer", RequestNamespace="http://warehouse.example/EasyWarehouse", ResponseNamespace="http://warehouse.example/EasyWarehouse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void StopDataServer(string id) {
            this.Invoke("StopDataServer", new object[] {
                        id});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://warehouse.example/EasyWarehouse/StartPrintServer", RequestNamespace="http://warehouse.example/EasyWarehouse", ResponseNamespace="http://warehouse.example/EasyWarehouse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void StartPrintServer(string id) {
            this.Invoke("StartPrintServer", new object[] {
                        id});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://warehouse.example/EasyWarehouse/StopPrintServer", RequestNamespace="http://warehouse.example/EasyWarehouse", ResponseNamespace="http://warehouse.example/EasyWarehouse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void StopPrintServer(string id) {
            this.Invoke("StopPrintServer", new object[] {
                        id});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://warehouse.example/EasyWarehouse/GetDataServerStatus", RequestNamespace="http://warehouse.example/EasyWarehouse", ResponseNamespace="http://warehouse.example/EasyWarehouse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDataServerStatus(string id) {
            object[] results = this.Invoke("GetDataServerStatus", new object[] {
                        id});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://warehouse.example/EasyWarehouse/GetPrintServerStatus", RequestNamespace="http://warehouse.example/EasyWarehouse", ResponseNamespace="http://warehouse.example/EasyWarehouse", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetPrintServerStatus(string id) {
            object[] results = this.Invoke("GetPrintServerStatus", new object[] {
                        id});
            return ((string)(results[0]));
        }
    }
}
