/*
 * Lists the two client kinds: a management UI and a hub UI.
 */
namespace Alrora.RemoteAgent.Common
{
    public enum ClientTypes
    {
        ManagementUI,
        HubUI,
    }
}
