using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Alnotor.Licensing
{
    /// <summary>
    /// Содержимое файла лицензии: корневой элемент License с атрибутами Uid, Date, Application, PresetId,
    /// SupportUntilDate, элементами LicenseData, App (Id, Name и ExternalSystem: Type, Name, RemoteCallsEnabled)
    /// и Device (Id, EndDate, SupportUntilDate, Banned и поля Field: Name, Value).
    /// </summary>
    public class LicensingInfo
    {
        public LicensingInfo()
        {
            Devices = new List<DeviceLicensingInfo>();
            SupportUntilDate = DateTime.MaxValue;
        }

        public string Uid { get; set; }
        public DateTime Date { get; set; }
        public string Application { get; set; }
        public string PresetId { get; set; }
        public string LicenseData { get; set; }
        public DateTime SupportUntilDate { get; set; }
        public AppLicenseData AppLicenseData { get; set; }
        public List<DeviceLicensingInfo> Devices { get; private set; }

        /// <summary>
        /// Путь файла, из которого прочитана лицензия.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Файл не прошёл проверку подписи.
        /// </summary>
        public bool BrokenFile { get; set; }

        /// <summary>
        /// Лицензия без приложения подходит любой базе.
        /// </summary>
        public bool IsCompatibleByAppId(string appId)
        {
            string id = AppLicenseData != null && !string.IsNullOrEmpty(AppLicenseData.Id) ? AppLicenseData.Id : Application;
            return string.IsNullOrEmpty(id) || string.Equals(id, appId, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            string app = AppLicenseData != null && !string.IsNullOrEmpty(AppLicenseData.NameValue) ? AppLicenseData.NameValue : Application;
            sb.AppendFormat("License {0} of {1}", Uid, Date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture));
            if (!string.IsNullOrEmpty(app))
                sb.AppendFormat(", product {0}", app);
            sb.AppendLine();
            foreach (DeviceLicensingInfo d in Devices)
            {
                sb.AppendFormat("Device {0}", d.DeviceId);
                if (d.EndDate != DateTime.MaxValue)
                    sb.AppendFormat(", valid until {0}", d.EndDate.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture));
                if (d.Banned)
                    sb.Append(", banned");
                sb.AppendLine();
            }
            return sb.ToString();
        }
    }

    public class AppLicenseData
    {
        public AppLicenseData()
        {
            ExternalSystems = new List<ExternalSystemLicense>();
        }

        public string Id { get; set; }
        public string NameValue { get; set; }
        public List<ExternalSystemLicense> ExternalSystems { get; private set; }
    }

    /// <summary>
    /// Учётная система, с которой разрешён обмен.
    /// </summary>
    public class ExternalSystemLicense
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public bool RemoteCallsEnabled { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Type) ? Name : Type + " " + Name;
        }
    }

    /// <summary>
    /// Лицензия одного устройства из файла лицензии.
    /// </summary>
    public class DeviceLicensingInfo
    {
        readonly Dictionary<string, string> _fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public DeviceLicensingInfo()
        {
            EndDate = DateTime.MaxValue;
            SupportUntilDate = DateTime.MaxValue;
        }

        public string DeviceId { get; set; }

        public string CleanDeviceId
        {
            get { return DeviceIdHelper.CleanAndNormalizeDeviceId(DeviceId); }
        }

        public DateTime EndDate { get; set; }
        public DateTime SupportUntilDate { get; set; }
        public bool Banned { get; set; }

        public LicensingInfo ParentLicense { get; set; }

        public AppLicenseData AppLicenseData
        {
            get { return ParentLicense == null ? null : ParentLicense.AppLicenseData; }
        }

        public Dictionary<string, string> Fields
        {
            get { return _fields; }
        }

        public string GetStringField(string name)
        {
            string value;
            return _fields.TryGetValue(name, out value) ? value : null;
        }

        public bool GetBoolField(string name)
        {
            string value = GetStringField(name);
            return value != null && (value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase));
        }
    }
}
