using System.ComponentModel;
using System.Windows.Forms;
namespace Alnotor.Common.SSL.SSLConfig
{
	partial class CertMgmtControl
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
			this.titleGroupBox = new GroupBox();
			this.titleLabel = new Label();
			this.mainCertStoreControl = new MainCertStoreControl();
			this.csrCertStoreControl = new CsrCertStoreControl();
			this.titleGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// titleGroupBox
			// 
			this.titleGroupBox.Controls.Add(this.titleLabel);
			this.titleGroupBox.Dock = DockStyle.Top;
			this.titleGroupBox.Location = new System.Drawing.Point(0, 0);
			this.titleGroupBox.Name = "titleGroupBox";
			this.titleGroupBox.Size = new System.Drawing.Size(734, 32);
			this.titleGroupBox.TabIndex = 2;
			this.titleGroupBox.TabStop = false;
			// 
			// titleLabel
			// 
			this.titleLabel.AutoSize = true;
			this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.titleLabel.Location = new System.Drawing.Point(7, 10);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(321, 17);
			this.titleLabel.TabIndex = 0;
			this.titleLabel.Text = "X.509 Digital Certificates for Secure (SSL) Access";
			// 
			// mainCertStoreControl
			// 
			this.mainCertStoreControl.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.mainCertStoreControl.Location = new System.Drawing.Point(-2, 169);
			this.mainCertStoreControl.Name = "mainCertStoreControl";
			this.mainCertStoreControl.SelectedCertHash = null;
			this.mainCertStoreControl.Size = new System.Drawing.Size(734, 253);
			this.mainCertStoreControl.TabIndex = 4;
			this.mainCertStoreControl.RequestStoreViewNeedsRefresh += OnRefreshRequestStore;
			this.mainCertStoreControl.MainStoreViewNeedsRefresh += OnRefreshMainStore;
			this.mainCertStoreControl.SelectedCertChanged += mainCertStoreControl_SelectedCertChanged;
			// 
			// csrCertStoreControl
			// 
			this.csrCertStoreControl.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.csrCertStoreControl.Location = new System.Drawing.Point(-1, 35);
			this.csrCertStoreControl.Name = "csrCertStoreControl";
			this.csrCertStoreControl.SelectedCertHash = null;
			this.csrCertStoreControl.Size = new System.Drawing.Size(734, 133);
			this.csrCertStoreControl.StoreName = "REQUEST";
			this.csrCertStoreControl.TabIndex = 3;
			this.csrCertStoreControl.RequestStoreViewNeedsRefresh += OnRefreshRequestStore;
			this.csrCertStoreControl.MainStoreViewNeedsRefresh += OnRefreshMainStore;
			// 
			// CertMgmtControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.mainCertStoreControl);
			this.Controls.Add(this.csrCertStoreControl);
			this.Controls.Add(this.titleGroupBox);
			this.Name = "CertMgmtControl";
			this.Size = new System.Drawing.Size(734, 423);
			this.titleGroupBox.ResumeLayout(false);
			this.titleGroupBox.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private GroupBox titleGroupBox;
		protected Label titleLabel;
		public CsrCertStoreControl csrCertStoreControl;
		public MainCertStoreControl mainCertStoreControl;
	}
}
