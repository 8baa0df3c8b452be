/*
 * Wraps calls to the online license server and the local license store for the license manager UI.
 * The server calls catch their exceptions and return an empty string, null or a tri-state value
 * instead. Callers of TryGetLicense and TryGetExistedLicense read the matching static exception
 * field afterwards to learn why. Saving goes through Program.Connector, so it uses whichever
 * application instance Program has selected. Saving a downloaded license with a device code names
 * the file from the current product, the device code and the current time.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using Alnotor.LicensingOnline;

namespace Alnotor.Licensing.LM
{
    class LicenseHelper
    {
        /// <summary>
        /// Each field holds the last failure of its method and is cleared when that method is
        /// called again, so read it right after the call.
        /// </summary>
        public static Exception LastTryGetLicenseException = null;
        public static Exception LastGetExistedLicenseException = null;

        public static string TryGetLicense(string deviceCode, string licenseCode, string inn, string email, string phone,
            string firstName, string lastName, string siteUserId, string siteCarrotId, AppInfo info = null)
        {
            // Cleared first so an error from an earlier call is not reported for a successful one;
            // on failure the method returns an empty string.
            LastTryGetLicenseException = null;
            string content = string.Empty;
            try
            {
                ExternalServer exSrv = new ExternalServer();

                content = exSrv.GetLicense(deviceCode, licenseCode, inn, email, phone, firstName, lastName, siteUserId, siteCarrotId, info);



            }
            catch (Exception ex)
            {
                LastTryGetLicenseException = ex;
            }

            return content;
        }

        public static string TryGetExistedLicense(string deviceCode, string name = null)
        {
            LastGetExistedLicenseException = null;
            string content = string.Empty;
            try
            {
                ExternalServer exSrv = new ExternalServer();

                if (string.IsNullOrEmpty(name))
                {
                    // With no name given, the server lookup uses a fixed prefix followed by the
                    // current product's name.
                    name = "ZalvaVik: " + LicenseManagerProgram.License.GetNameOfProduct(true);
                }
                content = exSrv.GetExistedLicense(name, deviceCode);
            }
            catch (Exception e)
            {
                LastGetExistedLicenseException = e;
            }

            return content;
        }

        /// <summary>
        /// Метод, проверяющий введённый ключ, является ли он OEM-кодом активации
        /// </summary>
        /// <param name="licenseCode">Код</param>
        /// <returns>Логическое значение</returns>
        public static bool? CheckOemLicenseCode(string licenseCode)
        {
            bool result = false;
            try
            {
                ExternalServer exSrv = new ExternalServer();

                result = exSrv.IsOEMActivationCode(licenseCode);
            }
            catch (Exception e)
            {
                // Returns a tri-state value: true or false from the server, false when the
                // exception message mentions "LicensingException", and null for any other failure,
                // including an empty message.
                if (string.IsNullOrEmpty(e.Message) ||
                    !e.Message.Contains("LicensingException"))
                    return null;                
            }


            return result;
        }

        public static AppInfo[] TryGetLicenseVariants(string licenseCode)
        {
            AppInfo[] infos = null;
            try
            {
                ExternalServer exSrv = new ExternalServer();

                infos = exSrv.GetAvaibleLicenses(licenseCode);
            
            }
            catch (Exception )
            {
            }

            // Stays null when the server call throws, so callers cannot tell a failure from a
            // missing result.
            return infos;
        }

        /// <summary>
        /// LoadXml throws on malformed XML, and this method does not catch it, so the exception
        /// reaches the caller of CheckLicenseCorrect.
        /// </summary>
        private static bool VerifyLicenseContent(string content)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);

            return LicenseManager.VerifyLicense(doc);
        }

        public static bool CheckLicenseCorrect(string content, string fileName)
        {
            bool result = false;
            
            // если имя файла задано
            if (!string.IsNullOrEmpty(fileName))
            {
                // A file name takes priority over content: if a name is given but the file is
                // missing, the result is false and the content is never checked.
                if (File.Exists(fileName))
                {
                    result = LicenseManager.VerifyLicense(fileName);
                }
            }
            // если содержимое файла задано
            else if (!string.IsNullOrEmpty(content))
            {
                result = VerifyLicenseContent(content);
            }

            return result;			
        }

        public static bool TrySaveLicenseFile(string fileName, out string error)
        {
            bool result = false;
            error = "";

            // Returns false with an empty error when the name is empty, the file is missing or its
            // text is empty; only a failure inside AddLicenseFile sets the error.
            if (!string.IsNullOrEmpty(fileName))
            {
                if (File.Exists(fileName))
                {
                    string content = File.ReadAllText(fileName, Encoding.UTF8);

                    if (!string.IsNullOrEmpty(content))
                    {
                        try
                        {
                            Program.Connector.AddLicenseFile(fileName, content, true);
                            result = true;
                        }
                        catch (XmlException)
                        {
                            // An XmlException is taken to mean the file is not a license, so it
                            // gets a translated message instead of the raw parser text.
                            error = MultiLang.TR.Translate("AU4aWg-118", "Wrong file content. Make sure that the file you are trying to download is really a Alnotor license file.");
                        }
                        catch (Exception ex)
                        {
                            error = ex.Message;
                        }
                    }
                }
            }

            return result;
        }

        public static bool TrySaveLicenseData(string data, string deviceCode = null)
        {
            bool result = false;

            string name = string.Empty;
            if (string.IsNullOrEmpty(deviceCode))
            {
                // With no device code, the data is stored under a new temporary file name rather
                // than one built from the product and device.
                name = Path.GetTempFileName();
            }
            else
            {
                string productName = LicenseManagerProgram.License.GetNameOfProduct(true);
                name = GetNameForLicense(deviceCode, productName);
            }
           
            try
            {
                Program.Connector.AddLicenseFile(name, data, true);
                result = true;
            }
            catch (Exception)
            {
            }

            return result;
        }

        private static string GetNameForLicense(string terminalId, string productName)
        {
            string fileName = "license_";
            fileName += productName + "-";

            // Only the first 40 characters of a longer id are used; for example, a 50-character id
            // loses its last 10.
            if (terminalId.Length > 40)
            {
                fileName += terminalId.Substring(0, 40);
            }
            else
            {
                fileName += terminalId;
            }

            // For product "P" and id "ABC" this builds "license_P-ABC_(day.month.year
            // hour-minute).xml"; after cleaning, the space between date and time becomes an
            // underscore.
            fileName += "_(" + DateTime.Now.ToString("dd.MM.yyyy HH-mm") + ").xml";
            
            return fileName.CleanForFileName().Replace(" ", "_");
        }
    }
}
