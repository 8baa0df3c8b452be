using System;

namespace Alnotor.Common.SSL.SSLConfig
{
	/// <summary>
	/// Intended uses of a certificate, combined as flags; X509CertHelper maps each to its extended key usage OID.
	/// </summary>
	[Flags]
	public enum CertificateType
	{
		ServerCertificate = 1,
		ClientCertificate = 2,
		CodeSigningCertificate = 4,
		EmailCertificate = 8
	}
}
