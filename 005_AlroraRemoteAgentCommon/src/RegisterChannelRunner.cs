/*
 * Paired request and response types with no members, so neither carries any data.
 */
namespace Alrora.RemoteAgent.Common
{
    public class RegisterChannelRunnerRequest
    {
        public RegisterChannelRunnerRequest() { }
    }

    public class RegisterChannelRunnerResponse
    {
        public RegisterChannelRunnerResponse() { }
    }
}
