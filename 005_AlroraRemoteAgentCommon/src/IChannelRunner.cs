/*
 * Declares the operations a channel runner answers: configuration and channel updates, message
 * queueing, a no-op, and method invocation. IChannelRunnerRegistration names this interface as its
 * callback contract, so the service can call these operations on a registered runner.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Alrora.Core;


namespace Alrora.RemoteAgent.Common
{
    public interface IChannelRunner
    {
        [OperationContract]
        Task<UpdateConfigurationResponse> UpdateConfigurationAsync(UpdateConfigurationRequest request);

        [OperationContract]
        Task<UpdateChannelResponse> UpdateChannelAsync(UpdateChannelRequest request);

        [OperationContract]
        Task<QueueMessageResponse> QueueMessageAsync(QueueMessageRequest request);

        /// <summary>
        /// One-way: the caller gets no reply message, so a fault raised by the runner is not
        /// reported back to it.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        Task NoOpAsync();

        [OperationContract]
        InvokeMethodResponse InvokeMethod(InvokeMethodRequest request);

        [OperationContract]
        Task<InvokeMethodResponse> InvokeAsyncMethod(InvokeMethodRequest request);
    }
}
