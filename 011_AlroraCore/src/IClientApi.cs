/*
 * Declares a WCF service contract whose one operation selects a channel on a given application
 * server.
 */
using System;
using System.ServiceModel;

namespace Alrora.Core
{
    [ServiceContract]
    public interface IClientApi
    {
        [OperationContract]
        void SetSelectedChannel(Guid channelKey, Guid applicationServerKey);
    }
}
