/*
 * Lets the user choose between a self-signed test certificate and starting a real certificate
 * request. Each choice button records the choice in createSelfSignedCert and closes the dialog
 * with OK.
 */
using System;
using System.Windows.Forms;

namespace Alnotor.Common.SSL.SSLConfig
{
	public class NewCertTypeSelectorDialog : Form {

		/// <summary>
		/// The caller should read this only after ShowDialog returns OK; if the dialog is cancelled
		/// it keeps its default of false.
		/// </summary>
		public bool createSelfSignedCert;

		#region Constructors
		public NewCertTypeSelectorDialog() {
			InitializeComponent();
		}

		#endregion

		#region Methods

		/// <summary>
		/// The field is set before the result, so the caller sees the choice as soon as the modal
		/// loop ends.
		/// </summary>
		private void Finish(bool createSelfSigned) {
			createSelfSignedCert = createSelfSigned;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void selfSignedButton_Click(object sender, EventArgs e) {
			Finish(true);
		}

		private void realCertButton_Click(object sender, EventArgs e) {
			Finish(false);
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

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button selfSignedButton;
		private System.Windows.Forms.Button realCertButton;
		
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewCertTypeSelectorDialog));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.realCertButton = new System.Windows.Forms.Button();
			this.selfSignedButton = new System.Windows.Forms.Button();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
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
			this.m_OKButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.m_OKButton.Location = new System.Drawing.Point(61, 147);
			this.m_OKButton.TabIndex = 1;
			this.m_OKButton.Visible = false;
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.m_cancelButton.Location = new System.Drawing.Point(140, 147);
			this.m_cancelButton.TabIndex = 2;
			this.m_cancelButton.Visible = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.realCertButton);
			this.groupBox1.Controls.Add(this.selfSignedButton);
			this.groupBox1.Location = new System.Drawing.Point(13, 13);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(275, 146);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Please select type of digital certificate to create";
			// 
			// realCertButton
			// 
			this.realCertButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.realCertButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.realCertButton.Location = new System.Drawing.Point(13, 80);
			this.realCertButton.Name = "realCertButton";
			this.realCertButton.Size = new System.Drawing.Size(250, 49);
			this.realCertButton.TabIndex = 3;
			this.realCertButton.Text = "&Start the process of obtaining\r\nreal production-grade certificate";
			this.realCertButton.UseVisualStyleBackColor = true;
			this.realCertButton.Click += new System.EventHandler(this.realCertButton_Click);
			// 
			// selfSignedButton
			// 
			this.selfSignedButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.selfSignedButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.selfSignedButton.Location = new System.Drawing.Point(13, 25);
			this.selfSignedButton.Name = "selfSignedButton";
			this.selfSignedButton.Size = new System.Drawing.Size(250, 49);
			this.selfSignedButton.TabIndex = 2;
			this.selfSignedButton.Text = "Create self-signed &test certificate";
			this.selfSignedButton.UseVisualStyleBackColor = true;
			this.selfSignedButton.Click += new System.EventHandler(this.selfSignedButton_Click);
			// 
			// NewCertTypeSelectorDialog
			// 
			this.ClientSize = new System.Drawing.Size(300, 171);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_OKButton);
			this.CancelButton = m_cancelButton;
			this.AcceptButton = m_OKButton;
			this.Name = "NewCertTypeSelectorDialog";
			this.Text = "New Certificate Type";
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.m_OKButton, 0);
			this.Controls.SetChildIndex(this.m_cancelButton, 0);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
