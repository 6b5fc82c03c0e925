/*
 * Sends HL7 messages to one configured TCP destination, one at a time. Oversized messages can be
 * split into continuation messages, and each returned ack is checked against a configured
 * expression. Start builds the client from configuration, hooks its events, optionally opens a
 * protocol capture file and primes a heartbeat message. The heartbeat timer goes through the same
 * ProcessMessageAsync path as channel messages. A shared in-flight counter serializes sends and
 * lets a heartbeat be dropped when a send is busy. Stop halts the timer, detaches and closes the
 * client, and closes the capture log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Core.HL7.Communication;
using Alrora.Core.Interface;
using Alrora.Share;

namespace Alrora.Device.OutboundHL7Device
{
    /// <summary>
    /// DeviceChangesMessage is false, so messages pass through unaltered. The HL7 work happens in
    /// ProcessMessageAsync, which is called by both the channel and the heartbeat timer.
    /// </summary>
    [DevicePlugin("HL7 Outbound Device", "Outbound HL7 Device", DeviceDefinitionFlags.None, typeof(HL7Message), typeof(HL7Message), typeof(OutboundHL7DeviceConfigurationFactory))]
    public class OutboundHL7Device : VelreVanBaseDevice<OutboundHL7DeviceConfiguration>, IOutboundHL7Device
    {
        /// <summary>
        /// Topic names under which the two send events below are published.
        /// </summary>
        public const string BeforeSendMessageEvent = "topic://OutboundHL7Device/BeforeSendMessage";

        public const string AfterSendMessageEvent = "topic://OutboundHL7Device/AfterSendMessage";

        /// <summary>
        /// Folder for protocol capture files; it is created in Start only when protocol logging is
        /// turned on.
        /// </summary>
        private static readonly string LogFileDirectory = Path.Combine(AssemblyResolver.RootDirectory, "HL7Capture");

        /// <summary>
        /// Reused for every ack: ProcessAndEvaluateAck points it at the freshly parsed ack before
        /// evaluating the configured expression.
        /// </summary>
        private readonly HL7PathResolver _resolver = new HL7PathResolver();

        /// <summary>
        /// Null while stopped. Start returns early when it is set. Stop clears it before closing,
        /// so SendHL7MessageAsync, which works on a local copy, returns false afterwards.
        /// </summary>
        private HL7Client _client;

        /// <summary>
        /// Time since the heartbeat timer was last restarted; it keeps a stream of messages from
        /// resetting the timer after every send.
        /// </summary>
        private readonly Stopwatch _watch = new Stopwatch();

        /// <summary>
        /// Created with no due time, so it does not fire until RestartHeartbeatTimer sets one.
        /// </summary>
        private readonly System.Threading.Timer _timer;

        /// <summary>
        /// A single reused instance; ProcessMessageAsync recognises a heartbeat by reference to
        /// this object.
        /// </summary>
        private readonly HL7Message _heartbeatMessage = new HL7Message();

        /// <summary>
        /// Count of ProcessMessageAsync calls currently running, changed only through Interlocked.
        /// </summary>
        private int _numOperationsInProgress;

        /// <summary>
        /// Derived from HeartbeatFrequencyInMinutes; for example, 5 minutes gives 5 * 1000 * 60 =
        /// 300000.
        /// </summary>
        private int _heartbeatIntervalInMilliseconds;

        private int _timeSinceLastMessageInMilliseconds;

        /// <summary>
        /// Half the interval, capped at 60000. For example, 300000 gives min(150000, 60000) =
        /// 60000, and a one-minute interval gives 30000.
        /// </summary>
        private int _minTimeBeforeHeartbeatInMilliseconds;

        private HL7ProtocolLogger _hl7Logger;

        /// <summary>
        /// Control ID taken from the configured heartbeat template; it is used as the prefix of
        /// every heartbeat control ID.
        /// </summary>
        private string _hl7Contorlid;

        /// <summary>
        /// Raised for each heartbeat so control IDs stay distinct even when two heartbeats share a
        /// timestamp.
        /// </summary>
        private int _incrementalId;

        [EventPublication(AfterSendMessageEvent, "Fired after the ack/nack has been received from the receiving party.")]
        public event EventHandler<OutboundMessageEventArgs> AfterSendMessage;

        [EventPublication(BeforeSendMessageEvent, "Fired immediately before the message is sent to the socket.")]
        public event EventHandler<OutboundMessageEventArgs> BeforeSendMessage;

        public OutboundHL7Device()
        {
            // No due time is given, so the callback stays idle until Start or ProcessMessageAsync
            // calls RestartHeartbeatTimer.
            _timer = new Timer(HeartbeatMessageCallback);
        }

        public override bool DeviceChangesMessage => false;

        /// <summary>
        /// Nothing awaits this async void callback, so every failure has to be caught here;
        /// failures are only logged, and only when debug logging is on.
        /// </summary>
        private async void HeartbeatMessageCallback(object state)
        {
            try
            {
                // One timestamp is used for MSH-7 and EVN-2. The control ID becomes the template
                // ID, then the timestamp, a hyphen and the counter.
                HL7DateTime now = HL7DateTime.Now;
                string dtm = now.ToDTM();
                ((HL7ValueNode)_heartbeatMessage.MSH.DateTimeOfMessage_07).Value = dtm;
                _heartbeatMessage.MSH.MessageControlID_10.Value = $"{_hl7Contorlid}{now.ToDTM()}-{++_incrementalId}";
                if (_heartbeatMessage.EVN != null)
                {
                    ((HL7ValueNode)_heartbeatMessage.EVN.RecordedDateTime_02).Value = dtm;
                }
                // The heartbeat goes through the normal send path, so it is subject to the
                // single-send guard and to ack evaluation.
                IMessageContext context = MessageChannel.CreateMessageContext(_heartbeatMessage);
                await ProcessMessageAsync(context, MessageChannel.CancellationToken);
            }
            catch (Exception ex)
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.DebugFormat("Failed to send Heartbeat message. {0}", ex.GetExceptionChain());
                }
            }
        }

        public override void Start()
        {
            // Calling Start again while a client exists does nothing.
            if (_client != null) return;

            int hb = Configuration.HeartbeatFrequencyInMinutes;
            // A zero or negative frequency falls back to 5 minutes, and that value is written back
            // into the configuration.
            if (hb <= 0)
            {
                Configuration.HeartbeatFrequencyInMinutes = 5;
            }

            _heartbeatIntervalInMilliseconds = Configuration.HeartbeatFrequencyInMinutes * 1000 * 60;
            _minTimeBeforeHeartbeatInMilliseconds = Math.Min(_heartbeatIntervalInMilliseconds / 2, 60000);

            // The timeout is in seconds with a minimum of 10; it is multiplied by 1000 below for
            // the client's millisecond timeouts.
            if (Configuration.Destination.ConnectionTimeout < 10)
            {
                Configuration.Destination.ConnectionTimeout = 10;
            }

            //validate the local endpoint
            IPEndPoint localEndpoint = null;
            // The local endpoint may be a literal IP or a host name, which is resolved to its
            // first IPv4 address. Port 0 lets the operating system pick the local port.
            if (!String.IsNullOrWhiteSpace(Configuration.LocalEndpoint))
            {
                IPAddress address;
                if (!IPAddress.TryParse(Configuration.LocalEndpoint, out address))
                {
                    IPHostEntry hostEntry = Dns.GetHostEntry(Configuration.LocalEndpoint);
                    if (hostEntry == null) throw new Exception(String.Format("Couldn't resolve '{0}'.", Configuration.LocalEndpoint));
                    address = hostEntry.AddressList.FirstOrDefault(e => e.AddressFamily == AddressFamily.InterNetwork);
                    if (address == null) throw new Exception(String.Format("Couldn't resolve '{0}' to any valid local IPv4 network endpoint.", Configuration.LocalEndpoint));
                }
                localEndpoint = new IPEndPoint(address, 0);
            }

            //create the hl7 client
            _client = new HL7Client(localEndpoint, Configuration.Destination.EndPoint)
            {
                Framing = Configuration.Destination.MessageFraming.GetMessageFraming(),
                SendTimeout = Configuration.Destination.ConnectionTimeout * 1000,
                ReceiveTimeout = Configuration.Destination.ConnectionTimeout * 1000,
                KeepAlive = Configuration.Destination.KeepAlive,
                NoDelay = Configuration.Destination.NoDelay,
                DontLinger = Configuration.Destination.DontLinger,
                LogLevel = Configuration.ProtocolLogLevel,
                UseSsl = Configuration.UseSsl
            };
            //configure ssl features
            if (Configuration.UseSsl)
            {
                // The certificate hash is passed to the client only when SSL is in use.
                _client.SslCertificateHashString = Configuration.CertificateHashString;
            }

            // Stop removes these same three handlers before closing the client.
            _client.OnConnected += OnConnected;
            _client.OnConnectionClosed += OnConnectionClosed;
            _client.OnException += OnException;

            if (Configuration.ProtocolLogLevel != ProtocolLogLevel.None)
            {
                Logger.Error(5644, "Performance warning: Protocol Logging is enabled.");

                // The file name is "Out-", the endpoint, a space and the channel name. Replace
                // runs before ".hl7" is added, so "host:port" becomes "host port".
                var logFileName = new StringBuilder(1024);
                logFileName
                    .Append("Out-").Append(Configuration.Destination.EndPoint)
                    .Append(" ").Append(this.MessageChannel.ChannelName).Replace(":", " ")
                    .Append(".hl7");
                string filePath = Path.Combine(LogFileDirectory, FileUtility.CleanFileName(logFileName.ToString()));
                _hl7Logger = new HL7ProtocolLogger(filePath)
                {
                    LogLevel = Configuration.ProtocolLogLevel
                };
                _hl7Logger.OnError += OnException;
                _client.OnProtocolLogEvent += OnProtocolLogEvent;
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(LogFileDirectory);
            }

            // The status shows LightGreen only if the new client already reports a connection;
            // otherwise it shows White.
            OnConnected();

            //prime the HL7 Heartbeat messages
            if (Configuration.EnableHeartbeat)
            {
                try
                {
                    // If the configured string does not parse, the catch below logs it and the
                    // timer is never started, so no heartbeats are sent.
                    _heartbeatMessage.RawMessage = Configuration.HeartbeatMessageString;
                    _hl7Contorlid = _heartbeatMessage.MSH.MessageControlID_10.Value;
                    RestartHeartbeatTimer();
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat(5646, "Specified HL7 Message is invalid. No Heartbeat HL7 messages will be sent. {0}", ex.GetExceptionChain());
                }
            }
        }

        public override void Stop()
        {
            // Timeout.Infinite for both the due time and the period disables the timer.
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            _watch.Stop();

            //let's close the connection
            HL7Client client = _client;
            if (client != null)
            {
                // The field is cleared before Close so that concurrent sends see no client rather
                // than a closing one.
                _client = null;
                client.OnConnected -= OnConnected;
                client.OnConnectionClosed -= OnConnectionClosed;
                client.OnException -= OnException;
                client.Close();
            }
            // With _client now null, the status is set to White.
            OnConnected();
            if (_hl7Logger != null)
            {
                _hl7Logger.Close();
            }
        }

        /// <summary>
        /// The first caller gets a count of 1 and sends. A later caller gets 2 or more: a heartbeat
        /// simply returns, and any other message waits two seconds and then rechecks. The count
        /// includes the caller itself, so a value above 1 means another send is still running, and
        /// the call throws. In every case the finally block undoes the increment.
        /// </summary>
        public override async Task ProcessMessageAsync(IMessageContext context, CancellationToken cancellationToken)
        {
            try
            {
                //ensure only one message is sent at any one time.
                int threadNumber = Interlocked.Increment(ref _numOperationsInProgress);
                if (threadNumber > 1)
                {
                    if (ReferenceEquals(context.Message, _heartbeatMessage))
                    {
                        return;
                    }
                    await Task.Delay(2000, cancellationToken);
                    if (Interlocked.CompareExchange(ref _numOperationsInProgress, 0, 0) > 1)
                    {
                        throw new Exception("Only a single HL7 message can be sent at one time");
                    }
                }

                //send the message
                List<string> continuationMessages = null;
                // The context's string form is the message body that is sent or split.
                string messageBody = context.ToString();
                if (Configuration.EnableContinuationMessageSupport)
                {
                    var msg = new HL7Message(messageBody);
                    if (Configuration.EnableSplitByLines)
                    {
                        // Lines are counted as segments; the message is split only when it has
                        // more segments than the configured maximum.
                        if (msg.Segments.Count > Configuration.MaximumNumLinesPerMessage)
                        {
                            continuationMessages = HL7ContinuationSplitter.SplitByLines(msg, Configuration.MaximumNumLinesPerMessage, Configuration.ContinuationForwardPointerPath, Configuration.ContinuationBackPointerPath, Configuration.IncludePIDSegmentInContinuation, Configuration.IncludeEVNSegmentInContinuation);
                        }
                    }
                    else
                    {
                        // Size is measured in bytes of the framing encoding. For example, a 64 KB
                        // limit means more than 65536 bytes triggers a split.
                        int length = _client.Framing.Encoding.GetByteCount(messageBody);
                        if (length > Configuration.MaximumMessageSizeInKB * 1024)
                        {
                            continuationMessages = HL7ContinuationSplitter.SplitBySize(msg, Configuration.MaximumMessageSizeInKB, _client.Framing.Encoding, Configuration.ContinuationForwardPointerPath, Configuration.ContinuationBackPointerPath, Configuration.IncludePIDSegmentInContinuation, Configuration.IncludeEVNSegmentInContinuation);
                        }
                    }
                    if (continuationMessages != null)
                    {
                        context.WriteEvent(EventSeverity.Info, "Outgoing message split into {0} continuation messages.", continuationMessages.Count);
                        for (int i = 0; i < continuationMessages.Count; i++)
                        {
                            string chunk = continuationMessages[i];
                            // Only the last chunk forwards acks. The loop stops at the first chunk
                            // that returns false, either because there is no client or because the
                            // ack met the error condition.
                            if (!(await SendHL7MessageAsync(chunk, context, i == continuationMessages.Count - 1, cancellationToken))) break;
                        }
                    }
                }
                // Also covers the case where splitting is enabled but the message is under the
                // limit.
                if (continuationMessages == null)
                {
                    await SendHL7MessageAsync(messageBody, context, true, cancellationToken);
                }
            }
            finally
            {
                // The timer restarts only when no send remains and more than the minimum time has
                // passed since the last restart. With a 60000 minimum, a send 30 s after a restart
                // leaves the timer alone. A send at 90 s pushes the next heartbeat to a full
                // interval after that.
                int i = Interlocked.Decrement(ref _numOperationsInProgress);
                if (i == 0 && _watch.ElapsedMilliseconds > _minTimeBeforeHeartbeatInMilliseconds)
                {
                    RestartHeartbeatTimer();
                }
            }
        }

        private void RestartHeartbeatTimer()
        {
            // Due time and period are both the interval, so heartbeats repeat while the channel is
            // quiet.
            _timer.Change(_heartbeatIntervalInMilliseconds, _heartbeatIntervalInMilliseconds);
            _watch.Restart();
        }

        /// <summary>
        /// Adapts the client's event signature to the parameterless status refresh.
        /// </summary>
        private void OnConnected(HL7Client client)
        {
            OnConnected();
        }

        private void OnConnected()
        {
            // The status text is always host:port; only the colour reflects whether the client is
            // connected.
            DisplayStatus.Set(this, String.Format("{0}:{1}", Configuration.Destination.Host, Configuration.Destination.Port), _client != null && _client.Connected ? "LightGreen" : "White");
        }

        private void OnConnectionClosed(HL7Client client)
        {
            // Only logs; the displayed status is left unchanged.
            Logger.Warn(5647, String.Format("Connection to {0} closed.", client));
        }

        /// <summary>
        /// Retries are always requested. On the first failure (TotalRetries 0) it waits 5 s without
        /// logging. Later failures wait 60 s, log an error at retry 1 and every multiple of 5 and a
        /// warning otherwise, and turn the status Orange. For example, retries=3 gives a warning
        /// and retries=10 an error.
        /// </summary>
        public override void OnError(IMessageContext context, Alrora.Core.ErrorEventArgs args)
        {
            string message;

            args.ShouldRetry = true;

            if (args.TotalRetries != 0)
            {
                message = $"HL7 Send protocol error: {args.Exception.GetExceptionChain()} ({Configuration.Destination.Host}:{Configuration.Destination.Port}), retries={args.TotalRetries}";

                args.SleepTime = TimeSpan.FromSeconds(60);

                if (args.TotalRetries == 1 || args.TotalRetries % 5 == 0)
                {
                    Logger.Error(5036, message);
                }
                else
                {
                    Logger.WarnFormat(5268, message);
                }
            }
            else
            {
                args.SleepTime = TimeSpan.FromMilliseconds(5000);
                return;
            }

            DisplayStatus.Set(this, message, "Orange");
        }

        [AllowInvocation]
        public Task<List<string>> GetLocalEndpointsAsync()
        {
            // The DNS lookup runs on the thread pool and returns only IPv4 addresses as strings.
            return Task.Run(() =>
            {
                IPHostEntry localHostInfo = Dns.GetHostEntry(Dns.GetHostName());
                return localHostInfo.AddressList
                        .Where(e => e.AddressFamily == AddressFamily.InterNetwork)
                        .Select(e => e.ToString())
                        .ToList();
            });
        }

        [AllowInvocation]
        public Task<string> GetHl7LogLocationAsync()
        {
            return Task.Run(() =>
            {
                // Builds a path under the machine-wide application data folder.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AlroraV14", "HL7Capture");
            });
        }

        /// <summary>
        /// Returns false when there is no client or when the ack meets the error condition;
        /// otherwise returns true.
        /// </summary>
        private async Task<bool> SendHL7MessageAsync(string chunk, IMessageContext context, bool forwardAcks, CancellationToken cancellationToken)
        {
            HL7Client client = _client;
            if (client == null)
            {
                return false;
            }
            var msgEventArgs = new OutboundMessageEventArgs(client, context, chunk, forwardAcks);
            if (BeforeSendMessage != null)
            {
                BeforeSendMessage(this, msgEventArgs);
            }
            // The text sent is read back from the event args after BeforeSendMessage handlers have
            // run, not taken from chunk directly.
            await client.SendAsync(msgEventArgs.Message, cancellationToken);
            // The ack is read from the client after the send completes, so AfterSendMessage
            // handlers can see it.
            msgEventArgs.Ack = client.LastAck;
            if (AfterSendMessage != null)
            {
                AfterSendMessage(this, msgEventArgs);
            }
            context.WriteEvent(EventSeverity.Info, client.LastAck);
            if (ProcessAndEvaluateAck(context, client.LastAck))
            {
                // The context is filtered with this reason, and returning false stops any
                // remaining continuation chunks.
                context.FilterMessage(true, "Ack/Nack error condition triggered");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when ProcessAcks is on and the expression evaluates to true. Parse
        /// errors, evaluation errors and non-boolean results are caught, logged and treated as
        /// false, so a malformed ack never stops sending.
        /// </summary>
        bool ProcessAndEvaluateAck(IMessageContext context, string message)
        {
            try
            {
                if (Configuration.ProcessAcks)
                {
                    var hl7 = new HL7Message(message);
                    _resolver.Resolver = hl7;

                    //check for ack/nack conditions
                    if ((bool)Configuration.ExpressionEvaluator.Evaluate(_resolver))
                    {
                        if (Configuration.LogAsError)
                        {
                            Logger.ErrorFormat(5351, "Ack/Nack Error Condition Met ({0}): {1}", Configuration.ProcessAckExpression, message);
                        }
                        else
                        {
                            Logger.WarnFormat(5352, "Ack/Nack Error Condition Met ({0}): {1}", Configuration.ProcessAckExpression, message);
                        }
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(5353, "Unable to process the received ack:\n\nMessage: {0}\n\nAck: {1}\n\nError: {2}", context.MessageId, message, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Client exceptions and capture-log errors both end in the same "Protocol Logging Error"
        /// log entry.
        /// </summary>
        private void OnException(HL7Client client, Exception ex)
        {
            OnException(client, new ExceptionEventArg(ex));
        }

        private void OnException(object sender, ExceptionEventArg exEventArg)
        {
            Logger.ErrorFormat(5645, "Protocol Logging Error. {0}", exEventArg.Exception.GetExceptionChain());
        }

        private void OnProtocolLogEvent(object sender, HL7ClientProtocolEventArgs e)
        {
            // Logs the event text first, then, when present, the first e.Length bytes of the raw
            // data.
            _hl7Logger.Log(e.Message);
            if (e.Data != null)
            {
                _hl7Logger.Log(e.Data, 0, e.Length);
            }
        }
    }
}
