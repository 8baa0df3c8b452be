using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Alnotor.LicensingOnline
{
    /// <summary>
    /// Клиент веб-службы лицензирования. Адрес службы - настройка LicenseManager_licensing_LicenseService
    /// (файл .config программы).
    /// </summary>
    [WebServiceBinding(Name = "LicensingSoap", Namespace = ExternalServer.NAMESPACE)]
    [XmlInclude(typeof(AppInfo))]
    public class ExternalServer : SoapHttpClientProtocol
    {
        public const string NAMESPACE = "http://alnotor.ru/Licensing";

        public ExternalServer()
        {
            Url = Alnotor.Licensing.LM.Properties.Settings.Default.LicenseManager_licensing_LicenseService;
        }

        /// <summary>
        /// Новая лицензия устройства по коду активации и данным владельца.
        /// </summary>
        [SoapDocumentMethod(NAMESPACE + "/GetLicense", RequestNamespace = NAMESPACE, ResponseNamespace = NAMESPACE)]
        public string GetLicense(string deviceCode, string activationCode, string inn, string email, string phone,
            string firstName, string lastName, string siteUserId, string siteCarrotId, AppInfo app)
        {
            object[] results = Invoke("GetLicense", new object[] { deviceCode, activationCode, inn, email, phone, firstName, lastName, siteUserId, siteCarrotId, app });
            return (string)results[0];
        }

        /// <summary>
        /// Уже выданная лицензия устройства.
        /// </summary>
        [SoapDocumentMethod(NAMESPACE + "/GetExistedLicense", RequestNamespace = NAMESPACE, ResponseNamespace = NAMESPACE)]
        public string GetExistedLicense(string name, string deviceCode)
        {
            object[] results = Invoke("GetExistedLicense", new object[] { name, deviceCode });
            return (string)results[0];
        }

        [SoapDocumentMethod(NAMESPACE + "/IsOEMActivationCode", RequestNamespace = NAMESPACE, ResponseNamespace = NAMESPACE)]
        public bool IsOEMActivationCode(string activationCode)
        {
            object[] results = Invoke("IsOEMActivationCode", new object[] { activationCode });
            return (bool)results[0];
        }

        [SoapDocumentMethod(NAMESPACE + "/GetAvaibleLicenses", RequestNamespace = NAMESPACE, ResponseNamespace = NAMESPACE)]
        public AppInfo[] GetAvaibleLicenses(string activationCode)
        {
            object[] results = Invoke("GetAvaibleLicenses", new object[] { activationCode });
            return (AppInfo[])results[0];
        }
    }

    /// <summary>
    /// Продукт, на который можно получить лицензию.
    /// </summary>
    [XmlType(Namespace = ExternalServer.NAMESPACE)]
    public class AppInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class GetExistedLicenseCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetExistedLicenseCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }

    public class GetAvailableAppsCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAvailableAppsCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }

    public class GetActivationLicensingInfoCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetActivationLicensingInfoCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }

    public class IsOEMActivationCodeCompletedEventArgs : AsyncCompletedEventArgs
    {
        public IsOEMActivationCodeCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }

    public class GetLicenseCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetLicenseCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }

    public class GetLicenseForOEMCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetLicenseForOEMCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }

    public class GetLicenseExCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetLicenseExCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }

    public class GetLicenseForOEMExCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetLicenseForOEMExCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }

    public class GetAvaibleLicensesCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAvaibleLicensesCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }
}
