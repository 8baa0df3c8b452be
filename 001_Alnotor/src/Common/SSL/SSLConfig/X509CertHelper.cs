using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace Alnotor.Common.SSL.SSLConfig
{
	/// <summary>
	/// Store operations on the machine certificate stores. Stores opened here are closed before
	/// return, except the one FindCert hands back.
	/// </summary>
	public static class X509CertHelper
	{
		#region KeyUsage OIDs
		private static readonly string[] certOIDs = new string[] {
			"1.3.6.1.5.5.7.3.1", // Server Certificate
			"1.3.6.1.5.5.7.3.2", // Client Certificate
			"1.3.6.1.5.5.7.3.3", // Code Signing
			"1.3.6.1.5.5.7.3.4", // Email
			"1.3.6.1.4.1.311.2.1.21", // Individual Code Signing
			"1.3.6.1.4.1.311.2.1.22" // Commercial Code Signing
		};

		/// <summary>
		/// Maps a single type to its entry in certOIDs. Unmapped values give null, so the last two
		/// OIDs are reachable only through GetAllCertTypesString.
		/// </summary>
		internal static string CertTypeToString(CertificateType certType)
		{
			int typeIndex;
			switch (certType)
			{
				default:
					typeIndex = -1;
					break;

				case CertificateType.ServerCertificate:
					typeIndex = 0;
					break;

				case CertificateType.ClientCertificate:
					typeIndex = 1;
					break;

				case CertificateType.CodeSigningCertificate:
					typeIndex = 2;
					break;

				case CertificateType.EmailCertificate:
					typeIndex = 3;
					break;
			}

			return (typeIndex >= 0 && typeIndex < certOIDs.Length) ? certOIDs[typeIndex] : null;
		}

		public static string GetAllCertTypesString()
		{
			StringBuilder result = new StringBuilder();
			foreach (string cert in certOIDs)
			{
				if (result.Length > 0)
					result.Append(',');
				result.Append(cert);
			}
			return result.ToString();
		}

		/// <summary>
		/// certTypes is treated as flags. A member is included only when all of its bits are set in
		/// certTypes.
		/// </summary>
		public static string GetCertTypesString(CertificateType certTypes)
		{
			StringBuilder result = new StringBuilder();
			foreach (CertificateType cert in Enum.GetValues(typeof(CertificateType)))
				if ((int)cert == ((int)certTypes & (int)cert))
				{
					if (result.Length > 0)
						result.Append(',');
					result.Append(CertTypeToString(cert));
				}
			return result.ToString();
		}
		#endregion

		#region Certificate Data

		#region ObnoRel Self-signing certificate
		internal const string obnorelSelfSigningCertCN = "Don't trust. Use for SSL testing only.";
		#endregion

		#region Certificate Import Functions
		/// <summary>
		/// The file is deleted after reading, so the returned bytes are the only remaining copy.
		/// </summary>
		public static byte[] ReadPfxAndRemove(string pfxFilepath)
		{
			byte[] buff;
			using (FileStream stream = new FileStream(pfxFilepath, FileMode.Open))
			{
				buff = new byte[stream.Length];
				stream.Read(buff, 0, (int) stream.Length);
			}
			File.Delete(pfxFilepath);
			return (buff);
		}
		#endregion

		#region Certificate Helpers
		/// <summary>
		/// Any open failure returns null, so callers must handle a null store. OpenFlags.ReadOnly
		/// is zero, so OpenExistingOnly opens read-only and fails rather than creating a missing
		/// store.
		/// </summary>
		public static X509Store GetStore(string storeName, StoreLocation storeScope, bool readOnlyMode)
		{
			X509Store store = new X509Store(storeName, storeScope);
			OpenFlags openMode = readOnlyMode ? OpenFlags.OpenExistingOnly : OpenFlags.ReadWrite;
			try
			{
				store.Open(openMode);
				return store;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Find already imported certificate
		/// </summary>
		/// <param name="storeName">Certificate storage name. Usually "MY"</param>
		/// <param name="storeScope">One of the StoreLocation static constant properties, typically <see cref="StoreLocation.LocalMachine"/>.</param>
		/// <param name="selectedCert">reference to the X509Certificate2 object for this certificate will be set if owner certificate storage object is not disposed. Otherwise this property will be set to null.</param>
		/// <param name="certHash">SHA1 hash or thumpprint of certificate. Reference <see cref="X509Certificate2.GetCertHashString"/> method.</param>
		/// <returns>
		/// Certificate storage object <see cref="X509Store"/> to be disposed:
		/// <list type="bullet">
		/// <item>with possible reference to certificate, the same as <paramref name="selectedCert" /></item>
		/// <item>or <c>null</c> certificate, but storage reference.</item>
		/// </list>
		/// </returns>
		/// <remarks>
		/// Owner certificate storage object must be closed. It will close itself at the end of the using statement. Example:
		/// <example>
		/// <code>
		/// using (var store = X509CertHelper.FindCertByHash("storeName", StoreLocation.LocalMachine, out selectedCert, certHash))
		/// {
		///		// use selectedCert here here
		///		if (selectedCert != null)
		///			DoSomething(selectedCert);
		/// }
		/// </code>
		/// </example>
		/// </remarks>
		public static X509Store FindCertByHash(string storeName, StoreLocation storeScope, out X509Certificate2 selectedCert, string certHash)
		{
			return FindCertByHash(storeName, storeScope, out selectedCert, certHash, true);
		}

        /// <summary>
        /// Find already imported certificate
        /// </summary>
        /// <param name="storeName">Certificate storage name. Usually "MY"</param>
        /// <param name="storeScope">One of the StoreLocation static constant properties, typically <see cref="StoreLocation.LocalMachine"/>.</param>
        /// <param name="selectedCert">reference to the X509Certificate2 object for this certificate will be set if owner certificate storage object is not disposed. Otherwise this property will be set to null.</param>
        /// <param name="certHash">SHA1 hash or thumpprint of certificate. Reference <see cref="X509Certificate2.GetCertHashString"/> method.</param>
        /// <param name="openStoreInReadOnlyMode">The X509Store.Add operation requires read/write access. Other elements require read only.</param>
        /// <returns>
        /// Certificate storage object <see cref="X509Store"/> to be disposed:
        /// <list type="bullet">
        /// <item>with possible reference to certificate, the same as <paramref name="selectedCert" /></item>
        /// <item>or <c>null</c> certificate, but storage reference.</item>
        /// </list>
        /// </returns>
        /// <remarks>
        /// Owner certificate storage object must be closed. It will close itself at the end of the using statement. Example:
        /// <example>
        /// <code>
        /// using (var store = X509CertHelper.FindCertByHash("storeName", StoreLocation.LocalMachine, out selectedCert, certHash))
        /// {
        ///		// use selectedCert here here
        ///		if (selectedCert != null)
        ///			DoSomething(selectedCert);
        /// }
        /// </code>
        /// </example>
        /// </remarks>
        public static X509Store FindCertByHash(string storeName, StoreLocation storeScope, out X509Certificate2 selectedCert, string certHash, bool openStoreInReadOnlyMode)
		{
			return FindCert(storeName, storeScope, X509FindType.FindByThumbprint, certHash, openStoreInReadOnlyMode, out selectedCert);
		}

		/// <summary>
		/// The certificate with the private key. Mono hands the key to BoringSSL as DER with the leading zero bytes
		/// that RSAParameters pad D, DP, DQ and InverseQ with; BoringSSL refuses such integers (about one key in
		/// forty) and the certificate is left without its key. Under Mono the key goes with those bytes trimmed.
		/// </summary>
		internal static X509Certificate2 CopyWithKey(X509Certificate2 cert, RSA key)
		{
			return cert.CopyWithPrivateKey(Type.GetType("Mono.Runtime") == null ? key : new TrimmedRsa(key.ExportParameters(true)));
		}

		private sealed class TrimmedRsa : RSA
		{
			private RSAParameters parameters;

			internal TrimmedRsa(RSAParameters parameters)
			{
				this.parameters = parameters;
			}

			private static byte[] Trim(byte[] value)
			{
				if (value == null)
					return null;
				int i = 0;
				while (i < value.Length - 1 && value[i] == 0)
					i++;
				return value.Skip(i).ToArray();
			}

			public override RSAParameters ExportParameters(bool includePrivateParameters)
			{
				var p = new RSAParameters { Modulus = Trim(parameters.Modulus), Exponent = Trim(parameters.Exponent) };
				if (includePrivateParameters)
				{
					p.D = Trim(parameters.D); p.P = Trim(parameters.P); p.Q = Trim(parameters.Q);
					p.DP = Trim(parameters.DP); p.DQ = Trim(parameters.DQ); p.InverseQ = Trim(parameters.InverseQ);
				}
				return p;
			}

			public override void ImportParameters(RSAParameters parameters)
			{
				this.parameters = parameters;
			}
		}

		/// <summary>
		/// Find and return loaded certificate by certificate hash (famous thumbprint).The certificate open flag must be at least ReadOnly.
		/// </summary>
		/// <param name="storeName">Certificate storage name. Usually "MY"</param>
		/// <param name="certHash">SHA1 hash of certificate looking for. It is a certificate Thumbprint</param>
		/// <param name="storeScope">One of the StoreLocation static fields, typically StoreLocation.LocalMachine</param>
		/// <returns>Found certificate or null if not found</returns>
		public static X509Certificate2 FindCert(string storeName, string certHash, StoreLocation storeScope = StoreLocation.LocalMachine)
		{
			return FindCert(storeName, storeScope, X509FindType.FindByThumbprint, certHash);
		}

		public static X509Certificate2 FindCert(string storeName, StoreLocation storeScope, X509FindType searchBy, string searchString)
		{
			X509Certificate2 cert;
			// This passes true, so the store opens read-only. The store is closed before the
			// certificate is returned.
			using (FindCert(storeName, storeScope, searchBy, searchString, true, out cert))
			{
				return cert;
			}
		}


		/// <summary>
		/// Find and return loaded certificate by certificate hash (famous thumbprint) if the certificate is loaded.1
		/// </summary>
		/// <param name="storeName">Certificate storage name. Usually "MY"</param>
		/// <param name="storeScope">One of the StoreLocation static fields, typically StoreLocation.LocalMachine</param>
		/// <param name="searchBy">Field in the certificate to search in. UI presents CertHash field only</param>
		/// <param name="searchString">Field value to compare with certificate data</param>
		/// <param name="openStoreInReadOnlyMode">The X509Store.Add operation requires read/write access. Other elements require read only.</param>
		/// <param name="selectedCert">(out parameter) if certificate with such hash is loaded, property is assigned to selected loaded certificate. Otherwise it is assigned to null.</param>
		/// <returns>Certificate Store object. If certificate is found, then disposing of this object will dispose found certificate. If certificate is not found, then store is closed.</returns>
		public static X509Store FindCert(string storeName, StoreLocation storeScope, X509FindType searchBy, string searchString, bool openStoreInReadOnlyMode, out X509Certificate2 selectedCert)
		{
			selectedCert = null;

			// An empty search opens nothing and returns a null store; a using block over null is
			// legal.
			if (string.IsNullOrEmpty(searchString))
			{
				return null;
			}

			X509Store store = GetStore(storeName, storeScope, openStoreInReadOnlyMode);

			// store may be null here; FindCertInStore then returns null.
			selectedCert = FindCertInStore(store, searchBy, searchString);
			// When nothing matches, the store is closed and null is returned. A non-null store
			// therefore always comes with a non-null certificate.
			if (selectedCert == null)
			{
				if (store != null)
				{
					store.Close();
					store = null;
				}
			}

			return store;
		}


		private static X509Certificate2 FindCertInStore(X509Store store, X509FindType searchBy, string searchString)
		{
			if (store == null) return null;

			// validOnly is false, so expired or untrusted certificates match too. When several
			// match, the first is taken.
			X509Certificate2Collection specCertCollection = store.Certificates.Find(searchBy, searchString, false);
			X509Certificate2 result = null;
			if (specCertCollection != null && specCertCollection.Count > 0)
			{
				result = WithStoredKey(specCertCollection[0]);
			}
			return result;
		}

		/// <summary>
		/// Mono's machine stores keep only the certificate, not its private key. After adding a
		/// certificate with a key there, this keeps the key in a machine key container named by
		/// the thumbprint. Windows stores keep the key themselves.
		/// </summary>
		internal static void KeepPrivateKey(X509Certificate2 cert)
		{
			if (Type.GetType("Mono.Runtime") == null || !cert.HasPrivateKey)
				return;
			var key = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = cert.Thumbprint, Flags = CspProviderFlags.UseMachineKeyStore });
			// Under Mono, PersistKeyInCsp saves the key the object holds at that moment: import first.
			key.ImportParameters(((RSA)cert.PrivateKey).ExportParameters(true));
			key.PersistKeyInCsp = true;
		}

		/// <summary>
		/// A certificate read from a Mono store gets back the private key KeepPrivateKey kept
		/// for it; any other certificate is returned as it is.
		/// </summary>
		internal static X509Certificate2 WithStoredKey(X509Certificate2 cert)
		{
			if (Type.GetType("Mono.Runtime") == null || cert.HasPrivateKey)
				return cert;
			try
			{
				var key = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = cert.Thumbprint, Flags = CspProviderFlags.UseMachineKeyStore | CspProviderFlags.UseExistingKey });
				return CopyWithKey(cert, key);
			}
			catch (CryptographicException)
			{
				return cert;
			}
		}

		/// <summary>
		/// Find and return loaded certificate by certificate hash (famous thumbprint).The certificate open flag must be at least ReadOnly.
		/// </summary>
		/// <param name="storeName">Certificate storage name. Usually "MY"</param>
		/// <param name="storeScope">One of the StoreLocation static fields, typically StoreLocation.LocalMachine</param>
		/// <param name="searchBy">Field in the certificate to search in. UI presents CertHash field only</param>
		/// <param name="searchString">Field value to compare with certificate data</param>
		/// <returns>X509Certificate2Collection of certificates found, or null if none were found</returns>
		public static X509Certificate2Collection FindCertificates(string storeName, StoreLocation storeScope, X509FindType searchBy, string searchString)
		{
			if (string.IsNullOrEmpty(searchString))
			{
				return null;
			}

			// The collection is read before the store closes in finally.
			X509Store store = GetStore(storeName, storeScope, true);
			if (store == null)
			{
				return null;
			}

			try
			{
				X509Certificate2Collection specCertCollection = store.Certificates.Find(searchBy, searchString, false);
				return specCertCollection;
			}
			finally
			{
				if (store != null)
					store.Close();
			}
		}
		#endregion

		#region Certificate Tests
		/// <summary>
		/// Test if certified private key is exportable
		/// </summary>
		/// <param name="storeName">Certificate storage name. Usually "MY"</param>
		/// <param name="storeScope">One of the StoreLocation static fields, typically StoreLocation.LocalMachine</param>
		/// <param name="certHash">SHA1 hash of certificate</param>
		/// <returns>Is private key exportable</returns>
		public static bool IsKeyExportable(string storeName, StoreLocation storeScope, string certHash)
		{
			X509Certificate2 cert;
			using (FindCertByHash(storeName, storeScope, out cert, certHash))
			{
				if (cert == null) return false;
				return IsKeyExportable(GetPrivateKeyAsync(cert));
			}
		}
		#endregion

		#region Cert Ops & Mgmt

		/// <summary>
		/// Get private key from the certificate in a separate thread with a limited timeout. If timeout is passed, then the thread is terminated.
		/// </summary>
		/// <param name="timeoutMillisec">Timeout to wait for the operation</param>
		public static RSACryptoServiceProvider GetPrivateKeyAsync(X509Certificate2 cert, int timeoutMillisec = 100)
		{
			// The key is read on another thread so that a read which hangs can be abandoned.
			// Returns null on timeout (default 100 ms), on any exception, or when the key is not
			// an RSACryptoServiceProvider.
			AsymmetricAlgorithm pkey = null;
			ManualResetEvent entered = new ManualResetEvent(false);
			ManualResetEvent done = new ManualResetEvent(false);

			Thread thr = new Thread(() =>
			{
				cert.PublicKey.ToString();
				entered.Set();

				try
				{
					pkey = cert.PrivateKey;
				}
				catch (Exception)
				{
					// ignore pkey exception
				}

				done.Set();
			});

			// As a background thread, it cannot keep the process alive if it is still stuck.
			thr.IsBackground = true;
			thr.Name = MultiLang.TR.Translate("AkOeVQ-251", "Private key getter");
			thr.Start();
			// Waiting for entered ensures the thread is running before the timeout starts
			// counting.
			entered.WaitOne(); // wait for the thread to start, so that property access hangup could be stopped (aborted) if necessary.

			if (!done.WaitOne(timeoutMillisec, false))
			{
				thr.Abort();
				return null;
			}

			return pkey as RSACryptoServiceProvider;
		}

		/// <summary>
		/// Test that private key can be exported
		/// </summary>
		public static bool IsKeyExportable(RSACryptoServiceProvider privateKey)
		{
			// A missing key or missing container info counts as not exportable.
			return (privateKey != null && privateKey.CspKeyContainerInfo != null && privateKey.CspKeyContainerInfo.Exportable);

		}

		/// <summary>
		/// Export certificate as a data array
		/// </summary>
		/// <param name="storeName">Certificate storage name. Usually "MY"</param>
		/// <param name="storeScope">One of the StoreLocation static fields, typically StoreLocation.LocalMachine</param>
		/// <param name="certHash">SHA1 hash of certificate</param>
		/// <param name="filePath">File path of exported file</param>
		/// <param name="exportType">Type of content to export</param>
		/// <param name="password">password for PFX file</param>
		public static void ExportCertToFile(string storeName, StoreLocation storeScope, string certHash, string filePath, X509ContentType exportType, string password)
		{
			X509Certificate2 cert;
			byte[] data;

			// Unknown hash: nothing is exported and no file is created. A null password is passed
			// through for a PFX without one.
			using (FindCertByHash(storeName, storeScope, out cert, certHash))
			{
				if (cert == null) return;
				data = cert.Export(exportType, password);
			}

			using (var file = System.IO.File.Create(filePath))
			{
				file.Write(data, 0, data.Length);
			}
		}

		/// <summary>
		/// Import certificate as non-exportable
		/// </summary>
		public static bool ReimportCertToLocalMachineStoreFromFileAsNonExportable(string pfxFilePath, string password)
		{
			// A missing file returns false without touching the store. The existing MY copy is
			// removed before the non-exportable import, so if the import returns null, the
			// certificate is already gone and false is returned.
			if (!System.IO.File.Exists(pfxFilePath)) return (false);
			X509Certificate2 cert = CapiCert.OpenX509CertFromPfx(pfxFilePath, password);
            DeleteCertificate("MY", StoreLocation.LocalMachine, cert);
            cert = CapiCert.ImportPfxIntoLocalMachineStore(pfxFilePath, password, false, "MY");
            return (cert != null);
		}

        /// <summary>
        /// Remove certificate from store
        /// </summary>
        /// <param name="storeName">Certificate storage name. Usually "MY"</param>
        /// <param name="storeScope">One of the StoreLocation static fields, typically StoreLocation.LocalMachine</param>
        /// <param name="x509">Certificate instance to delete</param>
        public static void DeleteCertificate(string storeName, StoreLocation storeScope, X509Certificate2 x509)
        {
            X509Store store = GetStore(storeName, storeScope, false);
            try
            {
                if (store != null) store.Remove(x509);
            }
            finally
            {
                if (store != null) store.Close();
            }
        }

		/// <summary>
		/// Remove certificate from store
		/// </summary>
		/// <param name="storeName">Certificate storage name. Usually "MY"</param>
		/// <param name="storeScope">One of the StoreLocation static fields, typically StoreLocation.LocalMachine</param>
		/// <param name="certHash">SHA1 hash of certificate</param>
		public static void DeleteCertificate(string storeName, StoreLocation storeScope, string certHash)
		{
			// An unopenable store or an unknown hash makes this a no-op.
			X509Store store = GetStore(storeName, storeScope, false);
			try
			{
				X509Certificate2 specCert = FindCertInStore(store, X509FindType.FindByThumbprint, certHash);
				if (specCert != null)
				{
					store.Remove(specCert);
				}
			}
			finally
			{
				if (store != null) store.Close();
			}
		}

		/// <summary>
		/// Get all all certificates in the store and return their hashes in list
		/// </summary>
		/// <param name="storeName">Certificate storage name. Usually "MY"</param>
		/// <param name="storeScope">One of the StoreLocation static fields, typically <see cref="StoreLocation.LocalMachine"/></param>
		public static List<string> GetAllStoreCertHashes(string storeName, StoreLocation storeScope)
		{
			// Returns an empty list when the store cannot be opened.
			List<string> certs = new List<string>();

			X509Store store = GetStore(storeName, storeScope, true);
			if (store != null)
			{
				try
				{
					X509Certificate2Enumerator certEnum = store.Certificates.GetEnumerator();
					while (certEnum.MoveNext())
					{
						X509Certificate2 myCert = certEnum.Current;
						certs.Add(myCert.GetCertHashString());
					}
				}
				finally
				{
					if (store != null) store.Close();
				}
			}

			return certs;
		}

		/// <summary>
		/// existingCertHashes is meant to be a snapshot from GetAllStoreCertHashes taken before a
		/// certificate is added. Both sides come from GetCertHashString, so the case-sensitive
		/// Contains compares like with like. Returns null when nothing is new.
		/// </summary>
		public static X509Certificate2 GetFirstNewCert(string storeName, StoreLocation storeScope, List<string> existingCertHashes)
		{
			X509Store store = GetStore(storeName, storeScope, true);
			try
			{
				X509Certificate2Enumerator certEnum = store.Certificates.GetEnumerator();
				while (certEnum.MoveNext())
				{
					X509Certificate2 myCert = certEnum.Current;
					if (!existingCertHashes.Contains(myCert.GetCertHashString()))
						return myCert;
				}
			}
			finally
			{
				if (store != null) store.Close();
			}

			return null;
		}
		#endregion
		#endregion
		#region SSL Certificates
		/// <param name="hostOrIP"></param>
		/// <param name="subjectItems">Custom subject fields other then CN</param>
		public static X509Certificate2 CreateSelfSignedSslCert(string hostOrIP, params string[] subjectItems)
		{
			// An empty host is rejected, and each extra item must contain '='. Example:
			// "localhost" with "O=Test" gives "CN=localhost, O=Test".
			if (string.IsNullOrEmpty(hostOrIP))
				throw new Exception(MultiLang.TR.Translate("AkOeTg-249", "Host or IP address need to be specified for SSL server certificate."));

			StringBuilder subjectBld = new StringBuilder();

			subjectBld.AppendFormat("CN={0}", hostOrIP);
			for (int i = 0; i < subjectItems.Length; i++)
			{
				string subjItem = subjectItems[i];
				if (!subjItem.Contains("="))
					throw new Exception(string.Format(MultiLang.TR.Translate("AkOeRA-248", "\"{0}\" is invalid format of the certificate subject element. Must be \"X=Something\"."), subjItem));

				subjectBld.AppendFormat(", {0}", subjItem);
			}
			string subject = subjectBld.ToString();

			X509Certificate2 selfSigningCert = FindTempSigningCert();
			// Only a root that already existed is deleted and recreated when signing fails. A root
			// created just now lets the error propagate.
			bool isPredefinedCert = (selfSigningCert != null);
			if (selfSigningCert == null)
				selfSigningCert = GetObnoRelTempSigningCert();

			string signHash = selfSigningCert.GetCertHashString();

			X509Certificate2 serverCert;
			try
			{
				serverCert = CreateSelfSignedCert(signHash, "MY", StoreLocation.LocalMachine, subject);
			}
			catch
			{
				// If SslServerCert Signing Cert is somehow invalid, we want to regenerate it.
				if (!isPredefinedCert)
					throw;

				// Removing the old root makes GetObnoRelTempSigningCert create a fresh one
				// instead of finding the same one again.
				DeleteCertificate("ROOT", StoreLocation.LocalMachine, signHash);

				selfSigningCert = GetObnoRelTempSigningCert();

				signHash = selfSigningCert.GetCertHashString();
				serverCert = CreateSelfSignedCert(signHash, "MY", StoreLocation.LocalMachine, subject);
			}

			return serverCert;
		}

		/// <param name="signingCertHash">Signing certificate's hash. If null or empty, the resulting certificate can be used to sign</param>
		/// <param name="storeName">"ROOT" or "MY"</param>
		/// <param name="storeScope">One of the StoreLocation static fields, typically StoreLocation.LocalMachine</param>
		/// <param name="DN">Subject Distinguished Name (DN)</param>
		/// <returns>Newly created certificate</returns>
		public static X509Certificate2 CreateSelfSignedCert(string signingCertHash, string storeName, StoreLocation storeScope, string DN)
		{
			if (string.IsNullOrEmpty(DN))
				throw new ArgumentNullException("DN", MultiLang.TR.Translate("AkOeOA-247", "Certificate subject must be specified."));

			if (storeName != "MY" && storeName != "ROOT")
				throw new ArgumentException("storeName", MultiLang.TR.Translate("AkOeLA-246", "Only MY and ROOT stores are supported"));

			X509Certificate2 myReqcert = null;
			// The argument false keeps the request's private key, which is the key of the
			// resulting certificate.
			string csr = CSR.GenerateCSR(
				null,
				true, // Signing Cert
				DN,
				1, //Deflt 1 year signing cert validitiy period
				false, // Do NOT delete Private Keys.
				out myReqcert);

			X509Certificate2 selfSignedCert;

			try
			{
				string x509out;

				// With no signing hash, the request signs itself using its own hash from the
				// REQUEST store. Otherwise the root found in ROOT by signingCertHash signs it.
				// Both pass 365 * 100 = 36500.
				if (string.IsNullOrEmpty(signingCertHash))
				{
					var outputCert = "";
					x509out = Signer.Sign(csr, 365 * 100, myReqcert.GetCertHash(), "REQUEST", out outputCert);
				}
				else
				{
					var outputCert = "";
					x509out = Signer.Sign(csr, 365 * 100, signingCertHash, "ROOT", out outputCert);
				}

				selfSignedCert = CSR.MergeX509(x509out);
			}
			catch
			{
				// A failed signing leaves no pending request behind in REQUEST.
				DeleteCertificate("REQUEST", storeScope, myReqcert.GetCertHashString());
				throw;
			}

			// Root case: the new certificate sits in MY. It is exported to a passwordless temp
			// PFX, imported into ROOT as exportable, then removed from MY, so it ends up only in
			// ROOT. On failure it is removed from storeName and the error is rethrown.
			if (string.IsNullOrEmpty(signingCertHash))
			{
				string tempFile = null;
				try
				{
					tempFile = Path.Combine(Path.GetTempPath(), "selfsigned.pfx");
					// An empty password rather than none: Mono cannot read back a PFX exported with a null one.
					ExportCertToFile("MY", storeScope, selfSignedCert.GetCertHashString(), tempFile, X509ContentType.Pfx, "");
					CapiCert.ImportPfxIntoLocalMachineStore(tempFile, "", true, "ROOT");
					DeleteCertificate("MY", storeScope, selfSignedCert.GetCertHashString());
				}
				catch
				{
					DeleteCertificate(storeName, storeScope, selfSignedCert.GetCertHashString());
					throw;
				}
				finally
				{
					// Make sure to delete temp file no matter what.
					if (File.Exists(tempFile))
						File.Delete(tempFile);
				}
			}

			return selfSignedCert;
		}

		public static X509Certificate2 GetObnoRelTempSigningCert()
		{
			X509Certificate2 existingCert = FindTempSigningCert();
			return (existingCert != null) ? existingCert : CreateObnoRelSelfSigningCert();
		}

		/// <summary>
		/// Find the ObnoRel temporary root certificate.
		/// </summary>
		/// <returns>The corresponding certificate or null if cert does not exist.</returns>
		private static X509Certificate2 FindTempSigningCert()
		{
			// Subject-name search finds the temporary root in the machine ROOT store.
			return FindCert("ROOT", StoreLocation.LocalMachine, X509FindType.FindBySubjectName, obnorelSelfSigningCertCN);
		}

		/// <summary>
		/// Create the temporary root signing certificate with CN='Don't trust. Use for SSL testing only.'.
		/// </summary>
		private static X509Certificate2 CreateObnoRelSelfSigningCert()
		{
			string dn = string.Format("CN={0}, Description=Temporary signing certificate for making test SSL certificates.", obnorelSelfSigningCertCN);
			return CreateSelfSignedCert(null, "ROOT", StoreLocation.LocalMachine, dn);
		}

		/// <summary>
		/// Extract only "CN" value from Certificate Subject string
		/// </summary>
		/// <param name="subj">Certificate Subject</param>
		/// <returns>CN value</returns>
		public static string GetCNValue(string subj)
		{
			return GetSubjectPartValue(subj, "CN");
		}

		/// <summary>
		/// Splits on ',' and then '=', so only simple pairs parse. A value containing ',' or '=' is
		/// cut or skipped. The label match is case-sensitive and the first match wins. Example:
		/// "CN=localhost, O=Test" with "O" gives "Test". The temporary root CN contains neither
		/// character, so it parses whole.
		/// </summary>
		public static string GetSubjectPartValue(string subj, string partName)
		{
			if (string.IsNullOrEmpty(subj) || string.IsNullOrEmpty(partName))
				return (null);

			foreach (var part in subj.Split(','))
			{
				var final = part.Trim().Split('=');
				if (final.Length != 2) continue;
				var label = final[0];
				if (label != partName) continue;
				return (final[1]);
			}

			return (null);
		}

		/// <summary>
		/// Return any Self-signed cert that is itured to the specified host. Certificate's Issuer must be "Don't trust. Use for SSL testing only."
		/// </summary>
		/// <param name="CN"></param>
		public static X509Certificate2 FindSelfSignedCertByCN(string CN)
		{
			// The search can return subjects that merely contain CN, so below the exact CN is
			// rechecked and the issuer must be the temporary root.
			X509CertificateCollection certs = FindCertificates("MY", StoreLocation.LocalMachine, X509FindType.FindBySubjectName, CN);
			if (certs == null)
				return (null);

			foreach (X509Certificate2 cert in certs)
			{
				if (GetCNValue(cert.Subject) != CN)
					continue;

				if (GetCNValue(cert.Issuer) == obnorelSelfSigningCertCN)
					return (cert);
			}

			return (null);
		}

		/// <summary>
		/// One shared hasher; hash algorithm instances are not thread-safe, hence the lock.
		/// </summary>
		private static SHA1Managed sha1 = new SHA1Managed();

		/// <summary>
		/// Hash only public key. This is not for verification of target host identity, but for grouping of certificates. Perticulary used
		/// for grouping of auto-generated self-signed certificates.
		/// </summary>
		public static string GetCertPublicKeyHash(X509Certificate2 cert)
		{
			byte[] hashbuf;

			lock (sha1) hashbuf = sha1.ComputeHash(cert.PublicKey.EncodedKeyValue.RawData);

			StringBuilder hash = new StringBuilder();

			// "{0:X}" does not pad bytes, so 0x0A becomes "A" and 0xAB becomes "AB". Compare only
			// with values produced here.
			foreach (var x in hashbuf)
				hash.AppendFormat("{0:X}", x);

			return (hash.ToString());
		}

		/// <summary>
		/// Return count of days left before certificate expiration. 
		/// </summary>
		public static int? DaysToExpiration(X509Certificate2 cert)
		{
			// Returns null before NotBefore. Otherwise whole days are truncated toward zero and go
			// negative after expiry; 10.7 days left gives 10.
			if (cert.NotBefore > DateTime.Now)
				return (null);

			int daysLeft = (int)(cert.NotAfter - DateTime.Today).TotalDays;
			return (daysLeft);
		}

		/// <summary>
		/// Formats the number of days left until expiration
		/// </summary>
		public static string FormatCertDaysToExpire(int? daysToExpire)
		{
			// Null means "Didn't start", a negative count means "Expired!", and anything else is
			// the number as text.
			return !daysToExpire.HasValue ? MultiLang.TR.Translate("AkOeCw-245", "Didn't start") : (daysToExpire < 0 ? MultiLang.TR.Translate("AkOeCQ-244", "Expired!") : daysToExpire.Value.ToString());
		}

		#endregion
	}
}
