using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Alnotor.Infrastructure;
using Alnotor.Warehouse;

namespace Alnotor.Licensing
{
    /// <summary>
    /// Чтение и проверка файлов лицензий. Файл лицензии подписан производителем (XML-подпись, элемент Signature);
    /// подпись проверяется открытым ключом производителя из ресурса сборки Alnotor.Licensing.VendorKey.xml.
    /// Ключ производителя в эту поставку не входит: без него ни одна подпись не проходит проверку,
    /// и любой файл лицензии отвергается.
    /// </summary>
    public static class LicenseManager
    {
        public enum DeviceType
        {
            None,
            Pocket,
            Android,
            Desktop
        }

        const string VENDOR_KEY_RESOURCE = "Alnotor.Licensing.VendorKey.xml";

        static RSA LoadVendorKey()
        {
            using (Stream s = typeof(LicenseManager).Assembly.GetManifestResourceStream(VENDOR_KEY_RESOURCE))
            {
                if (s == null)
                    return null;
                RSA rsa = RSA.Create();
                rsa.FromXmlString(new StreamReader(s).ReadToEnd());
                return rsa;
            }
        }

        static XmlDocument LoadDocument(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.Load(path);
            return doc;
        }

        public static bool VerifyLicense(string path)
        {
            try
            {
                return VerifyLicense(LoadDocument(path));
            }
            catch (Exception err)
            {
                Log.Write("Файл лицензии не читается: " + path, err);
                return false;
            }
        }

        /// <summary>
        /// true, если документ - лицензия с подписью производителя, которая сходится с содержимым.
        /// </summary>
        public static bool VerifyLicense(XmlDocument doc)
        {
            if (doc == null || doc.DocumentElement == null || doc.DocumentElement.LocalName != "License")
                return false;
            XmlNodeList signatures = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
                return false;
            RSA vendorKey = LoadVendorKey();
            if (vendorKey == null)
                return false;
            try
            {
                SignedXml signed = new SignedXml(doc);
                signed.LoadXml((XmlElement)signatures[0]);
                return signed.CheckSignature(vendorKey);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        public static LicensingInfo GetLicensingInfo(string path)
        {
            LicensingInfo info = GetLicensingInfo(LoadDocument(path));
            info.FilePath = path;
            return info;
        }

        /// <summary>
        /// Разбирает лицензию (без проверки подписи).
        /// </summary>
        public static LicensingInfo GetLicensingInfo(XmlDocument doc)
        {
            XmlElement root = doc.DocumentElement;
            if (root == null || root.LocalName != "License")
                throw new LicensingException("The document is not a license.");

            LicensingInfo info = new LicensingInfo();
            info.Uid = root.GetAttribute("Uid");
            info.Date = ParseDate(root.GetAttribute("Date"), DateTime.MinValue);
            info.Application = root.GetAttribute("Application");
            info.PresetId = root.GetAttribute("PresetId");
            info.SupportUntilDate = ParseDate(root.GetAttribute("SupportUntilDate"), DateTime.MaxValue);

            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement e = node as XmlElement;
                if (e == null)
                    continue;
                switch (e.LocalName)
                {
                    case "LicenseData":
                        info.LicenseData = e.InnerText;
                        break;
                    case "App":
                        AppLicenseData app = new AppLicenseData();
                        app.Id = e.GetAttribute("Id");
                        app.NameValue = e.GetAttribute("Name");
                        foreach (XmlElement es in e.GetElementsByTagName("ExternalSystem"))
                        {
                            app.ExternalSystems.Add(new ExternalSystemLicense
                            {
                                Type = es.GetAttribute("Type"),
                                Name = es.GetAttribute("Name"),
                                RemoteCallsEnabled = ParseBool(es.GetAttribute("RemoteCallsEnabled"))
                            });
                        }
                        info.AppLicenseData = app;
                        break;
                    case "Device":
                        DeviceLicensingInfo d = new DeviceLicensingInfo();
                        d.ParentLicense = info;
                        d.DeviceId = e.GetAttribute("Id");
                        d.EndDate = ParseDate(e.GetAttribute("EndDate"), DateTime.MaxValue);
                        d.SupportUntilDate = ParseDate(e.GetAttribute("SupportUntilDate"), info.SupportUntilDate);
                        d.Banned = ParseBool(e.GetAttribute("Banned"));
                        foreach (XmlElement f in e.GetElementsByTagName("Field"))
                            d.Fields[f.GetAttribute("Name")] = f.GetAttribute("Value");
                        info.Devices.Add(d);
                        break;
                }
            }
            return info;
        }

        static DateTime ParseDate(string s, DateTime empty)
        {
            if (string.IsNullOrEmpty(s))
                return empty;
            return DateTime.Parse(s, CultureInfo.InvariantCulture);
        }

        static bool ParseBool(string s)
        {
            return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
        }

        static IEnumerable<string> LicenseFiles(string[] dirs)
        {
            foreach (string dir in dirs.Where(d => !string.IsNullOrEmpty(d)).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                if (!Directory.Exists(dir))
                    continue;
                foreach (string file in Directory.GetFiles(dir, "*.xml"))
                    yield return file;
            }
        }

        /// <summary>
        /// Лицензии из папок. Файлы, не прошедшие проверку, помечаются BrokenFile; нечитаемые пропускаются.
        /// </summary>
        public static List<LicensingInfo> LoadLicenses(string[] dirs)
        {
            List<LicensingInfo> result = new List<LicensingInfo>();
            foreach (string file in LicenseFiles(dirs))
            {
                try
                {
                    XmlDocument doc = LoadDocument(file);
                    LicensingInfo info = GetLicensingInfo(doc);
                    info.FilePath = file;
                    info.BrokenFile = !VerifyLicense(doc);
                    result.Add(info);
                }
                catch (Exception err)
                {
                    Log.Write("Файл лицензии пропущен: " + file, err);
                }
            }
            return result;
        }

        /// <summary>
        /// Лицензии всех устройств из папок. includeBroken: включать устройства из файлов, не прошедших проверку
        /// (они помечены BrokenFile у ParentLicense).
        /// </summary>
        public static List<DeviceLicensingInfo> GetAllDevices(string[] dirs, DeviceType type, bool includeBroken)
        {
            List<DeviceLicensingInfo> result = new List<DeviceLicensingInfo>();
            foreach (LicensingInfo info in LoadLicenses(dirs))
            {
                if (info.BrokenFile && !includeBroken)
                    continue;
                result.AddRange(info.Devices);
            }
            return result;
        }

        /// <summary>
        /// Действующие проверенные лицензии устройства для базы. Нет ни одной - LicensingException.
        /// </summary>
        public static List<LicensingInfo> CheckLicense(string[] dirs, string deviceId, AppInstance instance, string documentType, string environmentId)
        {
            return CheckLicense(dirs, new DeviceInfo { DeviceId = deviceId }, instance, DateTime.Now, documentType, environmentId);
        }

        public static List<LicensingInfo> CheckLicense(string[] dirs, DeviceInfo device, AppInstance instance, DateTime date, string documentType, string environmentId)
        {
            string id = DeviceIdHelper.CleanAndNormalizeDeviceId(device.DeviceId);
            List<LicensingInfo> result = new List<LicensingInfo>();
            foreach (LicensingInfo info in LoadLicenses(dirs))
            {
                if (info.BrokenFile || (instance != null && !info.IsCompatibleByAppId(instance.AppId)))
                    continue;
                if (info.Devices.Any(d => d.CleanDeviceId == id && !d.Banned && d.EndDate >= date))
                    result.Add(info);
            }
            if (result.Count == 0)
                throw new LicensingException(string.Format("No valid license found for the mobile device '{0}'.", device.DeviceId));
            return result;
        }

        private const string LicenseStatusField = "LicenseStatus";
        private const string DemoStatus = "Demo";
        private const int DemoLinesCount = 3;

        /// <summary>
        /// Документ уже урезан как демо (проверять лицензию снова не нужно)
        /// </summary>
        public static bool IsLicenseStatusInDemo(Document document)
        {
            return document.Contains(LicenseStatusField) && Equals(document.GetField(LicenseStatusField), DemoStatus);
        }

        /// <summary>
        /// Без подтверждённой лицензии оставляет в документе первые 3 строки и отмечает его как демо
        /// </summary>
        public static void ProcessCutDocIfDemoLicense(Document document, bool isDemo)
        {
            if (!isDemo)
            {
                return;
            }
            foreach (DocumentItemCollection items in new[] { document.DeclaredItems, document.CurrentItems })
            {
                while (items.Count > DemoLinesCount)
                {
                    items.RemoveAt(items.Count - 1);
                }
            }
            document.SetField(LicenseStatusField, DemoStatus);
        }
    }
}
