/*
 * Modal dialog that wraps a CertMgmtControl. Both lists are filled in the constructor, and the
 * Next button is enabled only while the main list has a selected hash. After ShowDialog, the
 * caller reads SelectedCertificateHash and CertificateStore.
 */
using System.Windows.Forms;
using System;
namespace Alnotor.Common.SSL.SSLConfig
{
	public partial class CertSelectionDialog : Form
	{
		public string CertificateStore
		{
			get
			{
				return certMgmtControl.mainCertStoreControl.StoreName;
			}
		}

		public string SelectedCertificateHash
		{
			get
			{
				return certMgmtControl.mainCertStoreControl.SelectedCertHash;
			}

			set
			{
				certMgmtControl.mainCertStoreControl.SelectedCertHash = value;
			}
		}

		public CertSelectionDialog()
		{
			//
			// Обязательный для конструктора вызов
			//
			InitializeComponent();

			// Load the appropriate list view with certificates 
			certMgmtControl.RefreshGrids();
		}

		private void CertSelectionDialog_Load(object sender, EventArgs e)
		{
			certMgmtControl.FocusMainStorageIfNoCsrs();

			UpdateOkButton();
		}

		private void certMgmtControl_MainCertStoreSelectionChanged(object sender, EventArgs e)
		{
			UpdateOkButton();
		}

		private void UpdateOkButton()
		{
			// Called on Load and on each main-list selection change, so a null or empty hash keeps
			// Next disabled.
			m_OKButton.Enabled = !string.IsNullOrEmpty(certMgmtControl.mainCertStoreControl.SelectedCertHash);
		}

		private void OKorApplyButton_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a modal form closes it, and ShowDialog then returns OK.
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}
	}
}
