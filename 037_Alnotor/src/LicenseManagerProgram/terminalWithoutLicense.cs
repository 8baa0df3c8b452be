/*
 * Shows a dialog that lists terminal ids from a list of License objects and reports the one the
 * user picks. UpdateList adds the rows and records each row's hash together with its terminal id.
 * Every close runs the FormClosed handler, which looks up the selected row's hash and stores the
 * matching id in TerminalId, so callers read TerminalId after the dialog closes.
 */
namespace LicenseManagerProgram {
   using System;
   using System.Collections.Generic;
   using System.Windows.Forms;
   using MultiLang;

   public partial class terminalWithoutLicense : Form {
      private string terminalId;
      /// <summary>
      /// Pairs each row's ListViewItem hash with its terminal id. The lookup on close only finds a
      /// row while this table is filled.
      /// </summary>
      private List<HashFromList> curHashTable = new List<HashFromList>();

      public class HashFromList {
         public string terminalId;
         public int HashForSearch;
      }

      public terminalWithoutLicense(List<License> currentLicenses) {
         InitializeComponent();
         UpdateList(currentLicenses);
      }

      private void button2_Click(object sender, EventArgs e) {
         // Clearing the table makes the lookup in CloseWihtId find nothing, so TerminalId ends up
         // null after Cancel even when a row is selected. Setting terminalId alone would be
         // overwritten by the FormClosed handler.
         terminalId = null;
         curHashTable.Clear();
         this.Close();
      }

      public string TerminalId {
         get {
            return terminalId;
         }
         set {
            terminalId = value;
         }
      }

      private void UpdateList(List<License> currentLicenses) {
         curHashTable.Clear();
         // The predicate holds for every License, so the prompt column appears whenever the list
         // has at least one entry. The no-device message appears only for an empty list.
         if (currentLicenses.Find((license) => !license.isLicensed || license.isLicensed) == null) {
            terminalList.Columns.Add(TR.Translate("AU4alA-120", "No mobile device available. Connect a mobile device."), terminalList.Size.Width);
         }
         else {
            terminalList.Columns.Add(TR.Translate("AU4alw-121", "Select a mobile device"), terminalList.Size.Width);
            foreach (var currentLicense in currentLicenses) {
               ListViewItem adding = terminalList.Items.Add(currentLicense.terminalId);
               var addingHash = new HashFromList();
               addingHash.terminalId = currentLicense.terminalId;
               addingHash.HashForSearch = adding.GetHashCode();
               curHashTable.Add(addingHash);
            }
         }
      }

      private void terminalList_SelectedIndexChanged(object sender, EventArgs e) {
         if ((sender as ListView).SelectedItems.Count > 0) {
            GoSelect.Enabled = true;
         }
         else {
            GoSelect.Enabled = false;
         }
      }

      /// <summary>
      /// Returns the terminal id of the first selected row, found by its recorded hash. It returns
      /// null when nothing is selected or no entry matches, and with no selection it also disables
      /// the Select button.
      /// </summary>
      private string CloseWihtId() {
         string temp = null;
         var currentList = terminalList;
         if (currentList.SelectedItems.Count > 0) {
            var curhash = curHashTable.Find((curhash1) =>
            {
               return curhash1.HashForSearch == currentList.SelectedItems[0].GetHashCode();
            });
            if (curhash != null) {
               temp = curhash.terminalId;
            }
            else {
               temp = null;
            }
         }
         else {
            GoSelect.Enabled = false;
         }
         return temp;
      }

      private void terminalWithoutLicense_FormClosed(object sender, FormClosedEventArgs e) {
         TerminalId = CloseWihtId();
      }

      private void GoSelect_Click(object sender, EventArgs e) {
         this.Close();
      }

      /// <summary>
      /// Closes only when a row is selected, so the close handler can pick that row up.
      /// </summary>
      private void terminalList_DoubleClick(object sender, EventArgs e) {
         if (terminalList.SelectedItems.Count > 0) {
            this.Close();
         }
      }
   }
}
