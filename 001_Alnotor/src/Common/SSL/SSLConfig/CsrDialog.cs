using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alnotor.Common.SSL.SSLConfig
{
	/// <summary>
	/// Asks for the subject (distinguished name), the key size and whether the private key may be
	/// exported, for a new certificate signing request.
	/// </summary>
	public class CsrDialog : Form
	{
		private TextBox dnTextBox;
		private NumericUpDown keySizeUpDown;
		private CheckBox exportableCheckBox;
		private Button okButton;
		private Button cancelButton;

		public CsrDialog()
		{
			Text = "New Certificate Signing Request";
			ClientSize = new Size(460, 150);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			Controls.Add(new Label { Text = "Subject (e.g. CN=www.example.com, O=Company, C=US):", Location = new Point(10, 10), AutoSize = true });
			dnTextBox = new TextBox { Location = new Point(10, 30), Size = new Size(438, 20), Text = "CN=" + Environment.MachineName };
			Controls.Add(new Label { Text = "Key size, x1024 bits:", Location = new Point(10, 63), AutoSize = true });
			keySizeUpDown = new NumericUpDown { Location = new Point(160, 60), Size = new Size(60, 20), Minimum = 1, Maximum = 16, Value = 2 };
			exportableCheckBox = new CheckBox { Text = "Private key can be exported", Location = new Point(10, 90), AutoSize = true, Checked = true };
			okButton = new Button { Text = "OK", Location = new Point(292, 117), Size = new Size(75, 23) };
			cancelButton = new Button { Text = "Cancel", Location = new Point(373, 117), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
			Controls.AddRange(new Control[] { dnTextBox, keySizeUpDown, exportableCheckBox, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;

			okButton.Click += delegate
			{
				if (!DN.Contains("="))
				{
					MessageBox.Show(this, "The subject must look like \"CN=name\".", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				DialogResult = DialogResult.OK;
			};
		}

		public string DN
		{
			get { return dnTextBox.Text.Trim(); }
			set { dnTextBox.Text = value; }
		}

		/// <summary>Key size in units of 1024 bits, 1 to 16.</summary>
		public ushort KeySizeKB
		{
			get { return (ushort)keySizeUpDown.Value; }
			set { keySizeUpDown.Value = value; }
		}

		public bool ExportablePrivateKey
		{
			get { return exportableCheckBox.Checked; }
			set { exportableCheckBox.Checked = value; }
		}
	}
}
