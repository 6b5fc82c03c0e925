/*
 * Shares a named-pipe endpoint address, reachable only from the same machine, and a certificate
 * name.
 */
namespace Alrora.RemoteAgent.Common
{
    public static class RemoteAgentConstants
    {
        public const string NetPipeEndPointAddress = "net.pipe://localhost/AlroraV14/ChannelRunnerRegistrationService.svc";

        public const string RemoteAgentUntrustedServerCertificateName = "RemoteAgentUntrustedServerCertificate";

    }
}
