/*
 * WCF duplex contract where a process registers or unregisters its execution group key and the
 * service calls back through IProcessClient.
 */
using System;
using System.ServiceModel;

namespace Alrora.Share
{
    [ServiceContract(CallbackContract = typeof(IProcessClient))]
    public interface IProcessService
    {
        [OperationContract()]
        void Register(Guid executionGroupKey);

        [OperationContract()]
        void Unregister(Guid executionGroupKey);
    }
}
