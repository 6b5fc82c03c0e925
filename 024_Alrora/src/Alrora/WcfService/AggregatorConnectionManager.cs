/*
 * Keeps a duplex WCF connection to an aggregator alive and pushes operational statistics over it.
 * EstablishConnection stores the endpoint, callback and identity values, then runs a first attempt
 * on a task. Each timer callback rebuilds the channel while disconnected, pings with NoOp, and on
 * the switch to connected resets StatsVersion and sends statistics. SendStats sends only when the
 * statistics version differs from the last acknowledged one, and its continuation records that
 * version on success. CloseConnection sets closed so the timer stops re-arming, then closes the
 * factory.
 */
using System;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;
using Alrora.Share.ServiceInterface;

namespace Alrora.WcfService
{
  public class AggregatorConnectionManager
  {
    private static readonly ILogger log = LogManager.GetLogger(typeof(AggregatorConnectionManager));
    private readonly Timer reconnectTimer;
    private EndpointAddress endpoint;
    private bool isConnected;
    private volatile bool closed;

    #region ChannelService

    private readonly ChannelServiceHost channelServiceHost;
    private bool sendStatisticInProcess;

    private ChannelFactory<IChannelService> channelFactory;
    private IChannelService channelService;
    private IChannelService callback;
    private Guid instanceKey;

    private int failedConnectionTryCounter;
    private string machineName;
    private string version;

    #endregion

    public AggregatorConnectionManager(ChannelServiceHost channelServiceHost)
    {
      this.channelServiceHost = channelServiceHost;
      // Created with no due time, so it never fires until the finally block in ReconnectCallback
      // arms it after the first attempt.
      reconnectTimer = new Timer(ReconnectCallback);
    }

    public void EstablishConnection(EndpointAddress endpointAddress, IChannelService callback, Guid instanceKey)
    {
      endpoint = endpointAddress;
      // Cleared here so a manager that was closed before can be started again and its timer
      // re-armed.
      closed = false;
      this.callback = callback;
      this.instanceKey = instanceKey;
      machineName = Environment.MachineName;
      version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

      var task = new Task(Connect);
      task.Start();
    }

    public bool IsConnected { get { return isConnected; } }

    /// <summary>
    /// Last statistics version the aggregator acknowledged; set to 0 on every new connection and on
    /// every failed attempt, so the next SendStats sends again unless the reported version is also
    /// 0.
    /// </summary>
    public long StatsVersion { get; set; }

    private void ReconnectCallback(object _)
    {
      try
      {
        try
        {
          if (!isConnected)
          {
            Restart();
          }
          // NoOp is the liveness probe; an exception from it or from Restart lands in the catch
          // and marks the connection down.
          channelService.NoOp(new NoOpArgs { InstanceKey = instanceKey, MachineName = machineName, Version = version });
          if (!isConnected)
          {
            isConnected = true;
            log.InfoFormat("Connected to aggregator {0} - {1}", endpoint.Uri, instanceKey);
            StatsVersion = 0;
            SendStats();
          }

          failedConnectionTryCounter = 0;
        }
        catch (Exception ex)
        {
          StatsVersion = 0;
          isConnected = false;
          // Post-increment with modulo 4 logs the first failure and then every fourth: counter 0
          // logs, 1 to 3 stay silent, 4 logs. With 2.5 s retries that is about one warning every
          // 10 s until success resets the counter.
          if (failedConnectionTryCounter++ % 4 == 0)
          {
            log.WarnFormat(5495, "Can't connect to {0} : {1}", endpoint.Uri, ex.Message);
          }
        }
      }
      finally
      {
        // One-shot timer re-armed after every attempt, success or failure, unless the connection
        // was closed: 10 s while connected, 2.5 s while retrying, so callbacks never overlap.
        if (!closed)
        {
          reconnectTimer.Change(isConnected ? 10000 : 2500, Timeout.Infinite);
        }
      }
    }

    public void CloseConnection()
    {
      closed = true;
      // Cancels any pending callback; a callback already running sees closed and does not re-arm.
      reconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
      try
      {
        channelFactory.Close(TimeSpan.FromSeconds(5));
      }
      finally
      {
        // Runs even if Close throws, and the exception still reaches the caller.
        isConnected = false;
      }
    }

    private void Restart()
    {
      // Builds a new factory on each reconnect, with certificate message security and chain trust
      // without revocation checks.
      var netTcpBinding = WcfHelpers.CreateNetTcpBinding(SecurityMode.Message, MessageCredentialType.Certificate);
      EndpointIdentity identity = EndpointIdentity.CreateDnsIdentity("alrora.aggregator.example");
      var address = new EndpointAddress(endpoint.Uri, identity, new AddressHeader[] { });
      var duplex = new DuplexChannelFactory<IChannelService>(new InstanceContext(callback), netTcpBinding, address);
      while (duplex == null) { throw new Exception("DuplexChannelFactory is not creating properly"); }
      duplex.Credentials.ClientCertificate.SetCertificate(
        StoreLocation.LocalMachine,
        StoreName.My,
        X509FindType.FindByIssuerDistinguishedName,
        "CN=issuer.alrora.example");
      duplex.Credentials.ServiceCertificate.Authentication.RevocationMode = X509RevocationMode.NoCheck;
      duplex.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.ChainTrust;
      // The new channel is created before the old factory is aborted; an Abort failure is only
      // logged, and the new factory replaces the old one either way.
      channelService = duplex.CreateChannel();
      try
      {
        if (channelFactory != null)
        {
          channelFactory.Abort();
        }
      }
      catch
      {
        log.Info("Exception occured on Abort");
      }
      channelFactory = duplex;
    }


    /// <summary>
    /// SendStats and result will be validated via UpdateStatisticsAsync continuation
    /// </summary>
    public void SendStats()
    {
      try
      {
        if(!IsConnected)
        {
          return;
        }

        // Allows only one update in flight; the flag is cleared by the continuation, by the
        // unchanged-version return, or by the catch.
        if (sendStatisticInProcess)
        {
          return;
        }

        sendStatisticInProcess = true;

        OperationalStatus status = channelServiceHost.OperationStatisticsService.GetOperationalStatus(StatsVersion);

        // Example: StatsVersion 7 and status.Version 7 means nothing new, so nothing is sent.
        if (StatsVersion == status.Version)
        {
          sendStatisticInProcess = false;
          return;
        }

        Task task = channelService.UpdateStatisticsAsync(instanceKey, Share.Serialization.ProtoSerialize(status));
        task.ContinueWith(completedTask =>
        {
          sendStatisticInProcess = false;

          if (completedTask.Exception != null)
          {
            log.WarnFormat(0, "Can't Update aggregator info {0}", completedTask.Exception.Flatten());
            return;
          }

          // Only success advances StatsVersion; after a failure the old value stays, so the next
          // call sends again.
          StatsVersion = status.Version;
        });
      }
      catch (Exception ex)
      {
        sendStatisticInProcess = false;

        log.InfoFormat("Exception occured by sending statistics - {0}", ex.Message);
      }
    }

    private void Connect()
    {
      // Runs the first attempt at once on a task thread instead of waiting for the timer.
      ReconnectCallback(null);
    }
  }
}
