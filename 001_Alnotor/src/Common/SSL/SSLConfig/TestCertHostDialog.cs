/*
 * Asks the user for the host name or IP address that a test SSL certificate will identify,
 * offering choices in a HostComboBox. Text is read through CommonNameSlashHost, which trims it.
 * The dialog is accepted in three ways: the OK button, a real double-click, or two single clicks
 * inside the system double-click time, tracked by a timer. Every way first checks that the trimmed
 * text is not empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Alnotor.Common.SSL.SSLConfig
{
	public class TestCertHostDialog : Form
	{
		#region Fields
		private IContainer components;
		public Button m_OKButton;
		public Button m_cancelButton;
		private Label label1;
		public HostComboBox hostComboBox;
		private Timer comboDoubleClickTimer;
		private string prevSelection = string.Empty;
		#endregion

		#region Constructors
		public TestCertHostDialog()
		{
			InitializeComponent();

			// Two single clicks count as a double-click only while the timer is running, so the
			// window matches the user's system setting.
			comboDoubleClickTimer.Interval = SystemInformation.DoubleClickTime;
		}
		#endregion

		#region Custom Input Validation
		private void TestCertHostDialog_ValidateForm(Object sender, EventArgs e)
		{
		}

		private void hostComboBox_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			HandleMouseDoulbeClick();
		}

		private void HandleMouseDoulbeClick()
		{
			// Stopping the timer first means the next click starts a new window instead of
			// counting as a second click.
			ClearDoubleClickState();

			// A Double Click has happened on the Host combo box.
			// The only useful double click is when the user selects
			// an item, which we then accept and close the dialog.
			if (hostComboBox.CommonNameSlashHost.Length > 0)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void hostComboBox_MouseClick(object sender, MouseEventArgs e)
		{
			// An enabled timer means an earlier click came within the double-click time.
			if (comboDoubleClickTimer.Enabled)
			{
				HandleMouseDoulbeClick();
			}
			else
			{
				prevSelection = hostComboBox.CommonNameSlashHost;
				comboDoubleClickTimer.Enabled = true;
			}
		}

		private void comboDoubleClickTimer_Tick(object sender, EventArgs e)
		{
			ClearDoubleClickState();
		}

		private void ClearDoubleClickState()
		{
			comboDoubleClickTimer.Enabled = false;
			prevSelection = null;
		}

		#endregion



		#region Form Overrides
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.hostComboBox = new Alnotor.Common.SSL.SSLConfig.HostComboBox();
			this.comboDoubleClickTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// m_OKButton
			// 
			this.m_OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_OKButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_OKButton.Location = new System.Drawing.Point(153, 90);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.TabIndex = 1000;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.OKorApplyButton_Click);
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_cancelButton.CausesValidation = false;
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_cancelButton.Location = new System.Drawing.Point(232, 90);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.TabIndex = 1001;
			this.m_cancelButton.Text = "Cancel";
			//
			m_OKButton.Location = new Point( 16,  146 );
			m_OKButton.TabIndex = 2;
			
			m_cancelButton.Location = new Point( 95,  146 );
			m_cancelButton.TabIndex = 3;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(240, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Host name or IP address to serve as SSL identity:";
			// 
			// hostComboBox
			// 
			this.hostComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
			this.hostComboBox.FormattingEnabled = true;
			this.hostComboBox.Items.AddRange(new object[] {
            "localhost",
            "127.0.0.1"});
			this.hostComboBox.Location = new System.Drawing.Point(9, 25);
			this.hostComboBox.Name = "hostComboBox";
			this.hostComboBox.Size = new System.Drawing.Size(235, 111);
			this.hostComboBox.TabIndex = 1;
			this.hostComboBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.hostComboBox_MouseClick);
			this.hostComboBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.hostComboBox_MouseDoubleClick);
			// 
			// comboDoubleClickTimer
			// 
			this.comboDoubleClickTimer.Tick += new System.EventHandler(this.comboDoubleClickTimer_Tick);
			// 
			// TestCertHostDialog
			// 
			this.ClientSize = new System.Drawing.Size(260, 182);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.hostComboBox);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_OKButton);
			this.CancelButton = this.m_cancelButton;
			this.AcceptButton = m_OKButton;

			this.Name = "TestCertHostDialog";
			this.Text = "Select Host or IP";
			this.Controls.SetChildIndex(this.hostComboBox, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.m_OKButton, 0);
			this.Controls.SetChildIndex(this.m_cancelButton, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void OKorApplyButton_Click(object sender, EventArgs e)
		{
			// Leaving DialogResult unset keeps the dialog open so the user can enter a name.
			if (hostComboBox.CommonNameSlashHost.Length == 0)
			{
				MessageBox.Show(this, MultiLang.TR.Translate("AkOehw-255", "Please specify certificate's Common Name."), MultiLang.TR.Translate("AkOehg-254", "Input Validation Failed"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else
			{
				DialogResult = DialogResult.OK;
			}
		}
	}
}
