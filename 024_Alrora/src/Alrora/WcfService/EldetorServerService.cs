/*
 * A single service object takes remote client registration, unregistration, statistics and backup
 * uploads, and message routing, and hands each call to RemoteEldetorManager or to the external
 * queue. The class is also its own service behavior: ApplyDispatchBehavior adds it as the error
 * handler on every channel dispatcher. Exceptions from any operation then go through ProvideFault,
 * which turns them into FaultExceptions and logs them as warnings. With one instance and multiple
 * concurrency, calls can run in parallel on this same object.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;
using Alrora.Share.ServiceInterface;

namespace Alrora.WcfService
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, 
		ConcurrencyMode = ConcurrencyMode.Multiple, 
		MaxItemsInObjectGraph = int.MaxValue)]
	[ServiceKnownType(typeof(DataSet))]
	public class EldetorServerService : IRemoteAlrora, IServiceBehavior, IErrorHandler
	{
		#region Convert Internal Error to Fault Exception

		private static readonly ILogger _logger = LogManager.GetLogger(nameof(LogDesignation.Error));

		private ExtensionDataObject _extensionData;

		public ExtensionDataObject ExtensionData
		{
			get { return _extensionData; }
			set { _extensionData = value; }
		}

		public EldetorServerService()
		{
			// Prepares the remote manager before any operation on this instance uses it.
			RemoteEldetorManager.Initialize();
		}

		public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
		{
			// The fault text comes from the exception chain, so clients get the error message
			// rather than the generic fault WCF sends by default.
			var faultException = new FaultException(error.GetExceptionChain(false));
			var messageFault = faultException.CreateMessageFault();
			fault = Message.CreateMessage(version, messageFault, faultException.Action);
			_logger.WarnFormat(5630, "{0}", error);
		}

		public bool HandleError(Exception error)
		{
			// Returning false tells WCF the error was not handled here, so its default handling
			// still runs.
			return false;
		}

		#endregion

		#region IServiceBehavior methods

		public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{
		}


		public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
		{
		}

		public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{
			foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
			{
				// Each dispatcher gets this instance, so faults from every endpoint pass through
				// ProvideFault.
				dispatcher.ErrorHandlers.Add(this);
			}
		}


		#endregion

		#region IRemoteAlrora members

		public RemoteAlroraRegisterResponse Register(RemoteAlroraRegisterRequest request)
		{
			// A null request and an empty InstanceKey are both rejected, and the thrown exception
			// reaches the client as a fault.
			if (request == null)
			{
				throw new Exception("INTERNAL ERROR: DistributedTaskService.Register() must be called with a non-empty client key for the client alrora id");
			}
			else if (request.InstanceKey == Guid.Empty)
			{
				throw new Exception("INTERNAL ERROR: DistributedTaskService.Register() must be called with a non-empty client key for the client alrora id");
			}

			// The current operation context is passed in so the manager can use details of the
			// caller.
			return RemoteEldetorManager.RegisterOrUpdate(request, OperationContext.Current);
		}

		public RemoteAlroraUnregisterResponse Unregister(RemoteAlroraUnregisterRequest request)
		{
			if (request == null)
			{
				throw new Exception("INTERNAL ERROR: DistributedTaskService.Register() must be called with a non-empty client key for the client alrora id");
			}
			else if (request.InstanceKey == Guid.Empty)
			{
				throw new Exception("INTERNAL ERROR: DistributedTaskService.Register() must be called with a non-empty client key for the client alrora id");
			}

			return RemoteEldetorManager.Unregister(request);
		}

		public Task UpdateStatisticsAsync(Guid instanceKey, byte[] opStatusBytes)
		{
			// The work runs on the thread pool, and the returned task faults if the manager
			// throws.
			return Task.Run(() =>
			{
				RemoteEldetorManager.UpdateStatistics(instanceKey, opStatusBytes);
			});
		}

		public Task AddBackupAsync(Guid instanceKey, byte[] backupBytes)
		{
			return Task.Run(() =>
			{
				RemoteEldetorManager.AddBackup(instanceKey, backupBytes);
			});
		}

		public async Task RouteMessageAsync(ExternalMessage message)
		{
			// Any SourceUri sent by the client is replaced with the caller's URI before the
			// message is queued.
			message.SourceUri = WcfHelpers.GetCallerUri(OperationContext.Current);
			await ServiceProvider.GetInstance<IExternalQueue>().ExternalQueueMessageAsync(message);
		}
		#endregion
	}
}
