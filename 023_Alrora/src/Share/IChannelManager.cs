/*
 * WCF service contract in which each method is a remote operation, mostly taking and returning
 * request or response DTOs. NoOp takes and returns nothing.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Alrora.Share.ServiceInterfaces.RoutingService.DTO;
using Alrora.Share;

namespace Alrora.Share
{
	[ServiceContract]
	public interface IChannelManager
	{
		[OperationContract]
		void NoOp();

		[OperationContract]
		InvokeMethodResponse InvokeDeviceMethod(InvokeMethodRequest request);

		/// <summary>
		/// Its name does not end in Async, so WCF exposes it as a separate operation, not as the
		/// async form of InvokeDeviceMethod.
		/// </summary>
		[OperationContract]
		Task<InvokeMethodResponse> InvokeDeviceAsyncMethod(InvokeMethodRequest request);

		[OperationContract]
		RefreshExecutionGroupResponse RefreshExecutionGroup(RefreshExecutionGroupRequest request);

		[OperationContract]
		UpdateChannelResponse UpdateChannel(UpdateChannelRequest request);

		[OperationContract]
		StartStopDeviceResponse StartStopDevice(StartStopDeviceRequest request);

		/// <summary>
		/// Unlike the other calls here, it is keyed by a repository Guid rather than a request
		/// object.
		/// </summary>
		[OperationContract]
		List<DeviceStatistic> GetDeviceStatistics(Guid repoKey);
	}
}
