using System.ComponentModel;
using System.Windows.Forms;

namespace Alnotor.Common.SSL.SSLConfig
{
	partial class CertSelectionDialog
	{
		/// <summary> 
		/// Требуется переменная конструктора.
		/// </summary>
		private IContainer components = null;

		/// <summary> 
		/// Освободить все используемые ресурсы.
		/// </summary>
		/// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Код, автоматически созданный конструктором компонентов

		/// <summary> 
		/// Обязательный метод для поддержки конструктора - не изменяйте 
		/// содержимое данного метода при помощи редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
			this.certMgmtControl = new CertMgmtControl();
			this.label1 = new Label();
			this.SuspendLayout();
			// 
			// m_cancelButton
			// 
			this.m_cancelButton = new Button();
			// 
			// m_OKButton
			// 
			this.m_OKButton = new Button();
			this.m_OKButton.Location = new System.Drawing.Point(388, 397);
			this.m_OKButton.TabIndex = 2;
			this.m_OKButton.Text = "&Next >>";
			this.m_OKButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.m_OKButton.FlatStyle = FlatStyle.System;
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.Click += new System.EventHandler(this.OKorApplyButton_Click);
			this.AcceptButton = this.m_OKButton;
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.m_cancelButton.CausesValidation = false;
			this.m_cancelButton.DialogResult = DialogResult.Cancel;
			this.m_cancelButton.FlatStyle = FlatStyle.System;
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.Text = "Cancel";
			this.m_cancelButton.Location = new System.Drawing.Point(467, 397);
			this.m_cancelButton.TabIndex = 3;
			this.CancelButton = this.m_cancelButton;
			// 
			// certMgmtControl
			// 
			this.certMgmtControl.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.certMgmtControl.Location = new System.Drawing.Point(13, 2);
			this.certMgmtControl.Name = "certMgmtControl";
			this.certMgmtControl.Size = new System.Drawing.Size(607, 389);
			this.certMgmtControl.TabIndex = 0;
			this.certMgmtControl.Title = "Select a certificate from the \"Certificates Eligible for SSL\" list";
			this.certMgmtControl.MainCertStoreSelectionChanged += new System.EventHandler(this.certMgmtControl_MainCertStoreSelectionChanged);
			// 
			// label1
			// 
			this.label1.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(13, 398);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(294, 15);
			this.label1.TabIndex = 1;
			this.label1.Text = "Please select a certificate from the list above";
			// 
			// CertSelectionDialog
			// 
			this.ClientSize = new System.Drawing.Size(632, 433);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_OKButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.certMgmtControl);
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.Name = "CertSelectionDialog";
			this.Text = "Digital Server Certificate for Secure SSL/TLS Endpoints";
			this.Load += new System.EventHandler(this.CertSelectionDialog_Load);
			this.Controls.SetChildIndex(this.certMgmtControl, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.m_OKButton, 0);
			this.Controls.SetChildIndex(this.m_cancelButton, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private CertMgmtControl certMgmtControl;
		private Label label1;
		public Button m_OKButton;
		public Button m_cancelButton;
	}
}
