using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using Alrora.Share;

namespace Alrora.WcfService
{
    /// <summary>
    /// The callback channels of the worker processes registered with the process service, by execution group.
    /// </summary>
    public class ProcessCallbackManager
    {
        private readonly ConcurrentDictionary<Guid, IProcessClient> _clients = new ConcurrentDictionary<Guid, IProcessClient>();

        public void RegisterProcess(Guid executionGroupKey, OperationContext context)
        {
            _clients[executionGroupKey] = context.GetCallbackChannel<IProcessClient>();
        }

        public void UnregisterClient(Guid executionGroupKey)
        {
            _clients.TryRemove(executionGroupKey, out _);
        }
    }
}
