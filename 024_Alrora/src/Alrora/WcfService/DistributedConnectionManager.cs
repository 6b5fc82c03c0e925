/*
 * Keeps a duplex WCF client connection from this server to a remote server alive and pushes
 * operational statistics over it. EstablishConnection stores the target, callback and identity,
 * then starts a connect attempt on a pool thread. Each attempt builds a new channel factory when
 * not connected, registers with the remote side and re-arms a one-shot timer, so attempts repeat
 * every 10 seconds while connected and every 2.5 seconds otherwise. CloseConnection sets a flag
 * that stops the re-arming and closes the factory. SendStats sends a serialized status snapshot
 * only when its version differs from the last acknowledged one, with at most one send in flight.
 */
using System;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;
using Alrora.Share.ServiceInterface;

namespace Alrora.WcfService
{
	public class DistributedConnectionManager
	{
		#region Constructors

		public DistributedConnectionManager(ServiceHost serviceHost)
		{
			_serviceHost = serviceHost;
			// The timer is created with no due time, so it never fires until
			// ConnectToRemoteServer's finally block calls Change, and each firing schedules at
			// most one more.
			_timer = new Timer(ConnectToRemoteServer); // Async
		}

		#endregion

		#region Properties & Fields

		private static readonly ILogger _logger = LogManager.GetLogger(nameof(LogDesignation.Error));
		private readonly Timer _timer;
		private readonly ServiceHost _serviceHost;
		private EndpointAddress _endpointAddress;
		private bool _isConnected;
		/// <summary>
		/// Volatile because CloseConnection can set it on another thread while a timer callback is
		/// deciding whether to re-arm.
		/// </summary>
		private volatile bool _closed;
		private ChannelFactory<IRemoteAlrora> _channelFactory;
		private IRemoteAlrora _remoteConxn;
		private IChannelService _callback;
		private Guid _instanceGuid;
		private int _errorCount;
		private string _machineName;
		private string _version;
		/// <summary>
		/// Prevents overlapping statistics sends; it is cleared in the send's continuation or on a
		/// synchronous failure.
		/// </summary>
		private bool _sendingStats;

		private ChannelFactory<IRemoteAlrora> ChannelFactory
		{
			get { return _channelFactory; }
			set { _channelFactory = value; }
		}

		private IRemoteAlrora RemoteAlrora
		{
			get { return _remoteConxn; }
			set { _remoteConxn = value; }
		}

		private IChannelService DuplexCallback
		{
			get { return _callback; }
			set { _callback = value; }
		}

		private Guid InstanceGuid
		{
			get { return _instanceGuid; }
			set { _instanceGuid = value; }
		}

		private int ErrorCount
		{
			get { return _errorCount; }
			set { _errorCount = value; }
		}

		private string MachineName
		{
			get { return _machineName; }
			set { _machineName = value; }
		}

		private string Version
		{
			get { return _version; }
			set { _version = value; }
		}


		#endregion

		#region Public Methods

		/// <summary>
		/// When the server instance wants to make a connection to another.  We don't wait for the connection
		/// to be made, we just set the properties that will be used if (and when) the connection gets made.
		/// </summary>
		/// <param name="endpointAddress">Address of the remote EldetorServerService</param>
		/// <param name="callback">Alrora instantiation of DistributedServer to accept messages from us</param>
		/// <param name="instanceKey">This server's instance key to receive back the updater service object we created</param>
		public void EstablishConnection(EndpointAddress endpointAddress, IChannelService callback, Guid instanceKey)
		{
			_endpointAddress = endpointAddress;
			DuplexCallback = callback;
			InstanceGuid = instanceKey;
			MachineName = Environment.MachineName;
			Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			// Clearing the flag lets a connection be re-established after CloseConnection, since
			// the timer is only re-armed while this is false.
			_closed = false;

			// The first attempt runs on a pool thread so the caller does not wait for channel
			// setup; later attempts come from the timer.
			Task.Run(() => ConnectToRemoteServer(null));
		}

		public bool IsConnected
		{
			get { return _isConnected; }
		}

		public long StatsVersion { get; set; }

		#endregion

		#region Core Methods

		/// <summary>
		/// Called by a timer, we will try to (re-)establish a client-server alrora here.
		/// </summary>
		private void ConnectToRemoteServer(object state)
		{
			try
			{
				if (!_isConnected)
				{
					CreateConfiguration();
				}

				// Register runs on every attempt, even when already connected, so it also acts as
				// a periodic check; if it throws, the connection is marked down and the next
				// attempt builds a new factory.
				RemoteAlrora.Register(new RemoteAlroraRegisterRequest(InstanceGuid, MachineName, Version));

				if (!_isConnected)
				{
					_isConnected = true;
					_logger.InfoFormat("Connected to remote server {0} with instance key {1}", _endpointAddress.Uri, InstanceGuid);
					// Resetting to 0 on a fresh connection makes SendStats send the current status
					// unless its version is also 0.
					StatsVersion = 0;
					SendStats();
				}

				ErrorCount = 0;
			}
			catch (Exception ex)
			{
				StatsVersion = 0;
				_isConnected = false;
				// With ErrorCount starting at 0, warnings are logged on the 1st, 5th, 9th failure
				// and so on; at 2.5-second retries that is about one warning every 10 seconds.
				if (ErrorCount++%4 != 0)
				{
					return;
				}

				_logger.WarnFormat(5495, "Error during channel creation, endpoint configuration, or registration: {0}", ex.Message);
			}
			finally
			{
				if (!_closed)
				{
					// The finally block still runs after the early return in catch, so failed
					// attempts are rescheduled too.
					_timer.Change(_isConnected ? 10000 : 2500, Timeout.Infinite);
				}
			}
		}

		/// <summary>
		/// Ceasing our connection with the remote end.  We don't wait for a connection to be made, just close any open sockets.
		/// </summary>
		public void CloseConnection()
		{
			_closed = true;
			// Cancels a pending firing; a callback already running checks _closed before
			// re-arming.
			_timer.Change(Timeout.Infinite, Timeout.Infinite);
			try
			{
				ChannelFactory?.Close(TimeSpan.FromSeconds(5));
			}
			finally
			{
				_isConnected = false;
			}
		}

		private class AcceptAllCertificateValidator : X509NTAuthChainTrustValidator
		{
			public override void Validate(X509Certificate2 certificate)
			{
				// nothing -- vacuous truth
			}
		}

		private void CreateConfiguration()
		{
			var tcpNetBinding = WcfHelpers.CreateNetTcpBinding(SecurityMode.TransportWithMessageCredential, MessageCredentialType.Certificate);
			// The client expects the service certificate to carry this fixed DNS identity instead
			// of the URI host name.
			var endpointIdentity = EndpointIdentity.CreateDnsIdentity("AlroraRemoteQueue");
			var endpointAddress = new EndpointAddress(_endpointAddress.Uri, endpointIdentity);
			var duplexChannelFactory = new DuplexChannelFactory<IRemoteAlrora>(new InstanceContext(DuplexCallback), tcpNetBinding, endpointAddress);
			var retChannelFactory = duplexChannelFactory;

			if (retChannelFactory == null)
			{
				throw new Exception("Failed to create channel to Alrora Queue Web service");
			}

			// Look up our own certificate from the MY store (should contain both private and public keys)
			retChannelFactory.Credentials.ClientCertificate.SetCertificate(
							StoreLocation.LocalMachine,
							StoreName.My,
							X509FindType.FindByIssuerDistinguishedName,
							"CN=AlroraCommon");

			// Revocation lists are not consulted, and the service certificate passes if it is in
			// the trusted people store or chains to a trusted root.
			retChannelFactory.Credentials.ServiceCertificate.Authentication.RevocationMode = X509RevocationMode.NoCheck;
			retChannelFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.PeerOrChainTrust;

			RemoteAlrora = retChannelFactory.CreateChannel();

			try
			{
				// The previous factory, if any, is aborted before being replaced; a failure here
				// is only logged.
				ChannelFactory?.Abort();
			}
			catch
			{
				_logger.Info("Initiator proxy didn't exist and this code is a stupid work around");
			}

			ChannelFactory = retChannelFactory;
			retChannelFactory.Open();
		}

		public void SendStats()
		{
			try
			{
				if (!IsConnected)
				{
					return;
				}
				else if (_sendingStats)
				{
					return;
				}

				// The last acknowledged version is passed in; an unchanged version means there is
				// nothing new to send.
				var opStatus = _serviceHost.Statistics.GetOperationalStatus(StatsVersion);
				if (StatsVersion == opStatus.Version)
				{
					return;
				}

				_sendingStats = true;
				var serialized = Serialization.ProtoSerialize(opStatus);

				RemoteAlrora.UpdateStatisticsAsync(InstanceGuid, serialized)
							   .ContinueWith(task =>
											 {
												 _sendingStats = false;
												 if (task.Exception != null)
												 {
													 _logger.WarnFormat(5571, "Failed to send statistics to remote server: {0}", task.Exception.Flatten());
													 return;
												 }

												 // The version advances only after a successful send,
												 // so a failed send is retried from the same base
												 // version on the next call.
												 StatsVersion = opStatus.Version;
											 });
			}
			catch (Exception ex)
			{
				_sendingStats = false;
				_logger.InfoFormat("Failed to send the StatsBlock to the remote server: {0}", ex.Message);
			}
		}
		#endregion
	}
}
