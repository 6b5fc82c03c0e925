/*
 * Lists two update outcomes: success, or failure on a row-version mismatch.
 */
namespace Alrora.RemoteAgent.Common
{
    public enum UpdateRemoteAgentResponseType
    {
        UpdateSuccessful,
        UpdateFailedRowversionMismatch
    }
}
