/*
 * Callback contract of the IChannelRunnerRegistration duplex service, through which the service
 * calls the connected party to save channels, queue messages or invoke methods.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Alrora.Core;

namespace Alrora.Integrator.Common
{
	public interface IChannelRunner
	{
		[OperationContract]
		Task<SaveChannelResponse> SaveChannelToRemoteAsync(SaveChannelRequest request);

		/// <summary>
		/// Queues a message on the remote side.
		/// </summary>
		[OperationContract]
		Task<QueueMessageResponse> QueueMessageToRemoteAsync(QueueMessageRequest request);

		/// <summary>
		/// NoOp.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		Task NoOpOnRemoteAsync();
		
		/// <summary>
		/// Blocking twin of InvokeAsyncMethodOnRemote, with the same request and response types.
		/// </summary>
		[OperationContract]
		InvokeMethodOnRemoteResponse InvokeMethodOnRemote(InvokeMethodOnRemoteRequest onRemoteRequest);

		[OperationContract]
		Task<InvokeMethodOnRemoteResponse> InvokeAsyncMethodOnRemote(InvokeMethodOnRemoteRequest onRemoteRequest);
	}
}
