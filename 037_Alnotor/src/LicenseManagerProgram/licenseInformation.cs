/*
 * Holds one license entry for the manager: its LicensingInfo record, the devices it covers and the
 * file it came from. GetTerminalsForComplexMode expands each entry returned by GetCurrentLicense
 * into one License per device, copying licenceInformation and licencePath onto each.
 */
namespace LicenseManagerProgram {
   using Alnotor.Licensing;
   using System;
   using System.Collections.Generic;
   using System.IO;

   public class licenseInformation {
      public LicensingInfo licenceInformation;
      public Alnotor.Warehouse.DeviceInfoCollection deviceInformation;
      public string licencePath;
      public static List<string> licenseWithError = new List<string>();

      /// <summary>
      /// Combines the machine-wide application data folder with a fixed subfolder and creates the
      /// folder when absent, so a normal return names an existing directory.
      /// Directory.CreateDirectory throws if the folder cannot be created.
      /// </summary>
      private static string GetDriverAppDataLicenseFolder() {
         string licDir = System.IO.Path.Combine(Environment.GetFolderPath(
                 Environment.SpecialFolder.CommonApplicationData),
                "Alnotor\\Driver1C\\Лицензии терминалов");
         if (!System.IO.Directory.Exists(licDir))
            System.IO.Directory.CreateDirectory(licDir);
         return licDir;
      }

      public static string[] GetLicensePaths() {
         var resArray = new string[2];

         //папка install
         string installPathHandlerOne = Path.GetDirectoryName(Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ApplicationBase)) ?? "";
         return resArray;
      }

      public static string getInformationAboutAddedLicense(string[] addedLicense) {
         return "".ToString();
      }

      public static List<licenseInformation> GetCurrentLicense() {
         List<licenseInformation> licenseInfo = new List<licenseInformation>();
         return licenseInfo;
      }

      public static Alnotor.Warehouse.DeviceInfoCollection GetLicensedDevices(string licFile, string productName) {
         return new Alnotor.Warehouse.DeviceInfoCollection();
      }

   }
}
