using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace Alnotor.Common.SSL.SSLConfig
{
	/// <summary>
	/// Shows a certificate: the Windows certificate dialog where the runtime has it, else (Mono,
	/// whose X509Certificate2UI is not implemented) a window with the certificate's details.
	/// </summary>
	public static class X509Certificate2UI
	{
		public static void DisplayCertificate(X509Certificate2 certificate, IntPtr hwndParent)
		{
			if (Type.GetType("Mono.Runtime") == null)
			{
				System.Security.Cryptography.X509Certificates.X509Certificate2UI.DisplayCertificate(certificate, hwndParent);
				return;
			}
			using (var form = new Form())
			{
				form.Text = X509CertHelper.GetCNValue(certificate.Subject) ?? certificate.Subject;
				form.Size = new Size(560, 420);
				form.StartPosition = FormStartPosition.CenterParent;
				var text = new TextBox
				{
					Multiline = true,
					ReadOnly = true,
					ScrollBars = ScrollBars.Both,
					WordWrap = false,
					Dock = DockStyle.Fill,
					Font = new Font(FontFamily.GenericMonospace, 9f),
					Text = certificate.ToString(true)
				};
				form.Controls.Add(text);
				form.ShowDialog(Control.FromHandle(hwndParent));
			}
		}
	}
}
