/*
 * Shared endpoint settings: a named-pipe address reachable only from the same machine, a
 * certificate name, and two default ports.
 */
namespace Alrora.Integrator.Common
{
	public static class RemoteAgentConstants
	{
		public const string NetPipeEndPointAddress = "net.pipe://localhost/AlroraV14/ChannelRunnerRegistrationService.svc";
		public const string RemoteAgentUntrustedServerCertificateName = "RemoteAgentUntrustedServerCertificate";
		public const int DefaultExternalHubPort = 8085;
		public const int DefaultInternalHubPort = 8081;
	}
}
