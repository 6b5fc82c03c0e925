/*
 * Parameterless request type with no fields, so it carries no filter criteria.
 */
namespace Alrora.RemoteAgent.Common
{
    public class FindPendingRemoteAgentRequest
    {
        public FindPendingRemoteAgentRequest() { }
    }
}
