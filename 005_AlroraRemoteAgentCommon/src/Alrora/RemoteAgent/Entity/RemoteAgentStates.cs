/*
 * Enumerates four remote agent states; Awaiting_Connection is the default zero value.
 */
namespace Alrora.RemoteAgent.Entity
{
    public enum RemoteAgentStates
    {
        Awaiting_Connection,
        Awaiting_Authorization,
        Authorized,
        Token_Changed
    }
}
