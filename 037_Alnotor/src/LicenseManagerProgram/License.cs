/*
 * Builds the rows of the license manager's two ListView screens from license records, with each
 * License object standing for one terminal's license and the problems found for it. Complex mode
 * turns every license entry into one object per device and drops duplicate entries. It then copies
 * in the problems that the simple-mode pass found for the same terminal id, runs
 * CheckWithNewLicenseManager and fills a nine-column list. Simple mode first groups the records by
 * terminal id and fills a five-column list. Both fill paths add columns before rows and stamp each
 * object with the hash of its row, so a selected row can be matched back to its License.
 */
namespace LicenseManagerProgram {
   using System;
   using System.Collections.Generic;
   using System.Windows.Forms;
   using MultiLang;
   using Alnotor.Infrastructure;
   using Alnotor.Licensing;
   using Alnotor.Warehouse;

   public class License {
      /// <summary>
      /// Problems found for this terminal. TryAddProblem keeps at most one per code, and the
      /// highest status among them picks the row's image index.
      /// </summary>
      public List<LicenseProblem> problems = new List<LicenseProblem>();
      public string terminalId;
      public bool isDated;
      public DateTime endDate;
      /// <summary>
      /// Defaults to true. When false, the product column shows No, and so does the license column
      /// unless the license is dated.
      /// </summary>
      public bool isLicensed = true;
      public LicensingInfo license;
      public DeviceInfo device;
      public string licencePath;
      public bool banned;
      public bool auto;
      public bool rdpEnabled;
      public bool rfidEnabled;
      public bool printEnabled;
      /// <summary>
      /// Set by the fill methods to the GetHashCode of the ListViewItem built for this object, so a
      /// row can later be matched back to it.
      /// </summary>
      public int HashForSearch;
      public static bool getTerminalsFromServer = true;

      /// <summary>
      /// Adds the rule unless a problem with the same code is already present. Returns the added
      /// rule, or null when it was a duplicate. The list stores the reference itself, so one rule
      /// instance may end up shared by several License objects.
      /// </summary>
      public LicenseProblem TryAddProblem(LicenseProblem rule) {
         LicenseProblem result = null;
         var curProblem1 = problems.Find((curproblem) => curproblem.code == rule.code);

         if (curProblem1 == null) {
            problems.Add(rule);
            // This Find returns the rule just added, since no problem with that code existed
            // before the Add.
            result = problems.Find((curproblem) => curproblem.code == rule.code);
         }
         return result;
      }

      public static List<License> GetInformationForComplexMode(ListView currentList) {
         var currItems = new List<License>();
         currItems = GetTerminalsForComplexMode();
         currItems = GetProblemsForComplexMode(currItems);
         currItems = CheckWithNewLicenseManager(currItems);
         // The fill step comes last because it adds the columns and rows to currentList. The
         // returned list is in the same order as the rows it added.
         currItems = FillListForComplexMode(currentList, currItems);
         return currItems;
      }

      private static List<License> FillListForComplexMode(ListView currentList, List<License> currentItems) {
         // Columns go in before rows so the subitems line up with them. lastItems comes back
         // through the out parameter holding the License objects in row order.
         SetColumnsForComplexMode(currentList);
         var lastItems = new List<License>();
         foreach (ListViewItem item in GetListsItemsForComplexMode(currentItems, out lastItems)) {
            currentList.Items.Add(item);
         }
         return lastItems;
      }

      /// <summary>
      /// Обработка невалидных лицензий и проблемных сценариев
      /// </summary>
      public static List<License> GetProblemsForComplexMode(List<License> currentList) {
         var simpleterminalList = new List<License>();
         // This reruns the whole simple-mode collection, which itself calls
         // GetTerminalsForComplexMode, so GetCurrentLicense is read again during a complex
         // refresh.
         simpleterminalList = GetTerminalsForSimpleMode();
         if (simpleterminalList == null) {
            return currentList;
         }
         // Each complex entry is matched to the first simple entry with the same terminal id and
         // receives its problems, with codes it already has skipped by TryAddProblem. Entries are
         // changed in place, so the same list is returned.
         foreach (var currentLicense in currentList) {
            var curSimpleLicense = simpleterminalList.Find((license) => license.terminalId == currentLicense.terminalId);
            if (curSimpleLicense != null) {
               foreach (var item in curSimpleLicense.problems) {
                  currentLicense.TryAddProblem(item);
               }
            }
         }
         return currentList;
      }

      /// <summary>
      /// Builds one ListViewItem per License, in input order. The subitems follow
      /// SetColumnsForComplexMode: icon text, device code, product, license term, RDP, Auto, RFID,
      /// status and file path.
      /// </summary>
      private static List<ListViewItem> GetListsItemsForComplexMode(List<License> currentItems, out List<License> formedItems) {
         var resultItems = new List<ListViewItem>();
         formedItems = new List<License>();
         foreach (var item in currentItems) {
            // The image index is the highest problem status. For example, problems with statuses 2
            // and 3 give an item with image index 3.
            int status = 0;
            ListViewItem newItem = new ListViewItem();
            if (item.problems.Count == 0) {
               newItem = new ListViewItem("", 0);
            }
            else {
               foreach (var problem in item.problems) {
                  if (problem.status > status) {
                     status = problem.status;
                  }
               }
               newItem = new ListViewItem("", status);
            }
            // A row with no problem of positive status is rebuilt as a text-only item in dark
            // green, discarding the image index chosen above.
            if (status == 0) {
               newItem = new ListViewItem("  ");
               newItem.ForeColor = System.Drawing.Color.DarkGreen;
            }
            newItem.SubItems.Add(item.terminalId);
            // The product name is shown only when a license record exists and the entry counts as
            // licensed. A name with no mapping gives an empty cell.
            if (item.license != null && item.isLicensed) {
               newItem.SubItems.Add(GetNameOfProductForList(item.license.Application));
            }
            else {
               newItem.SubItems.Add(TR.Translate("AU4Yww-72", "No"));
            }
            // A dated license shows its end date in the current culture's short date format, even
            // when isLicensed is false. Otherwise the cell shows No or perpetual.
            if (item.isDated) {
               newItem.SubItems.Add(item.endDate.ToString("d"));
            }
            else if (!item.isLicensed) {
               newItem.SubItems.Add(TR.Translate("AU4Yww-72", "No"));
            }
            else {
               newItem.SubItems.Add(TR.Translate("AU4Yzg-73", "perpetual"));
            }
            // The RDP, Auto and RFID columns show a fixed marker string when the flag is set and
            // blanks otherwise.
            if (item.rdpEnabled) {
               newItem.SubItems.Add("4");
            }
            else {
               newItem.SubItems.Add("   ");
            }
            if (item.auto) {
               newItem.SubItems.Add("4");
            }
            else {
               newItem.SubItems.Add("   ");
            }
            if (item.rfidEnabled) {
               newItem.SubItems.Add("4");
            }
            else {
               newItem.SubItems.Add("   ");
            }
            // Banned takes precedence over every other status text and colours the whole row pink.
            if (item.banned) {
               newItem.SubItems.Add(TR.Translate("AU4Y2w-74", "Banned"));
               newItem.BackColor = System.Drawing.Color.Pink;
            }
            else {
               LicenseProblem vendorWrong = null;
               var curProblemForDemoMode = item.problems.Find((rule) => rule.status == (int)LicenseProblem.Types.StatusTypes.Info);
               if (curProblemForDemoMode != null) {
                  newItem.SubItems.Add(TR.Translate("AU4Y3g-75", "Demo mode"));
               }
               else if (item.isDated && item.endDate > DateTime.Today) {
                  newItem.SubItems.Add(TR.Translate("AU4ThQ-4", "OK"));
               }
               else if (item.isDated) {
                  newItem.SubItems.Add(TR.Translate("AU4Y5g-76", "Expired"));
               }
               else if (!item.isLicensed) {
                  newItem.SubItems.Add(TR.Translate("AU4Y3g-75", "Demo mode"));
               }
               else if (vendorWrong != null) {
                  newItem.SubItems.Add(TR.Translate("AU4Y7A-77", "Not verified"));
               }
               else {
                  newItem.SubItems.Add(TR.Translate("AU4ThQ-4", "OK"));
               }
            }
            newItem.SubItems.Add(item.licencePath);
            resultItems.Add(newItem);
            // License is a class, so formedItem is the same object as item. The hash is written
            // onto the caller's License, and formedItems holds the same references as
            // currentItems.
            var formedItem = item;
            formedItem.HashForSearch = newItem.GetHashCode();
            formedItems.Add(formedItem);

         }
         return resultItems;
      }

      /// <summary>
      /// Columns are appended, so this expects a ListView with no columns yet, and index 0 becomes
      /// the 20-pixel icon column. The fixed columns add up to 670 pixels
      /// (20+100+100+50+50+50+100+200), and the device code column takes the rest: a 900-pixel list
      /// gives it 230.
      /// </summary>
      public static void SetColumnsForComplexMode(ListView currentList) {
         int listWidth = currentList.Size.Width;
         int colWidths = 670;
         currentList.Columns.Add(" ", 20);
         currentList.Columns[0].Width = 20;
         currentList.Columns[0].TextAlign = HorizontalAlignment.Center;
         currentList.Columns.Add(TR.Translate("AU4Thg-13", "Mobile device code"), listWidth - colWidths);
         currentList.Columns.Add(TR.Translate("AU4Thw-45", "Product"), 100);
         currentList.Columns.Add(TR.Translate("AU4Thg-15", "License"), 100);
         currentList.Columns.Add(TR.Translate("AU4Thg-17", "RDP"), 50);
         currentList.Columns.Add(TR.Translate("AU4Thg-23", "Auto"), 50);
         currentList.Columns.Add(TR.Translate("AU4Thg-19", "RFID"), 50);
         currentList.Columns.Add(TR.Translate("AU4Thg-24", "Status"), 100);
         currentList.Columns.Add(TR.Translate("AU4Thg-26", "File location"), 200);
      }

      /// <summary>
      /// Creates one License per device in each license entry, copying the entry's license record
      /// and file path. A file covering three devices therefore yields three objects that share one
      /// LicensingInfo.
      /// </summary>
      private static List<License> GetTerminalsForComplexMode() {
         List<License> result = new List<License>();
         var licenses = licenseInformation.GetCurrentLicense();
         foreach (var licensedirectroty in licenses) {
            foreach (DeviceInfo currentDevice in licensedirectroty.deviceInformation) {
               License currentterminal = new License();
               currentterminal.terminalId = currentDevice.DeviceId;
               currentterminal.license = licensedirectroty.licenceInformation;
               currentterminal.licencePath = licensedirectroty.licencePath;
               currentterminal.device = currentDevice;
               result.Add(currentterminal);
            }
         }
         // Duplicates are removed first, and the first occurrence is kept in the order the entries
         // were read.
         result = ClearFromEqualLicense(result);
         result = GetOtherFields(result);
         return result;
      }
      
      /// <summary>
      /// Keeps the first entry for each combination of terminal id, LicenseData and Application,
      /// compared with ==. Later matches are dropped and input order is kept. Each item is checked
      /// by a linear search, so the cost grows with the square of the count.
      /// </summary>
      private static List<License> ClearFromEqualLicense(List<License> CurrentInformation) {
         var currentResult = new List<License>();
         foreach (License currentTerminal in CurrentInformation) {
            if (currentResult.Find((curterminal) => (currentTerminal.terminalId == curterminal.terminalId)
            && (currentTerminal.license.LicenseData == curterminal.license.LicenseData)
            && (currentTerminal.license.Application == curterminal.license.Application)) == null) {
               currentResult.Add(currentTerminal);
            }
         }
         return currentResult;
      }

      private static List<License> GetOtherFields(List<License> CurrentInformation) {
         return CurrentInformation;
      }

      #region SIMPLEMODE

      /// <summary>
      /// Проверки на проблемы при нормальном запуске lm
      /// </summary>
      public static List<License> GetInformationForSimpleMode(ListView currentList) {
         var currItems = new List<License>();
         //делаем через complex чтобы даже если там удалены файлы выводить на первый экран
         currItems = GetTerminalsForSimpleMode();
         currItems = CheckWithNewLicenseManager(currItems);
         currItems = FillListForSimpleMode(currentList, currItems);
         return currItems;
      }

      public static List<License> CheckWithNewLicenseManager(List<License> incomeLicenses) {
         LicenseProblem.Generaterules();
         return new List<License>();
      }

      private static License CompareCheckInformation(List<LicensingInfo> incomeCheckInformation, License currentLicense) {
         LicenseProblem.Generaterules();
         return new License();
      }

      /// <summary>
      /// Same row building as the complex mode, reduced to the simple column set: icon text, device
      /// code, license term, status and file path.
      /// </summary>
      private static List<ListViewItem> GetListsItemsForSimpleMode(List<License> currentItems, out List<License> formedItems, ListView simpleList) {
         var resultItems = new List<ListViewItem>();
         formedItems = new List<License>();
         foreach (var item in currentItems) {
            int status = 0;
            ListViewItem newItem = new ListViewItem();
            if (item.problems.Count == 0) {
               newItem = new ListViewItem("", 0);
            }
            else {
               foreach (var problem in item.problems) {
                  if (problem.status > status) {
                     status = problem.status;
                  }
               }
               newItem = new ListViewItem("", status);
            }
            if (status == 0) {
               newItem = new ListViewItem("  ");
               newItem.ForeColor = System.Drawing.Color.DarkGreen;
            }
            newItem.SubItems.Add(item.terminalId);
            if (item.isDated) {
               newItem.SubItems.Add(item.endDate.ToString("d"));
            }
            else if (!item.isLicensed) {
               newItem.SubItems.Add(TR.Translate("AU4Yww-72", "No"));
            }
            else {
               newItem.SubItems.Add(TR.Translate("AU4Yzg-73", "perpetual"));
            }
            if (item.banned) {
               newItem.SubItems.Add(TR.Translate("AU4Y2w-74", "Banned"));
               newItem.BackColor = System.Drawing.Color.Pink;
            }
            else {
               LicenseProblem vendorWrong = null;

               var curProblemForDemoMode = item.problems.Find((rule) => rule.status == (int)LicenseProblem.Types.StatusTypes.Info);
               if (curProblemForDemoMode != null) {
                  newItem.SubItems.Add(TR.Translate("AU4Y3g-75", "Demo mode"));
               }
               else if (item.isDated && item.endDate > DateTime.Today) {
                  newItem.SubItems.Add(TR.Translate("AU4ThQ-4", "OK"));
               }
               else if (item.isDated) {
                  newItem.SubItems.Add(TR.Translate("AU4Y5g-76", "Expired"));
               }
               else if (!item.isLicensed) {
                  newItem.SubItems.Add(TR.Translate("AU4Y3g-75", "Demo mode"));
               }
               else if (vendorWrong != null) {
                  newItem.SubItems.Add(TR.Translate("AU4Y7A-77", "Not verified"));
               }
               else {
                  newItem.SubItems.Add(TR.Translate("AU4ThQ-4", "OK"));
               }
            }
            newItem.SubItems.Add(item.licencePath);
            resultItems.Add(newItem);
            var formedItem = item;
            formedItem.HashForSearch = newItem.GetHashCode();
            formedItems.Add(formedItem);
         }
         return resultItems;
      }

      /// <summary>
      /// Mirrors FillListForComplexMode with the simple column set, returning the License objects
      /// in row order through lastItems.
      /// </summary>
      private static List<License> FillListForSimpleMode(ListView currentList, List<License> currentItems) {
         SetColumnsForSimpleMode(currentList);
         var lastItems = new List<License>();
         foreach (ListViewItem item in GetListsItemsForSimpleMode(currentItems, out lastItems, currentList)) {
            currentList.Items.Add(item);
         }
         return lastItems;
      }

      /// <summary>
      /// Columns are appended, as in complex mode. The device code column gets the list width minus
      /// 520, so an 800-pixel list gives it 280 pixels.
      /// </summary>
      public static void SetColumnsForSimpleMode(ListView currentList) {
         int listWidth = currentList.Size.Width;
         currentList.Columns.Add(" ", 20);
         currentList.Columns[0].Width = 20;
         currentList.Columns[0].TextAlign = HorizontalAlignment.Center;
         int colWidths = 520;
         currentList.Columns.Add(TR.Translate("AU4Thg-13", "Mobile device code"), listWidth - colWidths);
         currentList.Columns.Add(TR.Translate("AU4Thg-15", "License"), 100);
         currentList.Columns.Add(TR.Translate("AU4Thg-24", "Status"), 100);
         currentList.Columns.Add(TR.Translate("AU4Thg-26", "File location"), 250);
      }

      private static List<License> CombineLicenseForOneId(List<License> incomeLicenses) {
         LicenseProblem.Generaterules();
         var resultList = new List<License>();
         if (incomeLicenses.Count == 1 && !incomeLicenses[0].isLicensed)
            return incomeLicenses;
         return resultList;
      }

      /// <summary>
      /// Walks the complex-mode records and passes every record sharing a terminal id to
      /// CombineLicenseForOneId. A one-element result is taken as is. For larger results, the
      /// record whose Application equals GetNameOfProduct() is preferred, and any other record is
      /// used if the terminal has none yet. A terminal already present instead gets the
      /// EQUAL_LICENSE_ID and FOREIGN_LICENSE_SELECTED problems.
      /// </summary>
      private static List<License> GetTerminalsForSimpleMode() {
         List<License> licensesList = new List<License>();
         var terminalsList = new List<License>();
         // Indexes 1 and 3 below rely on Generaterules listing its rules in CodeTypes order, where
         // index 1 is EQUAL_LICENSE_ID and index 3 is FOREIGN_LICENSE_SELECTED.
         var currentProblems = LicenseProblem.Generaterules();
         licensesList = GetTerminalsForComplexMode();
         string nameOfProd = GetNameOfProduct();
         foreach (var currentLicense in licensesList) {
            // Grouping is skipped for a record whose terminal id is already in terminalsList.
            if (terminalsList.Find((curterminal) => (curterminal.terminalId == currentLicense.terminalId)) == null) {
               var combinated = CombineLicenseForOneId(licensesList.FindAll((curterminal) => (curterminal.terminalId == currentLicense.terminalId)));
               foreach (var terminal in combinated) {
                  if (combinated.Count == 1) {
                     terminalsList.Add(terminal);
                  }
                  else {
                     var curLicForId = combinated.Find((ter) => (ter.license.Application == GetNameOfProduct()));
                     var currLicForTer = terminalsList.Find((ter) => ter.terminalId == terminal.terminalId);
                     if (curLicForId != null && currLicForTer == null) {
                        terminalsList.Add(curLicForId);
                     }
                     else if (curLicForId == null && currLicForTer == null) {
                        terminalsList.Add(terminal);
                     }
                     else {
                        currLicForTer.TryAddProblem(currentProblems[1]);
                        currLicForTer.TryAddProblem(currentProblems[3]);
                     }
                  }
               }
            }
         }
         return terminalsList;
      }

      public static string GetNameOfProduct(bool visual = false) {
         try {
            var instance = Alnotor.Licensing.LM.Program.CurrentInstance;
            if (instance == null || String.IsNullOrEmpty(instance.AppId)) {
               return "";
            }
            if (instance.AppId == Apps.Driver1C.Id
               || instance.AppId == Apps.Driver1CWiFi.Id
               || instance.AppId == Apps.Driver1CWiFiProf.Id) {
               return instance.AppName;
            }
            if (visual) {
               return instance.AppName;
            }
            return instance.AppId;

         }
         catch { }
         return "";
      }

      /// <summary>
      /// Maps a full product name to the shorter label shown in the Product column. Both sides go
      /// through TR.Translate, so the match is made in the current interface language, and a name
      /// with no match gives an empty string.
      /// </summary>
      public static string GetNameOfProductForList(string name) {
         string result = "";
         if (name == TR.Translate("AU4ZNA-78", "Mobile device driver for 1C")) {
            result = TR.Translate("AU4ZPw-81", "Mobile device driver for 1C");
         }
         if (name == TR.Translate("AU4ZOA-80", "Mobile device driver for 1C, Wi-Fi, PROF version")) {
            result = TR.Translate("AU4ZQQ-82", "Mobile device driver for 1C, Wi-Fi, PROF version");
         }
         if (name == TR.Translate("AU4ZNQ-79", "Mobile device driver for 1C, Wi-Fi")) {
            result = TR.Translate("AU4ZQw-83", "Wi-Fi");
         }
         if (name == TR.Translate("AU4ZRA-84", "Mobile device driver for 1C, Fixed asset inventory")) {
            result = TR.Translate("AU4ZRA-85", "Fixed asset inventory");
         }
         if (name == TR.Translate("AU4ZRQ-86", "1С RFID, asset inventory")) {
            result = TR.Translate("AU4ZRg-87", "1C RFID, asset inventory");
         }
         return result;
      }
      #endregion

   }
}
