/*
 * Summarizes the licensing state of one mobile device for display and copying, working either from
 * a single DeviceInfo or from a list of DeviceLicensingInfo records. When the list is empty every
 * property reads flags straight from DeviceInfo; otherwise it filters the records in layers: all
 * Devices, then AppDevices (matching the static instance's AppId with an intact file), then
 * ActiveAppDevices (unexpired and not banned). Most values come in pairs, where the plain property
 * reads the filtered set and the "Full" variant reads every record. Banned, DifferentApp and
 * OutOfDate feed Licensed and the status texts. Each property recomputes on every read against
 * DateTime.Now and the current static instance.
 */
using Alnotor.Infrastructure;
using Alnotor.Warehouse;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MultiLang;

namespace Alnotor.Licensing.LM
{
    /// <summary>
    /// Which of its two sources is set decides the branch each property takes: devices.Count == 0
    /// means the DeviceInfo path, and then DeviceInfo is expected to be non-null.
    /// </summary>
    public class LicensingView
    {
        /// <summary>
        /// Starts empty; only the second constructor adds to it, and Devices exposes this same
        /// list, so records added later through Devices change every computed property.
        /// </summary>
        private readonly List<DeviceLicensingInfo> devices = new List<DeviceLicensingInfo>();
        /// <summary>
        /// This constructor leaves devices empty, so all properties use DeviceInfo; the other one
        /// leaves DeviceInfo null, so DeviceId and CleanDeviceId fall back to the first record.
        /// </summary>
        public LicensingView(DeviceInfo di) { this.DeviceInfo = di; }
        public LicensingView(DeviceLicensingInfo firstInfo) { devices.Add(firstInfo); }
        ///<summary>Is license data loaded from remote client server</summary>
        public bool RemoteData { get; set; }
        public DeviceInfo DeviceInfo { get; private set; }
        public List<DeviceLicensingInfo> Devices { get { return devices; } }
        /// <summary>
        /// With no static instance set, no filtering happens. Otherwise a record must have a
        /// ParentLicense that is compatible with instance.AppId and whose file is not broken. Each
        /// read builds a new list.
        /// </summary>
        public List<DeviceLicensingInfo> AppDevices
        {
            get
            {
                if (instance == null) return Devices;
                return Devices.Where(i => i.ParentLicense != null && i.ParentLicense.IsCompatibleByAppId(instance.AppId) && !i.ParentLicense.BrokenFile).ToList();
            }
        }
        /// <summary>
        /// The end date comparison is inclusive, so a record ending exactly now still counts as
        /// active; banned records are dropped whatever their date.
        /// </summary>
        public List<DeviceLicensingInfo> ActiveAppDevices { get { return AppDevices.Where(i => i.EndDate >= DateTime.Now && !i.Banned).ToList(); } }
        /// <summary>
        /// Uses an exact Id match rather than the compatibility test, with two fallbacks: no exact
        /// match returns all records, and exact matches that are all expired or banned are returned
        /// as they are. Example: three records, two with the exact Id of which one is expired,
        /// gives only the live exact one.
        /// </summary>
        public List<DeviceLicensingInfo> ActiveOrNotDevices
        {
            get
            {
                if (instance == null) return Devices;
                var exact = Devices.Where(i => i.AppLicenseData != null && i.AppLicenseData.Id == instance.AppId).ToList();
                if (exact.Count == 0) return Devices;
                var alive = exact.Where(i => i.EndDate >= DateTime.Now && !i.Banned).ToList();
                if (alive.Count == 0) return exact;
                return alive;
            }
        }

        /// <summary>
        /// Prefers DeviceInfo, then the first record; an empty string when neither exists.
        /// </summary>
        public string DeviceId { get {
                if (DeviceInfo != null) return DeviceInfo.DeviceId;
                if (devices.Count > 0) return devices[0].DeviceId;
                return "";
        } }
        public string CleanDeviceId { get {
                if (DeviceInfo != null) return DeviceIdHelper.CleanAndNormalizeDeviceId(DeviceInfo.DeviceId);
                if (devices.Count > 0) return DeviceIdHelper.CleanAndNormalizeDeviceId(devices[0].DeviceId);
                return "";
        } }
        /// <summary>
        /// In DeviceInfo mode the "acode" field is returned only if it is a string, else null.
        /// Otherwise distinct non-empty codes from active app records are joined in list order, so
        /// codes A, A, B give "A, B".
        /// </summary>
        public string ActivationCode { get {
                if (devices.Count == 0) return DeviceInfo.GetField("acode") as string;
                var acodes = new List<string>();
                foreach (var dev in ActiveAppDevices) {
                    var acode = dev.GetStringField("acode");
                    if (!string.IsNullOrEmpty(acode) && !acodes.Contains(acode)) acodes.Add(acode);
                }
                return string.Join(", ", acodes.ToArray());
            } }

        /// <summary>
        /// Same collection as ActivationCode but over every record, including expired, banned and
        /// other-app ones.
        /// </summary>
        public string ActivationCodeFull
        {
            get
            {
                if (devices.Count == 0) return DeviceInfo.GetField("acode") as string;
                var acodes = new List<string>();
                foreach (var dev in Devices)
                {
                    var acode = dev.GetStringField("acode");
                    if (!string.IsNullOrEmpty(acode) && !acodes.Contains(acode)) acodes.Add(acode);
                }
                return string.Join(", ", acodes.ToArray());
            }
        }

        /// <summary>
        /// Returns translated text rather than an image: licensed with several license files gives
        /// "Warning", licensed with one gives "OK", anything else gives "Error".
        /// </summary>
        public string StatusImage { get {
            if (Licensed) {
                if (MultiFile) return TR.Translate("AU4Zfg-99", "Warning");
                return TR.Translate("AU4ThQ-4", "OK");
            }
            return TR.Translate("AU4ZgQ-100", "Error");
        } }
        /// <summary>
        /// Checks run in a fixed order, so a record that is both banned and expired reports
        /// "Locked"; a license for another product reports the same text as demo mode.
        /// </summary>
        public string StateString { get {
                if (devices.Count == 0) {
                    if (DeviceInfo.Licensed) return TR.Translate("AU4ThQ-4", "OK");
                    return TR.Translate("AU4Y3g-75", "Demo mode");
                }
                if (Banned) return TR.Translate("AU4ZhQ-101", "Locked");
                if (DifferentApp) return TR.Translate("AU4Y3g-75", "Demo mode");
                if (OutOfDate) return TR.Translate("AU4Y5g-76", "Expired");
                return TR.Translate("AU4ThQ-4", "OK");
            } }

        /// <summary>
        /// Differs from StateString only in the expiry test, which looks at all records; Banned and
        /// DifferentApp still use the app-filtered set.
        /// </summary>
        public string StateStringFull
        {
            get
            {
                if (devices.Count == 0)
                {
                    if (DeviceInfo.Licensed) return TR.Translate("AU4ThQ-4", "OK");
                    return TR.Translate("AU4Y3g-75", "Demo mode");
                }
                if (Banned) return TR.Translate("AU4ZhQ-101", "Locked");
                if (DifferentApp) return TR.Translate("AU4Y3g-75", "Demo mode");
                if (OutOfDateFull) return TR.Translate("AU4Y5g-76", "Expired");
                return TR.Translate("AU4ThQ-4", "OK");
            }
        }

        /// <summary>
        /// True exactly when StateString would give "OK"; in DeviceInfo mode it depends only on
        /// DeviceInfo.Licensed.
        /// </summary>
        public bool Licensed { get {
            if (devices.Count == 0) {
                if (DeviceInfo.Licensed) return true;
                return false;
            }
            if (Banned || DifferentApp || OutOfDate) return false;
            return true;
        } }
        /// <summary>
        /// True only when every record has a ParentLicense marked BrokenFile; one record without a
        /// ParentLicense, or with an intact file, makes it false.
        /// </summary>
        public bool Broken { get {
            if (devices.Count == 0) return false;
            return Devices.Where(d => d.ParentLicense == null || !d.ParentLicense.BrokenFile).FirstOrDefault() == null;
        } }

        /// <summary>
        /// In DeviceInfo mode the field's ToString goes through bool.TryParse, so a missing or
        /// unparsable value gives false and "True" or "true" gives true. With records, any active
        /// app record with the flag is enough.
        /// </summary>
        public bool RFID { get {
            if (devices.Count == 0) {
                var va = DeviceInfo.GetField("rfidEnabled");
                if (va == null) return false;
                bool retVal = false;
                bool.TryParse(va.ToString(), out retVal);
                return retVal;
            }

            return ActiveAppDevices.Where(d => d.GetBoolField("rfidEnabled")).FirstOrDefault() != null;
        } }
        /// <summary>
        /// Same as RFID, but any record at all may carry the flag.
        /// </summary>
        public bool RFIDFull
        {
            get
            {
                if (devices.Count == 0) {
                    var va = DeviceInfo.GetField("rfidEnabled");
                    if (va == null) return false;
                    bool retVal = false;
                    bool.TryParse(va.ToString(), out retVal);
                    return retVal;
                }

                return Devices.Where(d => d.GetBoolField("rfidEnabled")).FirstOrDefault() != null;
            }
        }

        /// <summary>
        /// Same pattern as RFID for the checkmarkEnabled flag.
        /// </summary>
        public bool Checkmark
        {
            get
            {
                if (devices.Count == 0) {
                    var va = DeviceInfo.GetField("checkmarkEnabled");
                    if (va == null) return false;
                    bool retVal = false;
                    bool.TryParse(va.ToString(), out retVal);
                    return retVal;
                }

                return ActiveAppDevices.Where(d => d.GetBoolField("checkmarkEnabled")).FirstOrDefault() != null;
            }
        }
        public bool CheckmarkFull
        {
            get
            {
                if (devices.Count == 0) {
                    var va = DeviceInfo.GetField("checkmarkEnabled");
                    if (va == null) return false;
                    bool retVal = false;
                    bool.TryParse(va.ToString(), out retVal);
                    return retVal;
                }

                return Devices.Where(d => d.GetBoolField("checkmarkEnabled")).FirstOrDefault() != null;
            }
        }

        /// <summary>
        /// Same pattern as RFID for the printEnabled flag.
        /// </summary>
        public bool Print
        {
            get
            {
                if (devices.Count == 0) {
                    var va = DeviceInfo.GetField("printEnabled");
                    if (va == null) return false;
                    bool retVal = false;
                    bool.TryParse(va.ToString(), out retVal);
                    return retVal;
                }

                return ActiveAppDevices.Where(d => d.GetBoolField("printEnabled")).FirstOrDefault() != null;
            }
        }
        /// <summary>
        /// Reads the devices field directly, which is the same list Devices returns.
        /// </summary>
        public bool PrintFull
        {
            get
            {
                if (devices.Count == 0) {
                    var va = DeviceInfo.GetField("printEnabled");
                    if (va == null) return false;
                    bool retVal = false;
                    bool.TryParse(va.ToString(), out retVal);
                    return retVal;
                }

                return devices.Where(d => d.GetBoolField("printEnabled")).FirstOrDefault() != null;
            }
        }

        /// <summary>
        /// Same pattern as RFID for the kkmEnabled flag.
        /// </summary>
        public bool KkmEnabled
        {
            get
            {
                if (devices.Count == 0) {
                    var va = DeviceInfo.GetField("kkmEnabled");
                    if (va == null) return false;
                    bool retVal = false;
                    bool.TryParse(va.ToString(), out retVal);
                    return retVal;
                }

                return ActiveAppDevices.Where(d => d.GetBoolField("kkmEnabled")).FirstOrDefault() != null;
            }
        }
        public bool KkmEnabledFull
        {
            get
            {
                if (devices.Count == 0) {
                    var va = DeviceInfo.GetField("kkmEnabled");
                    if (va == null) return false;
                    bool retVal = false;
                    bool.TryParse(va.ToString(), out retVal);
                    return retVal;
                }

                return Devices.Where(d => d.GetBoolField("kkmEnabled")).FirstOrDefault() != null;
            }
        }

        /// <summary>
        /// Only the app record whose ParentLicense has the latest Date decides the result. Example:
        /// an older banned record plus a newer clean one is not banned. A ban that has already
        /// expired is ignored here, so such a record falls through to OutOfDate instead.
        /// </summary>
        public bool Banned { get {
            if (devices.Count == 0) return false;
            var lic = AppDevices.OrderByDescending(dev => dev.ParentLicense.Date).FirstOrDefault();
            if (lic == null) return false;
            return lic.Banned && lic.EndDate >= DateTime.Now;
        } }
        
        /// <summary>
        /// An empty app set gives false, which leaves that case to DifferentApp. Otherwise true
        /// when no app record is both unbanned and unexpired, so one banned active record also
        /// counts as out of date, though StateString reports Banned first.
        /// </summary>
        public bool OutOfDate { get {
            if (devices.Count == 0) return false;
            if (AppDevices.Count == 0) return false;
            return AppDevices.Where(d => !d.Banned).Where(d => d.EndDate >= DateTime.Now).FirstOrDefault() == null;
        } }

        /// <summary>
        /// Same test as OutOfDate, run over all records.
        /// </summary>
        public bool OutOfDateFull
        {
            get
            {
                if (devices.Count == 0) return false;
                if (Devices.Count == 0) return false;
                return Devices.Where(d => !d.Banned).Where(d => d.EndDate >= DateTime.Now).FirstOrDefault() == null;
            }
        }

        /// <summary>
        /// True when records exist but none passes the app filter; with no static instance,
        /// AppDevices equals Devices, so this stays false.
        /// </summary>
        public bool DifferentApp { get {
            if (devices.Count == 0) return false;
            if (AppDevices.Count == 0) return true;
            return false;
        } }

        /// <summary>
        /// Same pattern as RFID for the rdpEnabled flag.
        /// </summary>
        public bool RDP {
            get {
                if (devices.Count == 0) {
                    var va = DeviceInfo.GetField("rdpEnabled");
                    if (va == null) return false;
                    bool retVal = false;
                    bool.TryParse(va.ToString(), out retVal);
                    return retVal;
                }
                
                return ActiveAppDevices.Where(d => d.GetBoolField("rdpEnabled")).FirstOrDefault() != null;
            } }

        public bool RDPFull {
            get {
                if (devices.Count == 0) {
                    var va = DeviceInfo.GetField("rdpEnabled");
                    if (va == null) return false;
                    bool retVal = false;
                    bool.TryParse(va.ToString(), out retVal);
                    return retVal;
                }
                
                return Devices.Where(d => d.GetBoolField("rdpEnabled")).FirstOrDefault() != null;
            } }

        /// <summary>
        /// Takes the latest end date among app records, including expired and banned ones, and
        /// returns MaxValue at once as soon as one record is unlimited. Example: records ending on
        /// 1 March and 1 June give 1 June. Null when there are no records or none for this app.
        /// </summary>
        public DateTime? EndDate { get {
            if (devices.Count == 0) return null;
            if (AppDevices.Count == 0) return null;
            DateTime best = DateTime.MinValue;
            foreach (var dev in AppDevices) { 
                if (dev.EndDate == DateTime.MaxValue) return DateTime.MaxValue;
                if (dev.EndDate > best) best = dev.EndDate;
            }
            return best;
        } }

        /// <summary>
        /// Same maximum over every record.
        /// </summary>
        public DateTime? EndDateFull { get {
            if (devices.Count == 0) return null;
            if (Devices.Count == 0) return null;
            DateTime best = DateTime.MinValue;
            foreach (var dev in Devices) { 
                if (dev.EndDate == DateTime.MaxValue) return DateTime.MaxValue;
                if (dev.EndDate > best) best = dev.EndDate;
            }
            return best;
        } }

        /// <summary>
        /// Returns MinValue without records, and also when no record passes the app filter, because
        /// the loop never runs. A MaxValue support date ends the scan immediately.
        /// </summary>
        public DateTime SupportUntilDate { get {
            if (devices.Count == 0) return DateTime.MinValue;
            DateTime best = DateTime.MinValue;
            foreach (var dev in AppDevices) { 
                if (dev.SupportUntilDate == DateTime.MaxValue) return DateTime.MaxValue;
                if (dev.SupportUntilDate > best) best = dev.SupportUntilDate;
            }
            return best;
        } }
        /// <summary>
        /// Same scan over all records.
        /// </summary>
        public DateTime SupportUntilDateFull { get {
            if (devices.Count == 0) return DateTime.MinValue;
            DateTime best = DateTime.MinValue;
            foreach (var dev in Devices) { 
                if (dev.SupportUntilDate == DateTime.MaxValue) return DateTime.MaxValue;
                if (dev.SupportUntilDate > best) best = dev.SupportUntilDate;
            }
            return best;
        } }

        /// <summary>
        /// The ban check takes the newest record by ParentLicense.Date over all records, not only
        /// app ones. When it is not banned and active app records exist, the path of the newest
        /// license among them is used; otherwise it falls back to the newest path across all
        /// records. The result is null when no record has a path.
        /// </summary>
        public string FilePath {
            get {
                if (devices.Count == 0) return "";
                if (ActiveAppDevices.Count > 0) {
                if (!devices.OrderByDescending(dev => dev.ParentLicense.Date).First().Banned)
                    return ActiveAppDevices.Where(d => d.ParentLicense != null && !string.IsNullOrEmpty(d.ParentLicense.FilePath)).Select(d => d.ParentLicense).OrderByDescending(lic => lic.Date).FirstOrDefault()?.FilePath;
                }

                if (Devices.Count > 0) return Devices.Where(d => d.ParentLicense != null && !string.IsNullOrEmpty(d.ParentLicense.FilePath)).Select(d => d.ParentLicense).OrderByDescending(lic => lic.Date).FirstOrDefault()?.FilePath;
                
                return "";
        } }

        /// <summary>
        /// Distinct non-empty paths in first-seen order; an empty array without records.
        /// </summary>
        public string[] AllFilePathes
        {
            get
            {
                if (devices.Count == 0) return new string[0];
                return Devices.Where(d => d.ParentLicense != null
                && !string.IsNullOrEmpty(d.ParentLicense.FilePath)
                ).GroupBy(d => d.ParentLicense.FilePath).Select(g => g.First().ParentLicense.FilePath).ToList().ToArray();
            }
        }

        /// <summary>
        /// In DeviceInfo mode this reads the autoExchange field, exactly like AutoExchange. With
        /// records it is true when any active app record has an external system with
        /// RemoteCallsEnabled.
        /// </summary>
        public bool Online { get {
            if (devices.Count == 0) {
                var va = DeviceInfo.GetField("autoExchange");
                if (va == null) return false;
                bool retVal = false;
                bool.TryParse(va.ToString(), out retVal);
                return retVal;
            }
            return ActiveAppDevices
            .Where(d => d.AppLicenseData != null 
            && d.AppLicenseData.ExternalSystems != null 
            && d.AppLicenseData.ExternalSystems.Where(g => g.RemoteCallsEnabled).FirstOrDefault() != null).FirstOrDefault() != null;
        } }

        /// <summary>
        /// Same external-system test over all records.
        /// </summary>
        public bool OnlineFull
        {
            get
            {
                if (devices.Count == 0)
                {
                    var va = DeviceInfo.GetField("autoExchange");
                    if (va == null) return false;
                    bool retVal = false;
                    bool.TryParse(va.ToString(), out retVal);
                    return retVal;
                }
                return Devices
                .Where(d => d.AppLicenseData != null
                && d.AppLicenseData.ExternalSystems != null
                && d.AppLicenseData.ExternalSystems.Where(g => g.RemoteCallsEnabled).FirstOrDefault() != null).FirstOrDefault() != null;
            }
        }

        /// <summary>
        /// With records this reads the autoExchange flag of the records themselves, which can
        /// differ from Online, which looks at external systems instead.
        /// </summary>
        public bool AutoExchange
        {
            get
            {
                if (devices.Count == 0)
                {
                    var va = DeviceInfo.GetField("autoExchange");
                    if (va == null) return false;
                    bool retVal = false;
                    bool.TryParse(va.ToString(), out retVal);
                    return retVal;
                }

                return ActiveAppDevices.Where(d => d.GetBoolField("autoExchange")).FirstOrDefault() != null;
            }
        }
        /// <summary>
        /// Same flag test, with the active and app filters dropped.
        /// </summary>
        public bool AutoExchangeFull
        {
            get
            {
                if (devices.Count == 0)
                {
                    var va = DeviceInfo.GetField("autoExchange");
                    if (va == null) return false;
                    bool retVal = false;
                    bool.TryParse(va.ToString(), out retVal);
                    return retVal;
                }

                return Devices.Where(d => d.GetBoolField("autoExchange")).FirstOrDefault() != null;
            }
        }

        /// <summary>
        /// Groups records whose ParentLicense has both a Uid and a FilePath by Uid and is true when
        /// more than one Uid remains. Example: two records from the same file give false, while
        /// records from two files give true. The projected list only feeds the count.
        /// </summary>
        public bool MultiFile { get {
            if (devices.Count == 0) return false;
            if (Devices.Where(d => d.ParentLicense != null && !string.IsNullOrEmpty(d.ParentLicense.Uid) && !string.IsNullOrEmpty(d.ParentLicense.FilePath)).GroupBy(d => d.ParentLicense.Uid).Select(g => new { list = g.ToList(), u = g.First().ParentLicense.Uid }).ToList().Count > 1) return true;
            return false;
        } }

        
        /// <summary>
        /// Over active app records, external systems are deduplicated by the key Type + "_" + Name,
        /// keeping the first one's ToString text, and joined with "; ". Two systems that share a
        /// type and name but differ otherwise show up once.
        /// </summary>
        public string AvaibleExtSystems { get
            {
                if (devices.Count == 0) return "";
                var success = new List<string>();
                var res = new List<string>();
                foreach (var lic in ActiveAppDevices)
                {
                    if (lic.AppLicenseData != null && lic.AppLicenseData.ExternalSystems != null && lic.AppLicenseData.ExternalSystems.Count != 0)
                    {
                        foreach (var es in lic.AppLicenseData.ExternalSystems)
                        {
                            string ss = es.Type + "_" + es.Name;
                            if (!success.Contains(ss))
                            {
                                success.Add(ss);
                                res.Add(es.ToString());
                            }
                        }
                    }
                }
                return string.Join("; ", res.ToArray());
            } }

        /// <summary>
        /// Same deduplicated list, built from every record.
        /// </summary>
        public string AvaibleExtSystemsFull
        {
            get
            {
                if (devices.Count == 0) return "";
                var success = new List<string>();
                var res = new List<string>();
                foreach (var lic in Devices)
                {
                    if (lic.AppLicenseData != null && lic.AppLicenseData.ExternalSystems != null && lic.AppLicenseData.ExternalSystems.Count != 0)
                    {
                        foreach (var es in lic.AppLicenseData.ExternalSystems)
                        {
                            string ss = es.Type + "_" + es.Name;
                            if (!success.Contains(ss))
                            {
                                success.Add(ss);
                                res.Add(es.ToString());
                            }
                        }
                    }
                }
                return string.Join("; ", res.ToArray());
            }
        }

        /// <summary>
        /// Takes the first record from ActiveOrNotDevices that has an app Id or name. With none, it
        /// returns the "without specifying the product" text; with only a name, it returns that
        /// name. An Id unknown to Apps.FindById is shown as "non-typical (Id)"; otherwise the
        /// registered app's Name is used.
        /// </summary>
        public string Application {
            get {
                if (devices.Count == 0) return "";
                if (ActiveOrNotDevices.Count == 0) return "";
                var first = ActiveOrNotDevices.Where(d => d.AppLicenseData != null && (!string.IsNullOrEmpty(d.AppLicenseData.Id) || !string.IsNullOrEmpty(d.AppLicenseData.NameValue))).FirstOrDefault();
                if (first == null) return TR.Translate("AU4Zug-102", "without specifying the product");
                if (string.IsNullOrEmpty(first.AppLicenseData.Id)) return first.AppLicenseData.NameValue;
                var app = Apps.FindById(first.AppLicenseData.Id);
                if (app == null) return string.Format(TR.Translate("AU4Zuw-103", "non-typical ({0})"), first.AppLicenseData.Id);
                return app.Name;
            }
        }

        /// <summary>
        /// Messages are chosen in the same order as StateString, then MultiFile, which comes before
        /// the Licensed check so a valid device with several licenses still gets a message.
        /// Unlicensed cases prefer the remote-data message, then the broken-file one. In DeviceInfo
        /// mode the first four checks are false.
        /// </summary>
        public string DetailStatusString
        {
            get {
                if (Banned) return TR.Translate("AU4ZWg-91", "This terminal is banned");
                if (DifferentApp) return TR.Translate("AU4ZWw-92", "License from another product found");
                if (OutOfDate) return TR.Translate("AU4ZXQ-93", "License expired");
                if (MultiFile) return TR.Translate("AU4ZWQ-90", "This mobile device has several licenses. Switch to advanced mode to view details.");
                if (!Licensed) {
                    if (RemoteData) return TR.Translate("AU4ZYA-95", "License is not verified by the terminal server");
                    if (Broken) return TR.Translate("AU4ZxA-104", "License not verified! The file might be edited manually or corrupted in transit");
                    return TR.Translate("AU4Zxw-105", "License absent");
                }
                return "";
            }
        }

        /// <summary>
        /// Uses the same filter as MultiFile: true without records, or when no record has a
        /// ParentLicense with both a Uid and a FilePath.
        /// </summary>
        public bool NoFile {get {
                if (devices.Count == 0) return true;
                if (Devices.Where(d => d.ParentLicense != null && !string.IsNullOrEmpty(d.ParentLicense.Uid) && !string.IsNullOrEmpty(d.ParentLicense.FilePath)).FirstOrDefault() == null) return true;
                return false;
            }
        }

        /// <summary>
        /// Builds multi-line text from other properties, so each line follows their rules and is
        /// recomputed here.
        /// </summary>
        public string FullInfoForCopy {
            get {
                var sa = new StringBuilder();
                sa.AppendFormat(TR.Translate("AU4Z0Q-106", "Mobile device code: {0}"), DeviceId).AppendLine();
                sa.AppendFormat(TR.Translate("AU4Z0g-107", "Status: {0}"), StateString).AppendLine();
                // Left out when there is no end date or it is unlimited.
                if (EndDate.HasValue && EndDate.Value != DateTime.MaxValue) sa.AppendFormat(TR.Translate("AU4Z0g-108", "EXP {0}"), EndDate.Value.ToString("dd.MM.yyyy")).AppendLine();
                // Left out only for MaxValue; the MinValue returned when there are no records is
                // still written as a date.
                if (SupportUntilDate != DateTime.MaxValue) sa.AppendFormat(TR.Translate("AU4Z2Q-109", "Support of updates: through {0}"), SupportUntilDate.ToString("dd.MM.yyyy")).AppendLine();
                var ses = AvaibleExtSystems;
                if (!string.IsNullOrEmpty(ses)) sa.AppendFormat(TR.Translate("AU4Z3g-110", "For accounting systems: {0}"), ses).AppendLine();
                // Added only when unlicensed, so the several-licenses message from
                // DetailStatusString never appears here.
                if (!Licensed) sa.AppendFormat(TR.Translate("AU4Z5A-111", "Read more: {0}"), DetailStatusString).AppendLine();

                // Always written, even when there are no paths and the list is empty.
                sa.AppendFormat(TR.Translate("AU4Z6Q-112", "License location: {0}"), string.Join("; ", AllFilePathes)).AppendLine();
                return sa.ToString();
            }
        }

        public static ImageList images;
        public static Image emptyBmp;
        /// <summary>
        /// Shared by every LicensingView: its AppId drives AppDevices and ActiveOrNotDevices, and
        /// null turns the app filtering off, so changing it changes all views on their next read.
        /// </summary>
        public static AppInstance instance;
    }
}
