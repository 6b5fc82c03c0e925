/*
 * Duplex WCF service contract: a connecting party registers or unregisters, queues external
 * messages, pushes status, and fetches its remote agent definition or one channel by key, while
 * the service calls back through IChannelRunner. Every operation is task-based and takes one
 * argument.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Integrator.Common.ServiceInterface;

namespace Alrora.Integrator.Common
{
	/// <summary>
	/// Used by the remote agent on the channel runner
	/// </summary>
	[ServiceContract(CallbackContract = typeof(IChannelRunner))]
	public interface IChannelRunnerRegistration
	{
		[OperationContract]
		Task<RegisterChannelRunnerResponse> RegisterAsync(RegisterChannelRunnerRequest request);

		[OperationContract]
		Task<UnregisterChannelRunnerResponse> UnregisterAsync(UnregisterChannelRunnerRequest request);

		/// <summary>
		/// Unlike the others, takes the ExternalMessage itself rather than a request wrapper.
		/// </summary>
		[OperationContract]
		Task<QueueMessageResponse> QueueMessageAsync(ExternalMessage message);

		[OperationContract]
		Task<PushStatusResponse> PushStatusAsync(PushStatusRequest request);


		[OperationContract]
		Task<GetRemoteAgentDefinitionResponse> GetRemoteAgentDefinitionAsync(GetRemoteAgentDefinitionRequest request);

		[OperationContract]
		Task<GetChannelFromDataCenterResponse> GetChannelFromDataCenterAsync(GetChannelFromDataCenterRequest request);

	}
}
