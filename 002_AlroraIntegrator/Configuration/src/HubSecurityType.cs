namespace Alrora.Integrator.Configuration
{
	/// <summary>
	/// How the Integrator checks the hub's certificate: Default validates the chain, the other two
	/// accept a certificate that does not validate.
	/// </summary>
	public enum HubSecurityType
	{
		Default = 0,
		UnTrusted = 1,
		AcceptUntrustedServerCertificate = 2
	}
}
