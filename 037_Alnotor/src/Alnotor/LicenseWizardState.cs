using System.Collections.Generic;
using Alnotor.LicensingOnline;

namespace Alnotor
{
    /// <summary>
    /// Что делает мастер лицензий.
    /// </summary>
    public enum LicenseActionMode
    {
        /// <summary>Работа в окне менеджера лицензий.</summary>
        Default = 0,
        /// <summary>В мастере выбран переход в окно менеджера лицензий.</summary>
        DefaultMode = 1,
        /// <summary>Получить новую лицензию по коду активации.</summary>
        GetLicense = 2,
        /// <summary>Восстановить выданную лицензию по коду устройства.</summary>
        Restore = 3,
        /// <summary>Установить лицензии из файлов.</summary>
        AddFiles = 4
    }

    /// <summary>
    /// Общее состояние мастера лицензий и его страниц.
    /// </summary>
    public static class LicenseWizardState
    {
        public static LicenseActionMode ActionMode;
        public static int DeviceCodeMode;
        public static bool Obtained;
        public static string ObtainedDeviceCode;
        public static bool SuccessLicenseObtained;
        public static bool SuccessPageObtaining;
        public static bool SuccessPageError;
        public static string SuccessPageErrorText;
        public static List<string> Licenses = new List<string>();
        public static string ActivationCode;
        public static AppInfo ActivationProduct;
        public static string LicHolderName;
        public static string LicHolderPatronym;
        public static string LicHolderInn;
        public static string LicHolderEmail;
        public static string LicHolderPhone;
        public static string SiteUserId;
        public static string SiteCarrotId;
        public static string CurrentProductName;
    }
}
