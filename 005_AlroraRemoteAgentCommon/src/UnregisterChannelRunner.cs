/*
 * Paired request and response types with no members, so neither carries any data.
 */
namespace Alrora.RemoteAgent.Common
{
    public class UnregisterChannelRunnerRequest
    {
        public UnregisterChannelRunnerRequest() { }
    }

    public class UnregisterChannelRunnerResponse
    {
        public UnregisterChannelRunnerResponse() { }
    }
}
