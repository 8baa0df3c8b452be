/*
 * Imports a certificate file, with its private key, into the personal store of either the local
 * machine or the current user, as a two-page wizard form. The path is checked first, then the
 * import is tried with whatever is in the password box, which is empty the first time. If the file
 * needs a password, the hidden password page is shown and the user must press Finish again. The
 * base finish handling runs only once ImportCert succeeds, and importedCert then holds the result.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;


namespace Alnotor.Common.SSL.SSLConfig
{
  public class ImportCertWizard : TabWizard
  {
    /// <summary>
    /// Cleared on first use, so the file dialog pops up automatically at most once for each wizard
    /// instance.
    /// </summary>
    private bool autoStart = true;

    /// <summary>
    /// Assigned by AttemptCertImport; only rely on it after ImportCert has returned true.
    /// </summary>
    public X509Certificate2 importedCert;

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TabPage certFilePathAndPKeyPersistenceTabPage;
    protected System.Windows.Forms.OpenFileDialog importCertFileDialog;
    private System.Windows.Forms.Button pfxBrowsePathButton;
    private System.Windows.Forms.TextBox certPathTextBox;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.GroupBox privateKetSecurityGroupBox;
    private System.Windows.Forms.RadioButton nonExportablePKeyRadioButton;
    private System.Windows.Forms.RadioButton exportablePKeyRadioButton;
    private System.Windows.Forms.TabPage pkeyPasswordTabPage;
    private System.Windows.Forms.TextBox passwordTextBox;
    private System.Windows.Forms.Label label2;

    // This specifies where the cert should be imported - the local machine or the current user store
    private bool location_TrueLocalMachine_FalseCurrentUser = true;

    /// <summary>
    /// Creates a new instance of the ImportCertWizard
    /// </summary>
    /// <param name="location_TrueLocalMachine_FalseCurrentUser">Determines whether the cert should
    /// be imported into the local machine or current user store</param>
    /// <param name="autoStart">If TRUE, an open file dialog will appear upon starting the wizard</param>
    public ImportCertWizard(bool location_TrueLocalMachine_FalseCurrentUser, bool autoStart)
    {
      this.autoStart = autoStart;
      this.location_TrueLocalMachine_FalseCurrentUser = location_TrueLocalMachine_FalseCurrentUser;
      InitializeComponent();

      if (!DesignMode)
      {
        // The password page stays hidden until ImportCert finds that the file needs a password and
        // shows it.
        pkeyPasswordTabPage.Hide ();
      }
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      if (autoStart)
      {
        autoStart = false;
        ShowImportFileDialog();
        // Puts focus back on the path box so the chosen path can be checked or edited before
        // pressing Finish.
        certPathTextBox.Focus();
      }
    }

    private void ShowImportFileDialog(object sender, EventArgs e)
    {
      ShowImportFileDialog();
    }

    public void ShowImportFileDialog()
    {
      // Starts the dialog at the path already typed, so browsing again begins from that file.
      if (certPathTextBox.Text.Length > 0)
        importCertFileDialog.FileName = certPathTextBox.Text;

      if (DialogResult.OK == importCertFileDialog.ShowDialog(this))
        certPathTextBox.Text = importCertFileDialog.FileName;
    }

    protected override void OnFinishPressed()
    {
      // ImportCert reports its own errors, so a failed import just leaves the wizard open on the
      // page it activated.
      if (ImportCert())
        base.OnFinishPressed();
    }

    /// <summary>
    /// Checks in order: empty text, invalid path characters, then file existence. The first failure
    /// puts its message on the path box and returns false.
    /// </summary>
    private bool ValidateInput()
    {
      if (string.IsNullOrEmpty(certPathTextBox.Text))
      {
        errorProvider.SetError(certPathTextBox, MultiLang.TR.Translate("AkOslw-262", "Specify the path to the certificate file"));
        return false;
      }

      if (certPathTextBox.Text.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
      {
        string msg = string.Format(MultiLang.TR.Translate("AkOsmw-263", "The path \"{0}\" contains invalid characters"), certPathTextBox.Text);
        errorProvider.SetError(certPathTextBox, msg);
        return false;
      }

      if (!System.IO.File.Exists(certPathTextBox.Text))
      {
        string msg = string.Format(MultiLang.TR.Translate("AkOsnw-264", "The file \"{0}\" does not exist"), certPathTextBox.Text);
        errorProvider.SetError(certPathTextBox, msg);
        return false;
      }

      return true;
    }


    public bool ImportCert()
    {
      if (!ValidateInput())
        return false;
      
      try
      {
        // Drops errors from the previous press so only this attempt's messages remain.
        errorProvider.Clear();
        
        try
        {
          // It will succeed without a password if the file is not protected
          if (AttemptCertImport())
          {
            return true;
          }
        }
        catch (System.Security.Cryptography.CryptographicException)
        {
          // File is password protected
        }

        pkeyPasswordTabPage.Show ();
        ActivatePage(pkeyPasswordTabPage);
        
        // Example: an empty box after a failed attempt asks for a password, while a typed one that
        // failed is reported as invalid.
        if (string.IsNullOrEmpty(passwordTextBox.Text))
          errorProvider.SetError(passwordTextBox, MultiLang.TR.Translate("AkOsoQ-265", "Enter your password"));
        else 
          errorProvider.SetError(passwordTextBox, MultiLang.TR.Translate("AkOsow-266", "Invalid password"));
      }
      catch (Exception ex)
      {
        // Any other failure, including the missing-private-key exception from AttemptCertImport,
        // is shown in a message box and the method returns false.
        string error = string.Format(MultiLang.TR.Translate("AkOspg-267", "Certificate import error:{0}"), ex.Message);

        MessageBox.Show(this, error, MultiLang.TR.Translate("AkOsqA-268", "A mistake!"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }

      return false;
    }


    // This function will throw a CryptographicException if the private key password is wrong.
    // It returns false if the import fails with a COMException with an HResult of -2147024810 (0x80070056).
    private bool AttemptCertImport()
    {
      string pkeyString = passwordTextBox.Text;
      bool exportablePKey = exportablePKeyRadioButton.Checked;
      
      try
      {
        if (location_TrueLocalMachine_FalseCurrentUser)
          importedCert = CapiCert.ImportPfxIntoLocalMachineStore(certPathTextBox.Text, pkeyString, exportablePKey, "MY");
        else
        {
          // UserKeySet keeps the key in the user's key store and PersistKeySet keeps it stored
          // beyond this object; Exportable is added only when the user picked that radio button.
          X509KeyStorageFlags flags = X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.PersistKeySet;
          if (exportablePKey)
            flags |= X509KeyStorageFlags.Exportable;
          importedCert = new X509Certificate2(certPathTextBox.Text, pkeyString, flags);
          X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
          store.Open(OpenFlags.ReadWrite);
          try
          {
            store.Add(importedCert);
          }
          finally
          {
            // The store is closed even if Add throws.
            store.Close();
          }
        }

        if(!importedCert.HasPrivateKey)
          throw new Exception(MultiLang.TR.Translate("AkOsqw-269", "The certificate does not contain a private key, so it cannot be used for SSL protection."));

        return true;
      }
      catch (System.Runtime.InteropServices.COMException ex)
      {
          // Only this one error code is turned into false, which makes ImportCert ask for a
          // password; any other COM error is rethrown to ImportCert's message box.
          if (ex.ErrorCode != -2147024810)
            throw;
          return false;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the designer layout. The Browse button is wired to ShowImportFileDialog, and the
    /// non-exportable option starts checked, so keys are non-exportable unless the user changes it.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportCertWizard));
      this.certFilePathAndPKeyPersistenceTabPage = new System.Windows.Forms.TabPage();
      this.privateKetSecurityGroupBox = new System.Windows.Forms.GroupBox();
      this.exportablePKeyRadioButton = new System.Windows.Forms.RadioButton();
      this.nonExportablePKeyRadioButton = new System.Windows.Forms.RadioButton();
      this.pfxBrowsePathButton = new System.Windows.Forms.Button();
      this.certPathTextBox = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.importCertFileDialog = new System.Windows.Forms.OpenFileDialog();
      this.label2 = new System.Windows.Forms.Label();
      this.pkeyPasswordTabPage = new System.Windows.Forms.TabPage();
      this.passwordTextBox = new System.Windows.Forms.TextBox();
      this.tabControl.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
      this.certFilePathAndPKeyPersistenceTabPage.SuspendLayout();
      this.privateKetSecurityGroupBox.SuspendLayout();
      this.pkeyPasswordTabPage.SuspendLayout();
      this.SuspendLayout();
      // 
      // tabControl
      // 
      this.tabControl.Controls.Add(this.certFilePathAndPKeyPersistenceTabPage);
      this.tabControl.Controls.Add(this.pkeyPasswordTabPage);
      this.tabControl.Location = new System.Drawing.Point(5, 4);
      this.tabControl.Size = new System.Drawing.Size(484, 251);
      // 
      // certFilePathAndPKeyPersistenceTabPage
      // 
      this.certFilePathAndPKeyPersistenceTabPage.BackColor = System.Drawing.SystemColors.Control;
      this.certFilePathAndPKeyPersistenceTabPage.Controls.Add(this.privateKetSecurityGroupBox);
      this.certFilePathAndPKeyPersistenceTabPage.Controls.Add(this.pfxBrowsePathButton);
      this.certFilePathAndPKeyPersistenceTabPage.Controls.Add(this.certPathTextBox);
      this.certFilePathAndPKeyPersistenceTabPage.Controls.Add(this.label1);
      this.certFilePathAndPKeyPersistenceTabPage.Location = new System.Drawing.Point(4, 22);
      this.certFilePathAndPKeyPersistenceTabPage.Name = "certFilePathAndPKeyPersistenceTabPage";
      this.certFilePathAndPKeyPersistenceTabPage.Padding = new System.Windows.Forms.Padding(3);
      this.certFilePathAndPKeyPersistenceTabPage.Size = new System.Drawing.Size(476, 225);
      this.certFilePathAndPKeyPersistenceTabPage.TabIndex = 0;
      this.certFilePathAndPKeyPersistenceTabPage.Text = resources.GetString("certFilePathAndPKeyPersistenceTabPage.Text");
      // 
      // privateKetSecurityGroupBox
      // 
      this.privateKetSecurityGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.privateKetSecurityGroupBox.Controls.Add(this.exportablePKeyRadioButton);
      this.privateKetSecurityGroupBox.Controls.Add(this.nonExportablePKeyRadioButton);
      this.privateKetSecurityGroupBox.Location = new System.Drawing.Point(10, 50);
      this.privateKetSecurityGroupBox.Name = "privateKetSecurityGroupBox";
      this.privateKetSecurityGroupBox.Size = new System.Drawing.Size(460, 169);
      this.privateKetSecurityGroupBox.TabIndex = 3;
      this.privateKetSecurityGroupBox.TabStop = false;
      this.privateKetSecurityGroupBox.Text = resources.GetString("privateKetSecurityGroupBox.Text");
      // 
      // exportablePKeyRadioButton
      // 
      this.exportablePKeyRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.exportablePKeyRadioButton.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
      this.exportablePKeyRadioButton.Location = new System.Drawing.Point(13, 123);
      this.exportablePKeyRadioButton.Name = "exportablePKeyRadioButton";
      this.exportablePKeyRadioButton.Size = new System.Drawing.Size(437, 18);
      this.exportablePKeyRadioButton.TabIndex = 1;
      this.exportablePKeyRadioButton.Text = resources.GetString("exportablePKeyRadioButton.Text");
      this.exportablePKeyRadioButton.UseVisualStyleBackColor = true;
      // 
      // nonExportablePKeyRadioButton
      // 
      this.nonExportablePKeyRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.nonExportablePKeyRadioButton.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
      this.nonExportablePKeyRadioButton.Checked = true;
      this.nonExportablePKeyRadioButton.Location = new System.Drawing.Point(13, 30);
      this.nonExportablePKeyRadioButton.Name = "nonExportablePKeyRadioButton";
      this.nonExportablePKeyRadioButton.Size = new System.Drawing.Size(437, 68);
      this.nonExportablePKeyRadioButton.TabIndex = 0;
      this.nonExportablePKeyRadioButton.TabStop = true;
      this.nonExportablePKeyRadioButton.Text = resources.GetString("nonExportablePKeyRadioButton.Text");
      this.nonExportablePKeyRadioButton.UseVisualStyleBackColor = true;
      // 
      // pfxBrowsePathButton
      // 
      this.pfxBrowsePathButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.pfxBrowsePathButton.Location = new System.Drawing.Point(396, 21);
      this.pfxBrowsePathButton.Name = "pfxBrowsePathButton";
      this.pfxBrowsePathButton.Size = new System.Drawing.Size(75, 23);
      this.pfxBrowsePathButton.TabIndex = 2;
      this.pfxBrowsePathButton.Text = resources.GetString("pfxBrowsePathButton.Text");
      this.pfxBrowsePathButton.UseVisualStyleBackColor = true;
      this.pfxBrowsePathButton.Click += new System.EventHandler(this.ShowImportFileDialog);
      // 
      // certPathTextBox
      // 
      this.certPathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.certPathTextBox.Location = new System.Drawing.Point(10, 24);
      this.certPathTextBox.Name = "certPathTextBox";
      this.certPathTextBox.Size = new System.Drawing.Size(368, 20);
      this.certPathTextBox.TabIndex = 1;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(7, 7);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(195, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = resources.GetString("label1.Text");
      // 
      // importCertFileDialog
      // 
      this.importCertFileDialog.DefaultExt = "*.pfx";
      this.importCertFileDialog.Filter = resources.GetString("importCertFileDialog.Filter");
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(21, 24);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(193, 13);
      this.label2.TabIndex = 0;
      this.label2.Text = resources.GetString("label2.Text");
      // 
      // pkeyPasswordTabPage
      // 
      this.pkeyPasswordTabPage.BackColor = System.Drawing.SystemColors.Control;
      this.pkeyPasswordTabPage.Controls.Add(this.passwordTextBox);
      this.pkeyPasswordTabPage.Controls.Add(this.label2);
      this.pkeyPasswordTabPage.Location = new System.Drawing.Point(4, 22);
      this.pkeyPasswordTabPage.Name = "pkeyPasswordTabPage";
      this.pkeyPasswordTabPage.Padding = new System.Windows.Forms.Padding(3);
      this.pkeyPasswordTabPage.Size = new System.Drawing.Size(476, 225);
      this.pkeyPasswordTabPage.TabIndex = 1;
      this.pkeyPasswordTabPage.Text = resources.GetString("pkeyPasswordTabPage.Text");
      // 
      // passwordTextBox
      // 
      this.passwordTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.passwordTextBox.Location = new System.Drawing.Point(24, 41);
      this.passwordTextBox.Name = "passwordTextBox";
      this.passwordTextBox.PasswordChar = '*';
      this.passwordTextBox.Size = new System.Drawing.Size(422, 20);
      this.passwordTextBox.TabIndex = 1;
      // 
      // ImportCertWizard
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.ClientSize = new System.Drawing.Size(492, 308);
      this.Name = "ImportCertWizard";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.tabControl.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
      this.certFilePathAndPKeyPersistenceTabPage.ResumeLayout(false);
      this.certFilePathAndPKeyPersistenceTabPage.PerformLayout();
      this.privateKetSecurityGroupBox.ResumeLayout(false);
      this.pkeyPasswordTabPage.ResumeLayout(false);
      this.pkeyPasswordTabPage.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
