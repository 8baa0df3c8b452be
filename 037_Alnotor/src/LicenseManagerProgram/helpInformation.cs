namespace LicenseManagerProgram {
   using System;
   using System.Drawing;
   using System.Windows.Forms;
   using MultiLang;

   /// <summary>
   /// Shown before the license files are chosen: where license files come from and what happens to them.
   /// </summary>
   public class helpInformation : Form {
      public helpInformation() {
         Text = TR.Translate("helpInformation-1", "Installing license files");
         ClientSize = new Size(460, 170);
         StartPosition = FormStartPosition.CenterParent;
         FormBorderStyle = FormBorderStyle.FixedDialog;
         MinimizeBox = false;
         MaximizeBox = false;

         var text = new Label();
         text.SetBounds(12, 12, 436, 110);
         text.Text = TR.Translate("helpInformation-2", "Choose one or more license files (*.xml) received from the vendor. Each file is checked: a file that is not a ZalvaVik license file, or that was edited, is refused. Accepted files are copied to the license folder of the database and the license list is refreshed.");

         var ok = new Button();
         ok.Text = "OK";
         ok.DialogResult = DialogResult.OK;
         ok.SetBounds(368, 130, 80, 28);

         Controls.Add(text);
         Controls.Add(ok);
         AcceptButton = ok;
         CancelButton = ok;
      }
   }
}
