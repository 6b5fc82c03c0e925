using System.ServiceModel;
using Alrora.Core;
using Alrora.Queue.Entity;
using Alrora.Share.Entity;

namespace Alrora.Share
{
    /// <summary>
    /// interface Routing Service MM interface to execute routed orders
    /// </summary>
    [ServiceContract]
    public interface IRoutingService : IChannelManager
    {
        /// <summary>
        /// Restarts the app server.
        /// </summary>
        /// <param name="request">The request.</param>
        [OperationContract]
        RestartAppServerResponse RestartAppServer(RestartAppServerRequest request);

        /// <summary>
        /// Reconfigures the app server.
        /// </summary>
        /// <param name="request">The request.</param>
        [OperationContract]
        ReconfigureAppServerResponse ReconfigureAppServer(ReconfigureAppServerRequest request);

        /// <summary>
        /// Restarts the execution group.
        /// </summary>
        /// <param name="request">The request.</param>
        [OperationContract]
        RestartExecutionGroupResponse RestartExecutionGroup(RestartExecutionGroupRequest request);
    }
}
