/*
 * Empty configuration data contract, serialized with object references preserved; everything else
 * comes from NotifyBase.
 */
using System.Runtime.Serialization;
using Alrora.Core;
using Nito.AsyncEx;

namespace Alrora.Device.RemoteAgentConnector
{
    [DataContract(IsReference = true)]
    public class RemoteAgentInboundConnectorDeviceConfiguration : NotifyBase
    {
    }
}
