using System;
using System.Windows.Forms;
using Alnotor.Common.SSL.SSLConfig;

namespace Alnotor.CertManager
{
    /// <summary>
    /// Start of the certificate manager (part 001 has no Main of its own): shows CertSelectionDialog,
    /// whose CertMgmtControl lists the machine's MY and REQUEST stores. On OK it prints the store and
    /// the thumbprint of the chosen certificate.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            using (var dialog = new CertSelectionDialog())
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return 1;
                Console.WriteLine(dialog.CertificateStore + " " + dialog.SelectedCertificateHash);
                return 0;
            }
        }
    }
}
