/*
 * Loads PFX files, self-signed certificates and signed replies to pending requests into local
 * machine certificate stores, and fills a certificate list view. CapiCert opens a PFX with machine
 * key flags and imports it unless a certificate with the same thumbprint is already stored. CSR
 * builds a subject string and gets a PKCS#10 request from Utills.GeneratePkcs10. It can store the
 * resulting certificate as a self-signed one, merge a CA-signed reply with its pending key from
 * REQUEST, or issue a renewal request for an existing certificate. IpDropDownItem is an
 * interface/address choice, and MainCertStoreControl shows the MY store with expiry, issuer and
 * SSL binding columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using MultiLang;

namespace Alnotor.Common.SSL.SSLConfig
{
	public class CapiCert : IDisposable
	{
		void IDisposable.Dispose()
		{
		}

		public static object FindCertBy(string storeName, string searchFor, bool bFindValidOnesOnly = true)
		{
			return null;
		}

		/// <summary>
		/// Both branches persist the private key in the machine key set; exportable only adds the
		/// Exportable flag.
		/// </summary>
		public static X509Certificate2 OpenCertFromPfx(string certFilePath, string password, bool exportable)
		{
			X509KeyStorageFlags flags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet;
			if (exportable)
			{
				flags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet;
			}
			return new X509Certificate2(certFilePath, password, flags);
		}

		/// <summary>
		/// Same as the three-argument overload with exportable false, so the key is persisted but
		/// cannot be exported.
		/// </summary>
		public static X509Certificate2 OpenCertFromPfx(string certFilePath, string password)
		{
			return new X509Certificate2(certFilePath, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
		}

		public static X509Certificate2 OpenX509CertFromPfx(string certFilePath, string password)
		{
			return OpenCertFromPfx(certFilePath, password);
		}

		/// <summary>
		/// Returns the copy read back from the store, not the one loaded from the file. A PFX
		/// without a private key is returned as loaded and is never added to any store. If
		/// storeName already holds the same thumbprint, that certificate is returned and nothing is
		/// imported.
		/// </summary>
		public static X509Certificate2 ImportPfxIntoLocalMachineStore(string certFilePath, string password, bool makePrivateKeyExportable, string storeName = "MY")
		{
			X509Certificate2 x509Certificate = OpenCertFromPfx(certFilePath, password, makePrivateKeyExportable);
			if (!x509Certificate.HasPrivateKey)
			{
				return x509Certificate;
			}
			string thumbprint = x509Certificate.Thumbprint;
			X509Certificate2 result;
			using (X509Store x509Store = X509CertHelper.FindCertByHash(storeName, StoreLocation.LocalMachine, out result, thumbprint))
			{
				if (result != null)
				{
					return result;
				}
			}
			X509Store x509Store2 = new X509Store(storeName, StoreLocation.LocalMachine);
			// Mono opens a store read-only unless ReadWrite is asked for; MaxAllowed alone is enough on Windows.
			x509Store2.Open(OpenFlags.MaxAllowed | OpenFlags.ReadWrite);
			x509Store2.Add(x509Certificate);
			X509CertHelper.KeepPrivateKey(x509Certificate);
			x509Store2.Close();
			// Looks up the thumbprint again so the caller gets the stored instance; the empty
			// using block only disposes the store.
			using (X509Store x509Store3 = X509CertHelper.FindCertByHash(storeName, StoreLocation.LocalMachine, out result, thumbprint))
			{
			}
			return result;
		}
	}
	public static class CSR
	{
		public static X509Certificate2 CreateSelfSignedSslCert(string hostOrIP, params string[] subjectItems)
		{
			if (string.IsNullOrEmpty(hostOrIP))
			{
				throw new Exception(TR.Translate("AkOeTg-249", "Host or IP address need to be specified for SSL server certificate."));
			}
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("CN={0}", hostOrIP);
			foreach (string text2 in subjectItems)
			{
				if (!text2.Contains("="))
				{
					string format = TR.Translate("AkOeRA-248", "\"{0}\" is invalid format of the certificate subject element. Must be \"X=Something\".");
					throw new Exception(string.Format(format, text2));
				}
				stringBuilder.AppendFormat(", {0}", text2);
			}
			string dN = stringBuilder.ToString();
			X509Certificate2 csrX;
			// Null types select every key usage, the key is exportable, and size 1 means 1024
			// bits; the request text is discarded and only csrX is used.
			GenerateCSRSelfSigned(null, exportablePrivateKey: true, dN, 1, addPreAndPost: false, out csrX);
			X509Store x509Store = new X509Store("MY", StoreLocation.LocalMachine);
			x509Store.Open(OpenFlags.ReadWrite);
			if (csrX != null)
			{
				// Round-trips through a PFX export so the key is re-imported with MachineKeySet
				// and PersistKeySet before Add; the export relies on the exportable key requested
				// above.
				csrX = new X509Certificate2(csrX.Export(X509ContentType.Pfx), (string)null, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
				x509Store.Add(csrX);
			}
			x509Store.Close();
			return csrX;
		}

		public static string GenerateCSR(CertificateType? certTypes, bool exportablePrivateKey, string DN, ushort keySizeKB, bool addPreAndPost, out X509Certificate2 csrX509)
		{
			return GenerateCSRSelfSigned(certTypes, exportablePrivateKey, DN, keySizeKB, addPreAndPost, out csrX509);
		}

		public static string GenerateCSRSelfSigned(CertificateType? certTypes, bool exportablePrivateKey, string DN, ushort keySizeKB, bool addPreAndPost, out X509Certificate2 csrX509)
		{
			if (string.IsNullOrEmpty(DN))
			{
				throw new ArgumentException(TR.Translate("AmmqZg-491", "Must be non-null and non-empty."), "dn");
			}
			string keyUsage;
			// A null value and the type's default value both mean every certificate type.
			if (!certTypes.HasValue || certTypes.Value.Equals(default(CertificateType)))
			{
				keyUsage = X509CertHelper.GetAllCertTypesString();
			}
			else
			{
				keyUsage = X509CertHelper.GetCertTypesString(certTypes.Value);
			}
			// Size is in units of 1024 bits, so 1..16 maps to 1024..16384 bits; for example, 2
			// becomes 2048.
			if (keySizeKB < 1 || keySizeKB > 16)
			{
				throw new ArgumentException("keySizeKB should have value between 1 and 16", "keySizeKB");
			}
			string pkcs10CertRequest;
			csrX509 = Utills.GeneratePkcs10(DN, keyUsage, (int)(keySizeKB * 1024), exportablePrivateKey, out pkcs10CertRequest);
			if (!addPreAndPost)
			{
				return pkcs10CertRequest;
			}
			return "-----BEGIN NEW CERTIFICATE REQUEST-----\r\n" + pkcs10CertRequest + "-----END NEW CERTIFICATE REQUEST-----";
		}

		/// <summary>
		/// The input is base64, with or without the BEGIN/END CERTIFICATE lines. The signed
		/// certificate is joined with the private key of its pending request (same public key) in
		/// REQUEST, put into MY, and the request is removed.
		/// </summary>
		public static X509Certificate2 MergeX509(string signedCertificateData)
		{
			// Only the header and footer text is removed; Convert.FromBase64String skips the line
			// breaks left behind.
			string base64 = signedCertificateData.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
			byte[] rawData = Convert.FromBase64String(base64);
			X509Certificate2 signedCert = new X509Certificate2(rawData);
			X509Certificate2 pending = null;
			X509Store requestStore = X509CertHelper.GetStore("REQUEST", StoreLocation.LocalMachine, false);
			try
			{
				foreach (X509Certificate2 request in requestStore.Certificates)
				{
					// A request matches when its public key string equals the signed
					// certificate's; the first match is used.
					if (request.GetPublicKeyString() == signedCert.GetPublicKeyString())
					{
						pending = X509CertHelper.WithStoredKey(request);
						break;
					}
				}
				if (pending == null || !pending.HasPrivateKey)
				{
					throw new Exception("The local machine has no pending request for this certificate.");
				}
				// The pending key is cast to RSA, so only RSA requests can be merged here.
				X509Certificate2 merged = X509CertHelper.CopyWithKey(signedCert, (RSA)pending.PrivateKey);
				X509Store myStore = new X509Store("MY", StoreLocation.LocalMachine);
				myStore.Open(OpenFlags.ReadWrite);
				myStore.Add(merged);
				X509CertHelper.KeepPrivateKey(merged);
				myStore.Close();
				// Removal comes after the merged certificate is in MY, so a failure before this
				// point leaves the pending request in place.
				requestStore.Remove(pending);
				return merged;
			}
			finally
			{
				requestStore.Close();
			}
		}

		/// <summary>
		/// A new request (and pending key) with the subject and key size of the certificate
		/// certHash in storeName. The new key is exportable when the old one is.
		/// </summary>
		public static string IssueRenewalCSR(string storeName, string certHash, out X509Certificate2 csrX509)
		{
			X509Certificate2 cert = X509CertHelper.FindCert(storeName, certHash, StoreLocation.LocalMachine);
			if (cert == null)
			{
				throw new Exception(string.Format(TR.Translate("AmmqtA-495", "Certificate with thumbprint {0} was not found.It may have been deleted."), certHash));
			}
			// Integer division rounds down and Math.Max keeps at least 1: 2048 bits gives 2, 3000
			// gives 2, and 512 gives 0, raised to 1.
			ushort keySizeKB = (ushort)Math.Max(1, cert.PublicKey.Key.KeySize / 1024);
			bool exportable = X509CertHelper.IsKeyExportable(X509CertHelper.GetPrivateKeyAsync(cert));
			// Null types request every key usage, the old subject becomes the DN, and true wraps
			// the result in BEGIN/END lines.
			return GenerateCSR(null, exportable, cert.Subject, keySizeKB, true, out csrX509);
		}
	}
	/// <summary>
	/// A drop-down entry pairing a network interface name with one address; a null or empty address
	/// stands for all addresses.
	/// </summary>
	public class IpDropDownItem
	{
		public string NIC { get; set; }

		public string Address { get; set; }

		/// <summary>
		/// Returns IPAddress.Any when no address is set; otherwise IPAddress.Parse throws
		/// FormatException for text that is not an IP address.
		/// </summary>
		public IPAddress IpAddress
		{
			get
			{
				if (!IsAny)
				{
					return IPAddress.Parse(Address);
				}
				return IPAddress.Any;
			}
		}

		public bool IsAny => string.IsNullOrEmpty(Address);

		public IpDropDownItem(string nic, string address = null)
		{
			if (string.IsNullOrEmpty(nic))
			{
				throw new ArgumentNullException("nic");
			}
			NIC = nic;
			Address = address;
		}

		public override string ToString()
		{
			if (!string.IsNullOrEmpty(Address))
			{
				return $"{NIC}: {Address}";
			}
			return NIC;
		}

		/// <summary>
		/// Compares Address only, so items on different NICs with the same address are equal, and
		/// so are two items whose Address is null.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj != null && obj is IpDropDownItem)
			{
				return ((IpDropDownItem)obj).Address == Address;
			}
			return false;
		}
	}
	public class MainCertStoreControl : CertStoreControl
	{
		private IContainer components;

		public MainCertStoreControl()
		{
			InitializeComponent();
			StoreName = "MY";
			addCertMenuItem.Text = addCertTbButton.Text = TR.Translate("AmmprQ-475", "Import Certificate from File");
			refreshTbButton.Text = TR.Translate("AmmprA-474", "Certificates Eligible for SSL");
		}

		/// <summary>
		/// The merge-signed-certificate button and menu item are listed as not applicable in this
		/// view.
		/// </summary>
		protected override void PopulateUnapplicableCommands(List<ToolStripItem> list)
		{
			list.Add(mergeSignedCertTsButton);
			list.Add(mergeCertMenuItem);
		}

		/// <summary>
		/// Inserts the days-to-expire text, issuer CN and expiration date at index 1, then appends
		/// a column of SSL bindings whose hash equals this certificate's. Two bindings on ports 443
		/// and 8443 give "443:X, 8443:X", where X is each usage item's UI name. Every match is also
		/// recorded on the item's CertItemData.
		/// </summary>
		protected override List<string> CreateCellTextItems(ListViewItem item, X509Certificate2 cert, out int? daysToExpire, ICollection<SslConfigItem> sslItems)
		{
			List<string> list = base.CreateCellTextItems(item, cert, out daysToExpire, sslItems);
			// Replaces the value the base call set with one computed from this certificate.
			daysToExpire = X509CertHelper.DaysToExpiration(cert);
			string item2 = X509CertHelper.FormatCertDaysToExpire(daysToExpire);
			list.InsertRange(1, new string[3]
			{
				item2,
				X509CertHelper.GetCNValue(cert.Issuer),
				cert.GetExpirationDateString()
			});
			CertItemData itemData = GetItemData(item);
			StringBuilder stringBuilder = new StringBuilder();
			foreach (SslConfigItem sslItem in sslItems)
			{
				if (!(sslItem.HashString == cert.GetCertHashString()))
				{
					continue;
				}
				string appname = X509CertHelper.GetCNValue(cert.Subject);
				CertUsageItem certUsageItem = new CertUsageItem(sslItem.AppId, sslItem.Address, sslItem.Port, appname);
				itemData.AddUsageItem(certUsageItem);
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append(", ");
				}
				stringBuilder.AppendFormat("{0}:{1}", sslItem.Port, certUsageItem.appUiName);
			}
			string item3 = stringBuilder.ToString();
			list.Add(item3);
			return list;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Alnotor.Common.SSL.SSLConfig.MainCertStoreControl));
			this.SuspendLayout();
			// 
			// smallIconsImageList
			// 
			this.smallIconsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallIconsImageList.ImageStream")));
			this.smallIconsImageList.Images.SetKeyName(0, "CertIcon16.png");
			// 
			// largeIconsImageList
			// 
			this.largeIconsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("largeIconsImageList.ImageStream")));
			this.largeIconsImageList.Images.SetKeyName(0, "CertIcon32.png");
			// 
			// MainCertStoreControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "MainCertStoreControl";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
