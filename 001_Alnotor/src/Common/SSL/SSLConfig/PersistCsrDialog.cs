/*
 * Shows a generated certificate signing request read-only and gets the user to keep it, either by
 * copying it to the clipboard or by writing it to a chosen file. Both paths set Saved, which the
 * Close button reads. When Saved is true the dialog ends with OK; otherwise the user must confirm
 * leaving, and the dialog then ends with Cancel. The CSR property writes through to the text box
 * and refreshes the hidden cancel button on every set.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Alnotor.Common.SSL.SSLConfig
{
	public class PersistCsrDialog : Form
    {

		#region Constructors

		/// <summary>
		/// CSR can only be set after InitializeComponent, because its setter writes to csrTextBox
		/// and reads it back.
		/// </summary>
		public PersistCsrDialog(string csr) {
			Saved = false;
			InitializeComponent();
			this.CSR = csr;
			UpdateCloseButton();
		}

		#endregion

		#region Properties

		public string CSR {
			get { return csrTextBox.Text; }
			set {
				csrTextBox.Text = value;
				UpdateCloseButton();
			}
		}

		/// <summary>
		/// Once set to true it stays true; a failed file save leaves it unchanged.
		/// </summary>
		public bool Saved { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// An empty request disables the cancel button, which is also the form's CancelButton.
		/// </summary>
		private void UpdateCloseButton() {
			m_cancelButton.Enabled = CSR.Length > 0;
		}

		private void copToClipboardButton_Click(object sender, EventArgs e) {
			Clipboard.SetText(CSR);
			Saved = true;
			MessageBox.Show(this, 
				MultiLang.TR.Translate("Ammpfg-470", "Successfully copied certificate request to clipboard."),
				MultiLang.TR.Translate("Ammpew-468", "Done!"),
				MessageBoxButtons.OK,
				MessageBoxIcon.Information);
		}

		private void saveCsrToFaileButton_Click(object sender, EventArgs e) {
			// Any result other than Cancel goes on to write the file.
			if(saveCsrFileDialog.ShowDialog(this) != DialogResult.Cancel) {
				try {
					// StreamWriter built from a path writes UTF-8 and replaces any existing file
					// with that name.
					using (StreamWriter streamWriter = new StreamWriter(saveCsrFileDialog.FileName)) {
						streamWriter.Write(CSR);
					}
					Saved = true;
					var message = string.Format(
						MultiLang.TR.Translate("AmmpfA-469", "Successfully saved certificate request to file \"{0}\"."),
						saveCsrFileDialog.FileName);
					MessageBox.Show(this,
						message,
						MultiLang.TR.Translate("Ammpew-468", "Done!"),
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
				}
				catch(Exception ex) {
					// Any write error is shown to the user, and the dialog stays open so they can
					// try again.
					var message = string.Format(
						MultiLang.TR.Translate("AmmpeQ-467", "Failed to save CSR to file \"{0}\" due to:{1}"),
						saveCsrFileDialog.FileName,
						ex.Message);
					MessageBox.Show(this,
						message,
						MultiLang.TR.Translate("AmmpeA-466", "Ooops!"),
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
				}
			}
		}

		protected bool AreYouSure(string format, params object[] args) {
			return CertStoreControl.Confirm(this, null, format, args);
		}

		private void closeButton_Click(object sender, EventArgs e) {
			// Ask for confirmation if not saved
			if(Saved) {
				DialogResult = DialogResult.OK;
			} else {
				// If the confirmation is declined, the method returns before Close and the dialog
				// stays open.
				if(!AreYouSure(
					MultiLang.TR.Translate("Ammpdw-465", "You didn't seem to have saved the certificate request. If not, its key pair will be orphaned until it is explicitly deleted.\r\n\r\nAre you sure you want to leave without saving the CSR?"))
					)
					return;
				DialogResult = DialogResult.Cancel;
			}
			Close();
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void OKorApplyButton_Click(object sender, EventArgs e) {
			this.DialogResult = DialogResult.OK;
		}
		#endregion



		#region Components

		private System.ComponentModel.IContainer components;

		public System.Windows.Forms.Button m_OKButton;
		public System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.TextBox csrTextBox;
		private System.Windows.Forms.Button copToClipboardButton;
		private System.Windows.Forms.Button saveCsrToFaileButton;
		private System.Windows.Forms.SaveFileDialog saveCsrFileDialog;
		private System.Windows.Forms.Button closeButton;
		
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PersistCsrDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.csrTextBox = new System.Windows.Forms.TextBox();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.copToClipboardButton = new System.Windows.Forms.Button();
			this.saveCsrToFaileButton = new System.Windows.Forms.Button();
			this.saveCsrFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_OKButton
			// 
			this.m_OKButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_OKButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_OKButton.Location = new System.Drawing.Point(153, 90);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.TabIndex = 1000;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.OKorApplyButton_Click);

			// 
			// m_cancelButton
			// 
			this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_cancelButton.CausesValidation = false;
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_cancelButton.Location = new System.Drawing.Point(232, 90);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.TabIndex = 1001;
			this.m_cancelButton.Text = "Cancel";
			// 
			// m_OKButton
			// 
			this.m_OKButton.Location = new System.Drawing.Point(279, 306);
			this.m_OKButton.TabIndex = 5;
			this.m_OKButton.Visible = false;
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.Location = new System.Drawing.Point(279, 317);
			this.m_cancelButton.TabIndex = 6;
			this.m_cancelButton.Visible = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(10, 14);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(291, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Certificate &request to be sent to a Certification Authority (CA):";
			// 
			// csrTextBox
			// 
			this.csrTextBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.csrTextBox.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.csrTextBox.Location = new System.Drawing.Point(13, 30);
			this.csrTextBox.Multiline = true;
			this.csrTextBox.Name = "csrTextBox";
			this.csrTextBox.ReadOnly = true;
			this.csrTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.csrTextBox.Size = new System.Drawing.Size(498, 270);
			this.csrTextBox.TabIndex = 1;
			this.csrTextBox.WordWrap = false;
			// 
			// copToClipboardButton
			// 
			this.copToClipboardButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.copToClipboardButton.Image = ((System.Drawing.Image) (resources.GetObject("copToClipboardButton.Image")));
			this.copToClipboardButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.copToClipboardButton.Location = new System.Drawing.Point(13, 305);
			this.copToClipboardButton.Name = "copToClipboardButton";
			this.copToClipboardButton.Size = new System.Drawing.Size(86, 42);
			this.copToClipboardButton.TabIndex = 2;
			this.copToClipboardButton.Text = "&Copy to\r\nClipboard";
			this.copToClipboardButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.copToClipboardButton.UseVisualStyleBackColor = true;
			this.copToClipboardButton.Click += new System.EventHandler(this.copToClipboardButton_Click);
			// 
			// saveCsrToFaileButton
			// 
			this.saveCsrToFaileButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.saveCsrToFaileButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.saveCsrToFaileButton.Location = new System.Drawing.Point(99, 305);
			this.saveCsrToFaileButton.Name = "saveCsrToFaileButton";
			this.saveCsrToFaileButton.Size = new System.Drawing.Size(71, 42);
			this.saveCsrToFaileButton.TabIndex = 3;
			this.saveCsrToFaileButton.Text = "&Save\r\nto File";
			this.saveCsrToFaileButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.saveCsrToFaileButton.UseVisualStyleBackColor = true;
			this.saveCsrToFaileButton.Click += new System.EventHandler(this.saveCsrToFaileButton_Click);
			// 
			// saveCsrFileDialog
			// 
			this.saveCsrFileDialog.DefaultExt = "*.csr.txt";
			this.saveCsrFileDialog.Filter = "CSR Text File (*.csr.txt)|*.csr.txt|All Files (*.*)|*.*";
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.closeButton.Location = new System.Drawing.Point(436, 316);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(75, 23);
			this.closeButton.TabIndex = 8;
			this.closeButton.Text = "C&lose";
			this.closeButton.UseVisualStyleBackColor = true;
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// PersistCsrDialog
			// 
			this.ClientSize = new System.Drawing.Size(523, 352);
			this.Controls.Add(this.copToClipboardButton);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.csrTextBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.saveCsrToFaileButton);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_OKButton);
			this.CancelButton = m_cancelButton;
			this.AcceptButton = m_OKButton;
			this.Name = "PersistCsrDialog";
			this.Text = "Save Certificate Signing Request (CSR)";
			this.Controls.SetChildIndex(this.saveCsrToFaileButton, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.m_cancelButton, 0);
			this.Controls.SetChildIndex(this.csrTextBox, 0);
			this.Controls.SetChildIndex(this.closeButton, 0);
			this.Controls.SetChildIndex(this.m_OKButton, 0);
			this.Controls.SetChildIndex(this.copToClipboardButton, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
