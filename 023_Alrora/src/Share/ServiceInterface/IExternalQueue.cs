/*
 * Service contract for queueing external messages; the internal variant is not exposed as an
 * operation and takes an operation context.
 */
using System.ServiceModel;
using Alrora.Core;
using System.Threading.Tasks;

namespace Alrora.Share.ServiceInterface
{
    [ServiceContract()]
    public interface IExternalQueue
    {
        [OperationContract()]
        Task ExternalQueueMessageAsync(ExternalMessage message);

        Task InternalQueueMessageAsync(ExternalMessage message, OperationContext opContext);
    }
}
