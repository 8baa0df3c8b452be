/*
 * Collects a signed certificate the user pastes or types into the text box, or fills in from the
 * clipboard, and exposes it through SignedCert. The OK handler checks the text before setting
 * DialogResult to OK. The Cancel button closes the dialog with Cancel through its designer-set
 * DialogResult.
 */
using System;
using System.Windows.Forms;

namespace Alnotor.Common.SSL.SSLConfig
{
	public class MergeSignedCertDialog : Form {

		#region Constructors

		public MergeSignedCertDialog() {
			InitializeComponent();
		}

		#endregion

		#region Properties

		public string SignedCert {
			get { return csrTextBox.Text; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// When the clipboard holds no text, the current contents are kept, so a stray click does
		/// not wipe what was already pasted.
		/// </summary>
		private void pasteFromClipboardButton_Click(object sender, EventArgs e) {
			string buffer = Clipboard.GetText();
			if (!string.IsNullOrEmpty(buffer))
				csrTextBox.Text = buffer;
		}

		private void MergeSignedCertDialog_ValidateForm(object sender, EventArgs e) {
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
			// Trimming CR and LF leaves only the PEM header line, so any line ending may follow it
			// in the pasted text.
			string prefix = "-----BEGIN CERTIFICATE-----\r\n".Trim(new[] { '\r', '\n' });
			if (SignedCert.Trim().Length == 0) {
				MessageBox.Show(this, 
					MultiLang.TR.Translate("Ammphw-473", "Please paste signed certificate request into the text box."), 
					MultiLang.TR.Translate("AkOehg-254", "Input Validation Failed"),
					MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			// This check runs on the untrimmed text, unlike the emptiness test above, so input
			// that starts with a space or a blank line is rejected.
			if (!SignedCert.StartsWith(prefix)) {
				string msg = string.Format(MultiLang.TR.Translate("AmmphA-472", "Signed certificate has invalid format. It must begin wtih\"{0}\"."), prefix);
				MessageBox.Show(this, msg,
					MultiLang.TR.Translate("AkOehg-254", "Input Validation Failed"),
					MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}

			this.DialogResult = DialogResult.OK;
		}

		#endregion

		#region Components

		private System.ComponentModel.IContainer components;

		public System.Windows.Forms.Button m_OKButton;
		public System.Windows.Forms.Button m_cancelButton;
		public System.Windows.Forms.TextBox csrTextBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button pasteFromClipboardButton;

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MergeSignedCertDialog));
			this.csrTextBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.pasteFromClipboardButton = new System.Windows.Forms.Button();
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
			this.m_OKButton.Location = new System.Drawing.Point(289, 317);
			this.m_OKButton.TabIndex = 3;
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.Location = new System.Drawing.Point(368, 317);
			this.m_cancelButton.TabIndex = 4;
			// 
			// csrTextBox
			// 
			this.csrTextBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.csrTextBox.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.csrTextBox.Location = new System.Drawing.Point(12, 26);
			this.csrTextBox.Multiline = true;
			this.csrTextBox.Name = "csrTextBox";
			this.csrTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.csrTextBox.Size = new System.Drawing.Size(497, 270);
			this.csrTextBox.TabIndex = 1;
			this.csrTextBox.WordWrap = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(9, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(291, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Certificate &request to be sent to a Certification Authority (CA):";
			// 
			// pasteFromClipboardButton
			// 
			this.pasteFromClipboardButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.pasteFromClipboardButton.Image = ((System.Drawing.Image) (resources.GetObject("pasteFromClipboardButton.Image")));
			this.pasteFromClipboardButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.pasteFromClipboardButton.Location = new System.Drawing.Point(12, 305);
			this.pasteFromClipboardButton.Name = "pasteFromClipboardButton";
			this.pasteFromClipboardButton.Size = new System.Drawing.Size(92, 42);
			this.pasteFromClipboardButton.TabIndex = 2;
			this.pasteFromClipboardButton.Text = "&Paste from\r\nClipboard";
			this.pasteFromClipboardButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.pasteFromClipboardButton.UseVisualStyleBackColor = true;
			this.pasteFromClipboardButton.Click += new System.EventHandler(this.pasteFromClipboardButton_Click);
			// 
			// MergeSignedCertDialog
			// 
			this.ClientSize = new System.Drawing.Size(533, 353);
			this.Controls.Add(this.pasteFromClipboardButton);
			this.Controls.Add(this.csrTextBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_OKButton);
			this.CancelButton = m_cancelButton;
			this.AcceptButton = m_OKButton;
			this.Name = "MergeSignedCertDialog";
			this.Text = "Merge Signed Certificate";
			this.Controls.SetChildIndex(this.m_OKButton, 0);
			this.Controls.SetChildIndex(this.m_cancelButton, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.csrTextBox, 0);
			this.Controls.SetChildIndex(this.pasteFromClipboardButton, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
