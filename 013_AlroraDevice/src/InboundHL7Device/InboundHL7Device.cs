using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Core.HL7.Communication;
using Alrora.Share;

namespace Alrora.Device.InboundHL7Device
{
    /// <summary>
    /// MLLP listener: accepts HL7 senders on the configured ports, posts every framed message on
    /// the channel and answers it with an ACK (or an error ACK when posting fails).
    /// </summary>
    [DevicePlugin("HL7 Inbound Device", "Receives HL7 messages over TCP/MLLP and acknowledges them", DeviceDefinitionFlags.Source, null, typeof(HL7Message), typeof(InboundHL7DeviceConfigurationFactory))]
    public class InboundHL7Device : VelreVanBaseDevice<InboundHL7DeviceConfiguration>, IInboundHL7Device
    {
        private static readonly string LogFileDirectory = Path.Combine(AssemblyResolver.RootDirectory, "HL7Capture");

        private readonly object _syncRoot = new object();
        private readonly List<TcpListener> _listeners = new List<TcpListener>();
        private readonly List<HL7ConnectionInfo> _connections = new List<HL7ConnectionInfo>();
        private readonly ContinuationManager _continuationManager = new ContinuationManager();
        private readonly HL7PathResolver _resolver = new HL7PathResolver();
        private CancellationTokenSource _cts;
        private MessageFraming _framing;

        public override bool DeviceChangesMessage => false;

        public override void Start()
        {
            lock (_syncRoot)
            {
                if (_cts != null) return;

                if (Configuration.ListeningPorts.Count == 0)
                {
                    throw new Exception("No listening port has been configured for the HL7 Inbound Device.");
                }

                _framing = Configuration.MessageFraming.GetMessageFraming();
                if (Configuration.ContinuationMode != ContinuationMode.Off)
                {
                    _continuationManager.Initialize(Configuration.ContinuationBackPointerPath, Configuration.ContinuationForwardPointerPath, Configuration.ContinuationMode == ContinuationMode.Interpretive);
                }

                IPAddress address = Configuration.UseIPv6 ? IPAddress.IPv6Any : IPAddress.Any;
                if (Configuration.NetworkInterface == NetworkInterfaces.SpecificInterface)
                {
                    if (!IPAddress.TryParse(Configuration.SpecificInterface, out address))
                    {
                        address = Dns.GetHostEntry(Configuration.SpecificInterface).AddressList.First(a => a.AddressFamily == (Configuration.UseIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork));
                    }
                }

                _cts = new CancellationTokenSource();
                try
                {
                    foreach (int port in Configuration.ListeningPorts)
                    {
                        var listener = new TcpListener(address, port);
                        listener.Start();
                        _listeners.Add(listener);
                        AcceptLoopAsync(listener, _cts.Token);
                    }
                }
                catch
                {
                    StopListening();
                    throw;
                }

                DisplayStatus.Set(this, "Listening on " + string.Join(", ", Configuration.ListeningPorts), "LightGreen");
            }
        }

        public override void Stop()
        {
            lock (_syncRoot)
            {
                StopListening();
            }
            DisplayStatus.Set(this, "", "White");
        }

        private void StopListening()
        {
            _cts?.Cancel();
            _cts = null;
            foreach (var listener in _listeners)
            {
                try { listener.Stop(); } catch { }
            }
            _listeners.Clear();
            HL7ConnectionInfo[] connections;
            lock (_connections)
            {
                connections = _connections.ToArray();
                _connections.Clear();
            }
            foreach (var connection in connections)
            {
                connection.Shutdown();
            }
        }

        private async void AcceptLoopAsync(TcpListener listener, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception ex)
                {
                    if (!token.IsCancellationRequested)
                    {
                        Logger.ErrorFormat(5410, "Error accepting a connection. {0}", ex.GetExceptionChain());
                    }
                    return;
                }

                if (!IsAcceptedHost(client))
                {
                    Logger.WarnFormat(5411, "Connection from {0} rejected: the host is not in the accepted host list.", client.Client.RemoteEndPoint);
                    client.Close();
                    continue;
                }

                var connection = new HL7ConnectionInfo(client, ProtocolLogFile(client), Configuration.ProtocolLogLevel);
                connection.EventArgs.Set(ProtocolEventType.ConnectionAccepted, client.Client.RemoteEndPoint.ToString());
                lock (_connections)
                {
                    if (Configuration.ClientCardinalityMode == ClientCardinalityMode.SingleCloseExisting)
                    {
                        _connections.ForEach(c => c.Shutdown());
                        _connections.Clear();
                    }
                    else if (Configuration.ClientCardinalityMode != ClientCardinalityMode.Multiple && _connections.Count > 0)
                    {
                        connection.EventArgs.Set(ProtocolEventType.ConnectionRejected, "Only a single connection is allowed.");
                        connection.Shutdown();
                        continue;
                    }
                    _connections.Add(connection);
                }
                connection.OnShutdown += (s, e) => { lock (_connections) _connections.Remove(connection); };
                Task.Run(() => ReceiveLoopAsync(connection, token));
            }
        }

        private bool IsAcceptedHost(TcpClient client)
        {
            if (string.IsNullOrWhiteSpace(Configuration.AcceptedHostList)) return true;
            var remote = ((IPEndPoint)client.Client.RemoteEndPoint).Address;
            foreach (var host in Configuration.AcceptedHostList.Split(new[] { ',', ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                IPAddress address;
                if (IPAddress.TryParse(host, out address))
                {
                    if (address.Equals(remote)) return true;
                }
                else
                {
                    try
                    {
                        if (Dns.GetHostEntry(host).AddressList.Any(a => a.Equals(remote))) return true;
                    }
                    catch
                    {
                    }
                }
            }
            return false;
        }

        private string ProtocolLogFile(TcpClient client)
        {
            if (Configuration.ProtocolLogLevel == ProtocolLogLevel.None) return null;
            Directory.CreateDirectory(LogFileDirectory);
            var name = string.Format("In-{0} {1}.hl7", client.Client.LocalEndPoint, MessageChannel.ChannelName).Replace(":", " ");
            return Path.Combine(LogFileDirectory, FileUtility.CleanFileName(name));
        }

        private async Task ReceiveLoopAsync(HL7ConnectionInfo connection, CancellationToken token)
        {
            try
            {
                var client = connection.Client;
                client.NoDelay = Configuration.NoDelay;
                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, Configuration.KeepAlive);
                Stream stream = client.GetStream();
                if (Configuration.UseSsl)
                {
                    var ssl = new SslStream(stream, false);
                    await ssl.AuthenticateAsServerAsync(Configuration.SslCertificate, false, SslProtocols.Tls12, false);
                    stream = ssl;
                }
                connection.Stream = stream;
                connection.Status = ConnectionStatus.Connected;

                var startFrame = _framing.StartFrameBytes ?? new byte[0];
                var endFrame = _framing.EndFrameBytes ?? new byte[0];
                int maximumSize = Configuration.MaxMessageSizeInKB * 1024;
                var received = new List<byte>(4096);
                var buffer = new byte[8192];
                int consecutiveErrors = 0;

                while (!token.IsCancellationRequested && !connection.Disposed)
                {
                    connection.Status = received.Count == 0 ? ConnectionStatus.WaitingForMessageStart : ConnectionStatus.LookingForMessageEnd;
                    int read = await stream.ReadAsync(buffer, 0, buffer.Length, token);
                    if (read == 0)
                    {
                        connection.EventArgs.Set(ProtocolEventType.ConnectionEndedByClient, connection.ToString());
                        break;
                    }
                    connection.LastActivityUtc = DateTime.UtcNow;
                    connection.Log(buffer, 0, read);
                    received.AddRange(buffer.Take(read));

                    int start, end;
                    while ((start = IndexOf(received, startFrame, 0)) >= 0 && (end = IndexOf(received, endFrame, start + startFrame.Length)) >= 0)
                    {
                        var body = received.Skip(start + startFrame.Length).Take(end - start - startFrame.Length).ToArray();
                        received.RemoveRange(0, end + endFrame.Length);

                        string ack = await ProcessReceivedMessageAsync(_framing.Encoding.GetString(body), token);
                        consecutiveErrors = ack == null || ack.Contains("|AA|") ? 0 : consecutiveErrors + 1;
                        if (ack != null)
                        {
                            connection.Status = ConnectionStatus.SendingAck;
                            var ackBytes = startFrame.Concat(_framing.Encoding.GetBytes(ack)).Concat(endFrame).ToArray();
                            await stream.WriteAsync(ackBytes, 0, ackBytes.Length, token);
                            await stream.FlushAsync(token);
                        }
                        if (consecutiveErrors > 0 && Configuration.ErrorAction == ErrorActions.Disconnect)
                        {
                            connection.Status = ConnectionStatus.Aborting;
                            return;
                        }
                        if (Configuration.DisconnectAfterConsecutiveErrors > 0 && consecutiveErrors >= Configuration.DisconnectAfterConsecutiveErrors)
                        {
                            connection.Status = ConnectionStatus.Aborting;
                            return;
                        }
                    }

                    if (received.Count > maximumSize)
                    {
                        connection.EventArgs.Set(ProtocolEventType.ErrorMaxMessageSize, string.Format("The message exceeds {0} KB.", Configuration.MaxMessageSizeInKB));
                        Logger.ErrorFormat(5412, "Connection {0} closed: the message exceeds the maximum size of {1} KB.", connection, Configuration.MaxMessageSizeInKB);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                if (!token.IsCancellationRequested)
                {
                    connection.EventArgs.Set(ProtocolEventType.ErrorTcp, ex.Message);
                    Logger.WarnFormat(5413, "Connection {0} closed. {1}", connection, ex.GetExceptionChain());
                }
            }
            finally
            {
                connection.Shutdown();
            }
        }

        /// <summary>
        /// Posts one received message on the channel; returns the ACK to send, or null when no ACK
        /// is to be sent.
        /// </summary>
        private async Task<string> ProcessReceivedMessageAsync(string text, CancellationToken token)
        {
            foreach (var replacement in Configuration.StringReplacements)
            {
                text = replacement.Apply(text);
            }

            try
            {
                var message = new HL7Message(text);

                if (Configuration.ContinuationMode != ContinuationMode.Off)
                {
                    List<ContinuationItem> itemsToRemove = null;
                    var continuationType = _continuationManager.ProcessMessage(ref message, ref itemsToRemove);
                    if (continuationType == ContinuationType.Interm)
                    {
                        return Configuration.SendHL7Ack ? GenerateSuccessAckMessage(text, null) : null;
                    }
                    if (itemsToRemove != null)
                    {
                        _continuationManager.CleanupContinuationFiles(itemsToRemove);
                    }
                }

                _resolver.Resolver = message;
                if (Configuration.FilterRule != null && !Configuration.FilterRule.IsEmpty && (bool)Configuration.FilterRule.Evaluate(_resolver))
                {
                    if (Configuration.DiscardFilteredMessages)
                    {
                        return Configuration.SendHL7Ack ? GenerateSuccessAckMessage(text, null) : null;
                    }
                }

                var context = MessageChannel.CreateMessageContext(message);
                await MessageChannel.PostOnChannelAsync(context);

                if (Configuration.ErrorRule != null && !Configuration.ErrorRule.IsEmpty && (bool)Configuration.ErrorRule.Evaluate(_resolver))
                {
                    return GenerateErrorAckMessage(text, Configuration.ErrorCode, "Error condition met");
                }

                return Configuration.SendHL7Ack ? GenerateSuccessAckMessage(text, null) : null;
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(5414, "Error processing the received message. {0}", ex.GetExceptionChain());
                return Configuration.ErrorAction == ErrorActions.ACK ? GenerateErrorAckMessage(text, Configuration.ErrorCode, ex.Message) : null;
            }
        }

        private static int IndexOf(List<byte> data, byte[] pattern, int startIndex)
        {
            if (pattern.Length == 0) return data.Count > startIndex ? startIndex : -1;
            for (int i = startIndex; i <= data.Count - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        /// <summary>
        /// Builds the AA acknowledgement of an HL7 message: sender and receiver swapped, MSA-2 the
        /// control id of the message, MSA-3 the optional text.
        /// </summary>
        public static string GenerateSuccessAckMessage(string message, string textMessage)
        {
            return GenerateAckMessage(message, "AA", textMessage);
        }

        public static string GenerateErrorAckMessage(string message, string errorCode, string textMessage)
        {
            return GenerateAckMessage(message, string.IsNullOrWhiteSpace(errorCode) ? "AE" : errorCode, textMessage);
        }

        private static string GenerateAckMessage(string message, string ackCode, string textMessage)
        {
            var msh = (message ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(s => s.StartsWith("MSH", StringComparison.Ordinal));
            char separator = msh != null && msh.Length > 3 ? msh[3] : '|';
            var fields = msh != null ? msh.Split(separator) : new string[0];
            Func<int, string> field = i => i < fields.Length ? fields[i] : string.Empty;
            char component = field(1).Length > 0 ? field(1)[0] : '^';
            string trigger = field(8).Split(component).Skip(1).FirstOrDefault() ?? string.Empty;

            var ack = new StringBuilder();
            ack.Append("MSH").Append(separator).Append(field(1))
               .Append(separator).Append(field(4)).Append(separator).Append(field(5))
               .Append(separator).Append(field(2)).Append(separator).Append(field(3))
               .Append(separator).Append(DateTime.Now.ToString("yyyyMMddHHmmss"))
               .Append(separator)
               .Append(separator).Append("ACK").Append(string.IsNullOrEmpty(trigger) ? string.Empty : component + trigger)
               .Append(separator).Append("ACK").Append(field(9))
               .Append(separator).Append(field(10))
               .Append(separator).Append(field(11))
               .Append('\r')
               .Append("MSA").Append(separator).Append(ackCode).Append(separator).Append(field(9));
            if (!string.IsNullOrEmpty(textMessage))
            {
                ack.Append(separator).Append(textMessage.Replace(separator, ' ').Replace('\r', ' ').Replace('\n', ' '));
            }
            ack.Append('\r');
            return ack.ToString();
        }

        [AllowInvocation]
        public Task<string> GetHl7LogLocationAsync()
        {
            return Task.FromResult(LogFileDirectory);
        }
    }
}
