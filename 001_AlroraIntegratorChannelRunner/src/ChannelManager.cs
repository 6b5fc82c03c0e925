using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alrora.Core;
using Alrora.Integrator;
using Alrora.Integrator.Common;
using Alrora.Integrator.Common.ServiceInterface;
using Alrora.Integrator.Entity;
using Alrora.Queue.Entity;
using Alrora.Share;
using Alrora.Share.Logger;
using SaveChannelRequest = Alrora.Integrator.Common.SaveChannelRequest;
using SaveChannelResponse = Alrora.Integrator.Common.SaveChannelResponse;

namespace Alrora.Integrator.ChannelRunner
{
	/// <summary>
	/// Provides service callbacks for the Data Center to access
	/// individual Channel instances.  This class represents the 
	/// ChannelRunner.
	/// </summary>
	[CallbackBehavior( UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple )]
	public class ChannelManager : IChannelRunner, IStartable, IErrorHandler, IEndpointBehavior
	{
		#region Constants

		/// <summary>
		/// The seconds to wait between each status update from the data center.
		/// </summary>
		private const int StatusIntervalSeconds = 600;

		/// <summary>
		/// The file pattern to search for and save channel state files.
		/// </summary>
		private const string ChannelFilePattern = "*.eldetor.state";

		/// <summary>
		/// The milliseconds to suspend execution before trying to connect again if the connection is broken.
		/// </summary>
		private const int ConnectionRetryPeriodMs = 1000 * 10;

		#endregion

		#region Static fields

		/// <summary>
		/// Logger for logging channel runner activity.
		/// </summary>
		private static readonly ILogger logger = LogManager.GetLogger( "ChannelManager" );

		#endregion

		#region Nested types

		/// <summary>
		/// Maintains state information about a channel.
		/// </summary>
		private class ChannelHolder
		{
			#region Fields

			private Channel _channelEntity;
			private MessageChannel _channel;	// Reference to the current actual channel

			#endregion

			#region Constructors

			public ChannelHolder( Channel channelEntity, MessageChannel channel )
			{
				ChannelEntity = channelEntity;
				Channel = channel;
				// These setters also copy both states onto the message channel's own entity,
				// keeping the two in step from the start.
				RequestedState = channelEntity.RequestedState;
				ActualState = channelEntity.ActualState;
			}

			#endregion

			#region Properties

			/// <summary>
			/// Gets or sets a value representing the requested state of the channel.
			/// </summary>
			public ChannelState RequestedState
			{
				get { return ChannelEntity.RequestedState; }
				set
				{
					// The holder's entity and the message channel's entity must stay equal. A
					// holder without a channel instance updates only its own entity.
					ChannelEntity.RequestedState = value;
					if(Channel != null)
						Channel.ChannelEntity.RequestedState = value;
				}
			}

			/// <summary>
			/// Gets or sets a value to represent the actual current state of running.
			/// </summary>
			public ChannelState ActualState
			{
				get { return ChannelEntity.ActualState; }
				set
				{
					ChannelEntity.ActualState = value;
					if(Channel != null)
						Channel.ChannelEntity.ActualState = value;
				}
			}

			/// <summary>
			/// Gets or sets the channel entity reference.
			/// </summary>
			public Channel ChannelEntity
			{
				get { return _channelEntity; }
				private set { _channelEntity = value; }
			}

			/// <summary>
			/// Gets or sets the message channel reference.
			/// </summary>
			public MessageChannel Channel
			{
				get { return _channel; }
				set { _channel = value; }
			}

			#endregion
		}

		#endregion

		#region Fields

		/// <summary>
		/// Timer to periodically get the status and run the channels as necessary.
		/// </summary>
		private readonly Timer _timer;

		/// <summary>
		/// Reference to the connection to the remote agent.
		/// </summary>
		private readonly RemoteAgentConnection _remoteAgentConnection;

		/// <summary>
		/// Reference to the channel loader for this channel runner.
		/// </summary>
		private ChannelLoader _channelLoader;

		/// <summary>
		/// Channel runner statistics manager.
		/// </summary>
		private readonly ChannelRunnerStatisticsManager _crStatsManager;

		/// <summary>
		/// Boolean indicating the state of the runner, whether it is running or not.
		/// </summary>
		private bool _isRunning;

		/// <summary>
		/// The last time the channel runner was executed.
		/// </summary>
		private DateTime _lastExecuteTime;

		/// <summary>
		/// Reference to the current holder of channels.
		/// </summary>
		private readonly ConcurrentDictionary<Guid, ChannelHolder> _holder = new ConcurrentDictionary<Guid, ChannelHolder>();

		/// <summary>
		/// Reference to the MongoDB Process Manager.
		/// </summary>
		private readonly MongoProcessManager _mongoProcessManager;

		/// <summary>
		/// The last time the mongo logs were checked to see if they needed rotating.
		/// </summary>
		private DateTime _lastMongoLogCheckTime;

		/// <summary>
		/// Last stats data received rate in bytes per second.
		/// </summary>
		private int _lastStatsRecvRate;

		/// <summary>
		/// Statistics offset to use for the next status push.
		/// </summary>
		private int _statsLookback;
		#endregion

		#region Constructors

		/// <summary>
		/// Constructor for ChannelManager instances.
		/// </summary>
		public ChannelManager()
		{
			// Setup mongod checker...
			_mongoProcessManager = new MongoProcessManager( AssemblyResolver.LogDirectory );

			// Setup timer...
			_timer = new Timer( OnTimerAsync );

			// Setup connection...
			_remoteAgentConnection = new RemoteAgentConnection( this );

			// Setup statistics manager...
			_crStatsManager = new ChannelRunnerStatisticsManager();
			// The same statistics manager instance used by this class is registered under its
			// interface.
			Initializer.RegisterSingle<IChannelRunnerStatisticsManager>( _crStatsManager );
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Tells the runner that it should start working.
		/// </summary>
		public void Start()
		{
			// Start the status thread...
			_isRunning = true;
			// UpdateState already resyncs with the data center. Setting the time here delays the
			// first timer-driven resync by a full StatusIntervalSeconds.
			_lastExecuteTime = DateTime.UtcNow;
			// This is not awaited, so Start returns at once while the wait for mongod and the
			// channel load continue in the background.
			UpdateState();
		}

		/// <summary>
		/// Makes sure the database is running, then loads and actualizes the channels.
		/// </summary>
		private async Task UpdateState()
		{
			await EnsureMongoRunningAsync();

			// Stop may have been called while waiting for mongod, and in that case nothing is
			// loaded.
			if(!_isRunning)
				return;

			// The loader is assigned only once mongod is running, and LoadChannels below depends
			// on it.
			_channelLoader = ChannelLoader.Instance;
			// A period of -1 makes this a one-shot timer. Each periodic tick re-arms it only when
			// it finishes, so ticks never overlap. The first tick comes about one second from now.
			_timer.Change( 1000, -1 );

			// Empty...
			_holder.Clear();

			// Load Channels...
			LoadChannels();

			// Get actual Status from data center...
			await UpdateStateFromDataCenterAsync();

			// Bring the channels to their requested state...
			await ActualizeChannelsAsync();
		}

		/// <summary>
		/// Tells the runner to stop working.
		/// </summary>
		public void Stop()
		{
			// Signal status thread to die...
			_isRunning = false;
			// Both -1 values disable the timer.
			_timer.Change( -1, -1 );

			// Exit all running channels...
			var task = Task.Run( () => Parallel.ForEach( _holder, channelHolder => StopChannel( channelHolder.Value ) ) );
			// The runner waits at most 5 seconds for the channels to stop, then closes the
			// connection regardless.
			task.Wait( 5000 );

			// Close the connection to the remote agent...
			_remoteAgentConnection.CloseConnection();

			// Now attempt to close the Mongo database...
			_mongoProcessManager.StopMongoAsync();
		}

		/// <summary>
		/// Loads the channel state files and registers the channels.
		/// </summary>
		private void LoadChannels()
		{
			// The directory is created if missing, so the enumeration below does not throw on
			// first run.
			DirectoryInfo dirInfo = new DirectoryInfo( ChannelLoader.ChannelDirectory );

			if(!dirInfo.Exists)
				dirInfo.Create();

			foreach(var fsInfo in dirInfo.EnumerateFileSystemInfos( ChannelFilePattern, SearchOption.TopDirectoryOnly ))
			{
				Channel state = null;

				try
				{
					// A file that fails to load is logged and skipped without stopping the others.
					// State stays null when the file itself could not be read.
					state = _channelLoader.LoadStateFile( fsInfo.FullName );
					// The "N" format prints the key as 32 hex digits without hyphens.
					logger.DebugFormat( "Loading channel {0}, {1}", state.ChannelName, state.ChannelKey.ToString( "N" ) );

					var holder = new ChannelHolder( state, _channelLoader.LoadChannel( state.ChannelKey ) );
					AddChannel( holder );
				}
				catch(Exception ex)
				{
					if(state != null)
						logger.ErrorFormat( 5739, "Error Loading channel {0} ({1}). {2}", state.ChannelName, state.ChannelKey, ex.GetExceptionChain() );
					else
						logger.ErrorFormat(5740,"Error Loading channel {0}. {1}",fsInfo.Name, ex.GetExceptionChain());
				}
			}
		}

		/// <summary>
		/// Waits until the mongod process is running, starting it as needed.
		/// </summary>
		private async Task EnsureMongoRunningAsync()
		{
			// Starting at 8 means the first failure brings the count to 9 and is not logged, the
			// second reaches 10 and is logged, and after that every tenth failure is logged (20,
			// 30, ...).
			int failureCount = 8;

			while(_isRunning)
			{
				try
				{
					if(await _mongoProcessManager.IsMongoRunning( 1000 ))
						return;

					_mongoProcessManager.StartMongo();

					// After a start request, mongod is checked five more times before the loop
					// waits 5 seconds and issues another start request. The loop ends as soon as
					// the runner is stopped.
					for(int attempt = 0; attempt < 5; attempt++)
					{
						if(!_isRunning || await _mongoProcessManager.IsMongoRunning( 1000 ))
							return;
					}

					await Task.Delay( 5000 );
				}
				catch(Exception ex)
				{
					if(++failureCount % 10 == 0)
						logger.ErrorFormat( 5742, "Error starting the Mongod process. {0}", ex.GetExceptionChain() );
				}
			}
		}

		/// <summary>
		/// Pushes the status to the remote agent and, when called periodically,
		/// keeps the mongo process and the channel states up to date.
		/// </summary>
		/// <param name="isPeriodic">True when called from the timer.</param>
		private async Task UpdateRemoteAgentStatusAsync( bool isPeriodic )
		{
			try
			{
				// Update the Remote Agent Status...
				PushStatusRequest request = new PushStatusRequest();
				request.RemoteDateTimeOffset = DateTimeOffset.Now;
				int nextStatsLookback;
				// The next lookback is held in a local and stored only after the push succeeds. A
				// failed push therefore sends the same statistics window again on the next
				// attempt.
				_crStatsManager.GetStatistics( request, _statsLookback, out nextStatsLookback );
				request.LastStatsReceiveRateInBytesPerSecond = _lastStatsRecvRate;

				// Push the status to the Remote Agent...
				System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
				await _remoteAgentConnection.PushStatusAsync( request );
				// The rate is measured only for payloads over 100 bytes, and a zero elapsed time
				// is skipped to avoid dividing by zero. For example, 50,000 bytes in 250 ms gives
				// 50,000 * 1000 / 250 = 200,000 bytes per second.
				if(request.RemoteAgentStatisticsCompressedProtobuf != null && request.RemoteAgentStatisticsCompressedProtobuf.Length > 100)
				{
					var msec = sw.ElapsedMilliseconds;
					if(msec > 0)
						_lastStatsRecvRate = (int)(request.RemoteAgentStatisticsCompressedProtobuf.Length * 1000.0 / msec);
				}
				_statsLookback = nextStatsLookback;
			}
			catch(Exception ex)
			{
				// A failed push reports a receive rate of zero on the next status.
				_lastStatsRecvRate = 0;
				logger.ErrorFormat( 5659, "Error connecting to the RemoteAgent. {0}", ex.GetExceptionChain() );
			}

			// Calls from ActualizeChannelsAsync stop here. This keeps the data center resync below
			// from running ActualizeChannelsAsync again, and leaves re-arming the timer to the
			// periodic path only.
			if(!isPeriodic)
				return;

			// Check if the mongo process is running...
			try
			{
				// The periodic tick also restarts mongod if it has stopped.
				if(!await _mongoProcessManager.IsMongoRunning( 2000 ))
					_mongoProcessManager.StartMongo();
			}
			catch(Exception ex)
			{
				logger.ErrorFormat(5744, "The mongod process could not be started {0}",ex.GetExceptionChain());
			}

			DateTime utcNow = DateTime.UtcNow;

			// Check if we should rotate and purge the mongo logs...
			if((utcNow - _lastMongoLogCheckTime).TotalHours >= 12)
			{
				try
				{
					// The check time is updated before rotating, so a failure is retried after 12
					// hours rather than on every tick. 5242880 is 5 * 1024 * 1024.
					_lastMongoLogCheckTime = utcNow;
					_mongoProcessManager.RotateAndPurgeLogs( 5242880L, 5 );
				}
				catch(Exception ex)
				{
					logger.ErrorFormat( 5760, "Error rotating the mong log files. {0}", ex.GetExceptionChain() );
				}
			}

			// The data center resync runs at most once every StatusIntervalSeconds (600 s). The
			// time is recorded before the call, so a failing resync also waits the full interval
			// before it is tried again.
			TimeSpan delay = utcNow - _lastExecuteTime;
			if(delay.TotalSeconds > StatusIntervalSeconds)
			{
				try
				{
					_lastExecuteTime = utcNow;
					await UpdateStateFromDataCenterAsync();
					await ActualizeChannelsAsync();
				}
				catch(Exception ex)
				{
					_lastStatsRecvRate = 0;
					logger.ErrorFormat( 5745, "Error calling UpdateStateFromDataCenterAsync. {0}", ex.GetExceptionChain() );
				}
			}

			// Run again in 10 seconds...
			_timer.Change( 10000, -1 );
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Retrieve status from the data center so we can
		/// update the appropriate state information.
		/// This is called to update the Holder.
		/// </summary>
		private async Task UpdateStateFromDataCenterAsync()
		{
			// Don't throw exceptions...
			try
			{
				// Get requested channel from service...
				var response = await _remoteAgentConnection.GetRemoteAgentDefinitionAsync( new GetRemoteAgentDefinitionRequest() );

				// Convert to key-value list...
				var channels = response.Channels.ToDictionary( c => c.ChannelKey, c => c );

				// Update the current state with the history data...
				foreach(var channelHolderKp in _holder)
				{
					// Get host key...
					if(!channels.TryGetValue( channelHolderKp.Value.ChannelEntity.ChannelKey, out Channel channel ) || !channel.ActiveChannelConfigurationKey.HasValue)
					{
						// Stop channel and shut it down...
						StopChannel( channelHolderKp.Value );

						// Remove the channel...
						_holder.TryRemove( channelHolderKp.Key, out ChannelHolder removedHolder );

						// Mark the channel as deleted...
						channelHolderKp.Value.ChannelEntity.IsDeleted = true;
						// A ConcurrentDictionary enumerator tolerates removal during the loop.
						// Channels that are missing from the definition, or that have no active
						// configuration, are stopped, dropped and have their file marked deleted.
						_channelLoader.UpdateChannelFile( removedHolder.ChannelEntity );
					}
					else
					{
						// The setter also pushes the requested state to the message channel's
						// entity.
						channelHolderKp.Value.RequestedState = channel.RequestedState;
					}
				}

				// Load channels not already existing...
				foreach(var channelKp in channels.Where( channel => channel.Value.ActiveChannelConfigurationKey.HasValue ))
				{
					// Try to get channel holder...
					ChannelHolder channelHolder;
					_holder.TryGetValue( channelKp.Value.ChannelKey, out channelHolder );

					// If channel not found, create new holder...
					if(channelHolder == null)
					{
						// LoadChannelAsync saves the channel with a requested state of Running.
						channelHolder = await LoadChannelAsync( channelKp.Value.ChannelKey );
						AddChannel( channelHolder );
						// A statistics run begins only for channels that are newly loaded here.
						_crStatsManager.BeginChannelRun( channelKp.Value.ChannelKey, channelKp.Value.ActiveChannelConfigurationKey.Value );
					}
					else if(channelKp.Value.RequestedState != channelHolder.RequestedState) // okay, channel was found, if request is different...
					{
						channelHolder.RequestedState = channelKp.Value.RequestedState;
						_channelLoader.UpdateChannelFile( channelHolder.ChannelEntity );
					}
				}
			}
			catch(Exception ex)
			{
				logger.ErrorFormat( 5741, "Error in UpdateStateFromDataCenterAsync. {0}", ex.GetExceptionChain() );
			}
		}

		/// <summary>
		/// Brings every channel to its requested state, then pushes the status.
		/// </summary>
		private async Task ActualizeChannelsAsync()
		{
			// Parallel.ForEach blocks until every channel has been handled. The status is then
			// pushed once for all of them.
			Parallel.ForEach( _holder, ActualizeChannel );
			await UpdateRemoteAgentStatusAsync( false );
		}

		/// <summary>
		/// Starts or stops a channel so that its actual state matches the requested state.
		/// </summary>
		/// <param name="channelHolderKp">The channel holder entry.</param>
		private void ActualizeChannel( KeyValuePair<Guid, ChannelHolder> channelHolderKp )
		{
			ChannelHolder channelHolder = channelHolderKp.Value;

			// Only the Stopped and Running requests cause action. In every other case the current
			// states are just reported to the statistics manager.
			if(channelHolder.RequestedState == ChannelState.Stopped && channelHolder.ActualState != ChannelState.Stopped)
			{
				StopChannel( channelHolder );
				return;
			}

			if(channelHolder.RequestedState == ChannelState.Running && channelHolder.ActualState != ChannelState.Running)
			{
				StartChannel( channelHolder );
				return;
			}

			_crStatsManager.UpdateChannelRun( channelHolder.ChannelEntity.ChannelKey, channelHolder.RequestedState, channelHolder.ActualState );
		}

		/// <summary>
		/// Stores the channel holder, stopping any channel it replaces.
		/// </summary>
		/// <param name="channelHolder">The Channel holder instance.</param>
		private void AddChannel( ChannelHolder channelHolder )
		{
			// New holders start out Stopped, so the next actualize pass starts any whose requested
			// state is Running. If the key already exists, the previous holder is stopped before
			// it is replaced. The update delegate may run more than once under contention.
			channelHolder.ActualState = ChannelState.Stopped;
			_holder.AddOrUpdate( channelHolder.ChannelEntity.ChannelKey, channelHolder, ( key, existing ) =>
			{
				StopChannel( existing );
				return channelHolder;
			} );
		}

		/// <summary>
		/// Loads a channel not currently running.
		/// </summary>
		/// <param name="channelKey">Key identifying the channel to load.</param>
		private async Task<ChannelHolder> LoadChannelAsync( Guid channelKey )
		{
			// Get the stuff from the service...
			GetChannelFromDataCenterResponse response = await _remoteAgentConnection.GetChannelFromDataCenterAsync( new GetChannelFromDataCenterRequest( channelKey ) );

			// Make sure we are to start...
			response.Channel.RequestedState = ChannelState.Running;
			// The file is written while the configuration is still attached. Only the in-memory
			// entity has it removed.
			_channelLoader.UpdateChannelFile( response.Channel );

			// For memory efficiency we don't want to save the configuration.
			response.Channel.ChannelConfiguration = null;

			// Create the channel, create the holder, and store in the holder...
			return new ChannelHolder( response.Channel, _channelLoader.LoadChannel( channelKey ) );
		}

		/// <summary>
		/// Attempts to stop the specified channel holder instance.
		/// </summary>
		/// <param name="channelHolder">The channel holder to stop.</param>
		private void StopChannel( ChannelHolder channelHolder )
		{
			// A holder with no channel instance is skipped entirely, so its ActualState and
			// statistics stay unchanged.
			if(channelHolder.Channel == null)
				return;

			// Request shutdown...
			try
			{
				channelHolder.Channel.Stop();
			}
			catch(Exception ex)
			{
				logger.ErrorFormat( 5658, "Error starting channel {0} ({1}). {2}", channelHolder.ChannelEntity.ChannelName, channelHolder.ChannelEntity.ChannelKey, ex.GetExceptionChain() );
			}

			// The channel is recorded as Stopped even when Stop threw.
			channelHolder.ActualState = ChannelState.Stopped;
			_crStatsManager.UpdateChannelRun( channelHolder.ChannelEntity.ChannelKey, channelHolder.RequestedState, channelHolder.ActualState );
		}

		/// <summary>
		/// Ensures that the specified channel is running if possible.
		/// </summary>
		/// <param name="channelHolder">The Channel holder instance.</param>
		private void StartChannel( ChannelHolder channelHolder )
		{
			try
			{
				try
				{
					// Starting forces the requested state to Running. With no channel instance,
					// the Start call throws and the holder ends up Stopped through the catch
					// below.
					channelHolder.RequestedState = ChannelState.Running;
					channelHolder.Channel.Start();
					channelHolder.ActualState = ChannelState.Running;
				}
				catch(Exception ex)
				{
					channelHolder.ActualState = ChannelState.Stopped;

					if(channelHolder.Channel != null)
					{
						// This cleanup stop swallows its own exception so that the original start
						// error is the one logged.
						try { channelHolder.Channel.Stop(); }
						catch { }
					}

					logger.ErrorFormat( 5743, "Error starting channel {0} ({1}). {2}", channelHolder.ChannelEntity.ChannelName, channelHolder.ChannelEntity.ChannelKey, ex.GetExceptionChain() );
				}
			}
			finally
			{
				// The finally block reports the resulting states whether the start succeeded or
				// failed.
				_crStatsManager.UpdateChannelRun( channelHolder.ChannelEntity.ChannelKey, channelHolder.RequestedState, channelHolder.ActualState );
			}
		}

		/// <summary>
		/// Periodically updates the remote agent status.
		/// </summary>
		/// <param name="state">State object (not used)</param>
		private async void OnTimerAsync(object state)
		{
			await UpdateRemoteAgentStatusAsync( true );
		}

		#endregion

		#region WCF-related methods

		/// <summary>
		/// Queues a message from another Channel, into a Queue on this Channel instance.
		/// </summary>
		/// <param name="request">The 'ExternalQueueMessageRequest'instance.</param>
		/// <returns>The 'ExternalQueueMessageResponse' instance.</returns>
		public async Task<QueueMessageResponse> QueueMessageToRemoteAsync( QueueMessageRequest request )
		{
			// Find the device that has the correct queue...
			MessageChannelDevice device = null;
			// The first device in any channel whose key matches the message's queue key receives
			// the message.
			foreach(var ch in _holder.Values)
			{
				device = ch.Channel.Devices.FirstOrDefault( d => d.Device.DeviceKey == request.Message.QueueKey );
				if(device != null)
					break;
			}

			// Deal with it...
			if(device == null)
				throw new Exception( string.Format( "Unable to locate target queue with key '{0}'", request.Message.QueueKey ) );

			// Enqueue the message...
			MessageContext context = ConvertExternalMessageAndAttachments( request.Message );

			// CancellationToken.None means this delivery cannot be cancelled.
			await device.Device.ProcessMessageAsync( context, System.Threading.CancellationToken.None );

			// Return response...
			return new QueueMessageResponse();
		}

		/// <summary>
		/// Converts an external message into a Alrora Framework MessageContext instance.
		/// </summary>
		/// <param name="externalMessage">The external message instance.</param>
		/// <returns>The message context instance.</returns>
		private MessageContext ConvertExternalMessageAndAttachments( ExternalMessage externalMessage )
		{
			// Prevent message if it is encrypted...
			if(externalMessage.PublicKey != null)
				throw new System.Exception("Use the ExternalQueueMessageAsync method for Secure Sender Device communications.");

			Alrora.Queue.Entity.Message message = Serialization.Deserialize<Alrora.Queue.Entity.Message>( externalMessage.Message );

			// Get make sure message ID and data ID are set to meaningless values (identities are unique only
			// to the local database, and we will be ultimately inserting a new database record)
			message.MessageId = message.MessageDataId = 0;
			// The keywords are read before the context is built, so they can be set on it after
			// UpdateMessageContextFromEntity.
			string keywords = message.Keywords;

			MessageContext context = new MessageContext( null, message );

			context.UpdateMessageContextFromEntity( message );

			// Make sure keywords are copied...
			context.Keywords.Set( keywords );		// From Message.
			context.Attachments.Import( message.Attachments ); // From Serialiation.
			context.Attachments.Save();	// Must Save Attachments or SendMessageContext to remote queue will not write Attachments properly.
			return context;
		}

		/// <summary>
		/// Implements the service method to save or delete a channel.
		/// </summary>
		/// <param name="request">The request instance.</param>
		/// <returns>The response instance.</returns>
		public async Task<SaveChannelResponse> SaveChannelToRemoteAsync(SaveChannelRequest request)
		{
			// Get the current channel configuration and save as needed...
			ChannelConfiguration config = request.Channel.ChannelConfiguration;
			// The configuration is captured before saving the file and put back afterwards. The
			// check below then sees the configuration supplied with the request, whatever the save
			// does to the entity.
			_channelLoader.UpdateChannelFile( request.Channel );
			request.Channel.ChannelConfiguration = config;

			// Find the current channel, to see if we need to delete...
			if(_holder.TryGetValue(request.Channel.ChannelKey, out ChannelHolder holder))
			{
				// Update the channel state...
				holder.RequestedState = request.Channel.RequestedState;

				// Stop the channel...
				if(holder.ActualState != ChannelState.Stopped)
					StopChannel( holder );

				// A deleted channel is not restarted...
				if(request.Channel.IsDeleted)
				{
					// A deleted channel ends its statistics run and returns without being
					// actualized.
					_crStatsManager.EndChannelRun( request.Channel.ChannelKey );

					// Acknowledge recipt...
					return new SaveChannelResponse( "" );
				}
			}

			// Is there configuration, if so start channel, if not stop channel...
			if(request.Channel.ChannelConfiguration != null)
			{
				// AddChannel stops any holder already stored under this key before replacing it.
				holder = new ChannelHolder( request.Channel, _channelLoader.LoadChannel( request.Channel.ChannelKey ) );
				AddChannel( holder );
			}
			else if(holder == null || request.Channel.ActiveChannelConfigurationKey != holder.ChannelEntity.ActiveChannelConfigurationKey)
			{
				// Without a configuration, a resync is needed only when the channel is unknown
				// here or its active configuration key has changed.
				await UpdateStateFromDataCenterAsync();
			}

			// Acknowledge recipt...
			await ActualizeChannelsAsync();
			return new SaveChannelResponse( "" );
		}

		/// <summary>
		/// Implements a simple method that can be used to ensure communication
		/// exists.
		/// </summary>
		public async Task NoOpOnRemoteAsync()
		{
			// This has no await, so it completes synchronously.
			logger.Debug( "ChannelRunner callback running..." );
		}

		/// <summary>
		/// Implements a service method to invoke methods on devices and interfaces.
		/// </summary>
		/// <param name="onRemoteRequest">The request instance.</param>
		/// <returns>The response instance.</returns>
		public InvokeMethodOnRemoteResponse InvokeMethodOnRemote( InvokeMethodOnRemoteRequest onRemoteRequest )
		{
			try
			{
				// Get the channel holder and matching device...
				if(!_holder.TryGetValue(onRemoteRequest.ChannelKey, out ChannelHolder channelHolder))
					throw new System.Exception(string.Format("No channel with key {0} found", onRemoteRequest.ChannelKey));

				// The device is matched on DeviceEntity.DeviceKey, whereas queue delivery matches
				// on Device.DeviceKey.
				MessageChannelDevice device = channelHolder.Channel.Devices.FirstOrDefault( d => d.DeviceEntity.DeviceKey == onRemoteRequest.DeviceKey );
				if(device == null)
					throw new System.Exception(string.Format("No device with key {0} found", onRemoteRequest.DeviceKey));

				// Convert the objects to real objects...
				object[] parameters = onRemoteRequest.Parameters.Select( p => Serialization.Deserialize( p.ParameterType, p.SerializedParameter ) ).ToArray();

				// Call method...
				object objResult = device.Device.GetType().GetMethod(onRemoteRequest.MethodName).Invoke(device.Device, parameters);
				// The result is serialized with its runtime type. A null result gives an empty
				// response.
				return objResult != null ? new InvokeMethodOnRemoteResponse( objResult.GetType(), Serialization.Serialize( objResult, false ), null ) : new InvokeMethodOnRemoteResponse();
			}
			catch(Exception ex)
			{
				// Exceptions are returned inside the response instead of being thrown, so they
				// never reach the WCF fault handler.
				return new InvokeMethodOnRemoteResponse( null, null, ex );
			}
		}


		/// <summary>
		/// Implements a service method to invoke async methods on devices and interfaces.
		/// </summary>
		/// <param name="onRemoteRequest">The request instance.</param>
		/// <returns>The response instance.</returns>
		public async Task<InvokeMethodOnRemoteResponse> InvokeAsyncMethodOnRemote( InvokeMethodOnRemoteRequest onRemoteRequest )
		{
			try
			{
				// Get the channel holder and matching device...
				if(!_holder.TryGetValue(onRemoteRequest.ChannelKey, out ChannelHolder channelHolder))
					throw new System.Exception(string.Format("No channel with key {0} found", onRemoteRequest.ChannelKey));

				MessageChannelDevice device = channelHolder.Channel.Devices.FirstOrDefault( d => d.DeviceEntity.DeviceKey == onRemoteRequest.DeviceKey );
				if(device == null)
					throw new System.Exception(string.Format("No device with key {0} found", onRemoteRequest.DeviceKey));

				// Convert the objects to real objects...
				object[] parameters = onRemoteRequest.Parameters.Select( p => Serialization.Deserialize( p.ParameterType, p.SerializedParameter ) ).ToArray();

				// Call async method...
				var method = device.Device.GetType().GetMethod(onRemoteRequest.MethodName);
				// A method that does not return a Task is still invoked, but its return value is
				// not sent back.
				var result = method.Invoke(device.Device, parameters) as Task;
				object objResult = null;
				if(result != null)
				{
					await result;
					// Only a generic Task carries a Result, which is read by reflection. A plain
					// Task yields an empty response.
					if(method.ReturnType.IsGenericType)
						objResult = result.GetType().GetProperty("Result").GetValue(result);
				}
				return objResult != null ? new InvokeMethodOnRemoteResponse( objResult.GetType(), Serialization.Serialize( objResult, false ), null ) : new InvokeMethodOnRemoteResponse();
			}
			catch(Exception ex)
			{
				return new InvokeMethodOnRemoteResponse( null, null, ex );
			}
		}
		#endregion

		#region IErrorHandler Members

		/// <summary>
		/// Provides a fault to the WCF thread pool...
		/// </summary>
		/// <param name="error">The exception involved.</param>
		/// <param name="version">The message version.</param>
		/// <param name="fault">The fault message to send.</param>
		public void ProvideFault( Exception error, MessageVersion version, ref System.ServiceModel.Channels.Message fault )
		{
			// Get real exception chain...
			string exceptionChain = error.GetExceptionChain();

			// Get proper fault exception...
			var faultException = new FaultException( exceptionChain );

			// Generate the fault message...
			MessageFault messageFault = faultException.CreateMessageFault();

			// Get the fault message...
			fault = System.ServiceModel.Channels.Message.CreateMessage( version, messageFault, faultException.Action );

			// Log the fault...
			logger.DebugFormat( "ChannelService Error. '{0}'", exceptionChain );
		}

		/// <summary>
		/// Handles the processing of errors.
		/// </summary>
		/// <param name="error">The error instance.</param>
		/// <returns>A value indicating if the error was processed or not.</returns>
		public bool HandleError( Exception error )
		{
			// Returning true tells WCF the error is handled, so it does not abort the session and
			// instance context.
			return true;
		}

		#endregion

		#region IEndpointBehavior Members

		/// <summary>
		/// Validates the service.
		/// </summary>
		/// <param name="serviceDescription">The service description.</param>
		/// <param name="serviceHostBase">The host base instance.</param>
		public void Validate( ServiceDescription serviceDescription, ServiceHostBase serviceHostBase )
		{
			// Do nothing here...
		}

		/// <summary>
		/// Add binding parameters to service.
		/// </summary>
		/// <param name="serviceDescription">The service description.</param>
		/// <param name="serviceHostBase">The host base instance.</param>
		/// <param name="endpoints">The endpoints.</param>
		/// <param name="bindingParameters">The binding parameters.</param>
		public void AddBindingParameters( ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters )
		{
			// Do nothing here...
		}

		/// <summary>
		/// Applies the dispatch behavior to the service.
		/// </summary>
		/// <param name="serviceDescription">The service description.</param>
		/// <param name="serviceHostBase">The host base instance.</param>
		public void ApplyDispatchBehavior( ServiceDescription serviceDescription, ServiceHostBase serviceHostBase )
		{
			// For each channel dispatcher for the current host base instance, add this instance as an error handler...
			foreach(ChannelDispatcherBase selectedCDBase in serviceHostBase.ChannelDispatchers)
			{
				// Cast as a channel dispatcher...
				ChannelDispatcher selectedCD = (ChannelDispatcher)selectedCDBase;
				// The cast assumes every dispatcher on the host is a ChannelDispatcher. Any other
				// type throws InvalidCastException.
				selectedCD.ErrorHandlers.Add( this );
			}
		}

		/// <summary>
		/// Add binding parameter to end point.
		/// </summary>
		/// <param name="endpoint">The service endpoind instance.</param>
		/// <param name="bindingParameters">The binding parameters instance.</param>
		public void AddBindingParameters( ServiceEndpoint endpoint, BindingParameterCollection bindingParameters )
		{
			// Do nothing here...
		}

		/// <summary>
		/// Applies the client behavior to the service endpoint.
		/// </summary>
		/// <param name="endpoint">The endpoint instance.</param>
		/// <param name="clientRuntime">The client runtime instance.</param>
		public void ApplyClientBehavior( ServiceEndpoint endpoint, ClientRuntime clientRuntime )
		{
			// Add this instance as an error handler...
			clientRuntime.CallbackDispatchRuntime.ChannelDispatcher.ErrorHandlers.Add( this );
		}

		/// <summary>
		/// Applies the dispatch behavior to the service endpoint.
		/// </summary>
		/// <param name="endpoint">The endpoint instance.</param>
		/// <param name="endpointDispatcher">The dispatcher instance.</param>
		public void ApplyDispatchBehavior( ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher )
		{
			// Do nothing here...
		}

		/// <summary>
		/// Validates the service endpoint.
		/// </summary>
		/// <param name="endpoint">The endpoint instance.</param>
		public void Validate( ServiceEndpoint endpoint )
		{
			// Do nothing here...
		}

		#endregion
	}
}
