/*
 * Hosts two certificate store views, a request list on top and a main store list below, as laid
 * out in InitializeComponent. Each view can ask for either list to be reloaded, and the handlers
 * here repopulate that list and focus it. Selection changes in the main list are passed on to the
 * owner as MainCertStoreSelectionChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alnotor.Common.SSL.SSLConfig
{
	public partial class CertMgmtControl : UserControl
	{
		/// <summary>
		/// Raised with this control as the sender each time the main store view reports a new
		/// selection. CertSelectionDialog uses it to update its OK button.
		/// </summary>
		public event EventHandler MainCertStoreSelectionChanged;

		[System.ComponentModel.DefaultValue("X.509 Digital Certificates for Secure (SSL) Access")]
		public string Title
		{
			get { return titleLabel.Text; }
			set { titleLabel.Text = value; }
		}

		public CertMgmtControl()
		{
			InitializeComponent();
		}

		public void ShowPopupMenu(TreeNode node, Point screenMousePos)
		{
		}

		public void ClearErrors()
		{
		}

		public void RefreshGrids()
		{
			mainCertStoreControl.Populate(null);
			csrCertStoreControl.Populate(null);

			FocusMainStorageIfNoCsrs();
		}

		public void FocusMainStorageIfNoCsrs()
		{
			// Focus moves to the main list only when the request list is empty; otherwise focus is
			// left where it is.
			if (csrCertStoreControl.certStoreListView.Items.Count == 0)
				mainCertStoreControl.certStoreListView.Focus();
		}

		/// <summary>
		/// Both child views raise MainStoreViewNeedsRefresh into this handler, so either one can
		/// ask for the main list to be reloaded, passing the hash on to Populate.
		/// </summary>
		private void OnRefreshMainStore(string selectedCertHash)
		{
			mainCertStoreControl.Populate(selectedCertHash);
			mainCertStoreControl.Focus();
		}

		private void OnRefreshRequestStore(string selectedCertHash)
		{
			csrCertStoreControl.Populate(selectedCertHash);
			csrCertStoreControl.Focus();
		}

		private void mainCertStoreControl_SelectedCertChanged(object sender, EventArgs e)
		{
			if (MainCertStoreSelectionChanged != null)
				MainCertStoreSelectionChanged(this, e);
		}
	}
}
