/*
 * Callback contract for invoking a named device method, addressed by execution group, channel and
 * device keys.
 */
using System;
using System.ServiceModel;

namespace Alrora.Share
{
    public interface IProcessClient
    {
        [OperationContract()]
        object InvokeDeviceMethod(Guid executionGroupKey, Guid channelKey, Guid deviceKey, string method, object[] parameters);
    }
}
