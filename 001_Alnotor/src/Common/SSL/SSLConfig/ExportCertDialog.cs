using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alnotor.Common.SSL.SSLConfig
{
	/// <summary>
	/// Asks where to back up a certificate with its private key (a .pfx file) and the password
	/// that protects the file.
	/// </summary>
	public class ExportCertDialog : Form
	{
		public TextBox certPathTextBox;
		private TextBox passwordTextBox;
		private Button browseButton;
		private Button okButton;
		private Button cancelButton;
		private SaveFileDialog saveFileDialog;

		public ExportCertDialog()
		{
			Text = "Export Certificate";
			ClientSize = new Size(460, 130);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			Controls.Add(new Label { Text = "PFX file:", Location = new Point(10, 12), AutoSize = true });
			certPathTextBox = new TextBox { Location = new Point(110, 9), Size = new Size(255, 20) };
			browseButton = new Button { Text = "Browse...", Location = new Point(373, 7), Size = new Size(75, 23) };
			Controls.Add(new Label { Text = "Password:", Location = new Point(10, 45), AutoSize = true });
			passwordTextBox = new TextBox { Location = new Point(110, 42), Size = new Size(255, 20), PasswordChar = '*' };
			okButton = new Button { Text = "OK", Location = new Point(292, 95), Size = new Size(75, 23) };
			cancelButton = new Button { Text = "Cancel", Location = new Point(373, 95), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
			saveFileDialog = new SaveFileDialog { DefaultExt = "pfx", Filter = "Personal Information Exchange (*.pfx)|*.pfx|All files (*.*)|*.*" };
			Controls.AddRange(new Control[] { certPathTextBox, browseButton, passwordTextBox, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;

			browseButton.Click += delegate
			{
				saveFileDialog.FileName = certPathTextBox.Text;
				if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					certPathTextBox.Text = saveFileDialog.FileName;
				}
			};
			okButton.Click += delegate
			{
				// A file path is needed; the password may be empty.
				if (certPathTextBox.Text.Trim().Length == 0)
				{
					MessageBox.Show(this, "Specify the file to export the certificate to.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				DialogResult = DialogResult.OK;
			};
		}

		public string Password
		{
			get { return passwordTextBox.Text; }
			set { passwordTextBox.Text = value; }
		}
	}
}
