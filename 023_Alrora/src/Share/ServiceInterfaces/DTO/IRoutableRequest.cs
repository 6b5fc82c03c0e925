/*
 * Routing target of a request: host machine and port plus application server, execution group and
 * channel group keys.
 */
using System;
using System.ServiceModel.Channels;
using Alrora.Core;

namespace Alrora.Share.ServiceInterfaces.DTO
{
    public interface IRoutableRequest
    {
        string MachineName { get; set; }

        Int32 Port { get; set; }

        Guid ApplicationServerKey { get; set; }

        Guid ExecutionGroupKey { get; set; }

        Guid ChannelGroupKey { get; set; }
    }
}
