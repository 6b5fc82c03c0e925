using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core.HL7.Communication;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// This class implements a TCP/IP HL7 client.
    /// </summary>
    public class HL7Client
    {
        #region Events

        /// <summary>
        /// This delegate is used for HL7Client.AckReceived event.
        /// </summary>
        /// <param name="client">HL7Client that invokes the event</param>
        /// <param name="ack">Ack value</param>
        public delegate void AckReceivedDelegate(HL7Client client, String ack);

        /// <summary>
        /// Raised when an ACK is received.
        /// </summary>
        public event AckReceivedDelegate AckReceived;

        /// <summary>
        /// This delegate is used for HL7Client.OnException event.
        /// </summary>
        /// <param name="client">HL7Client that invokes the event</param>
        /// <param name="ex">Exception that occurred and raising the event</param>
        public delegate void ExceptionDelegate(HL7Client client, Exception ex);

        /// <summary>
        /// Raised when there is an error connecting to or sending/receiving data from
        /// the server. If subscriber to this event returns, the HL7Client throws the
        /// exception to the caller.
        /// </summary>
        public event ExceptionDelegate OnException;

        /// <summary>
        /// This delegate is used for HL7Client.OnConnected event.
        /// </summary>
        /// <param name="client">HL7Client that invokes the event</param>
        public delegate void ConnectedDelegate(HL7Client client);

        /// <summary>
        /// Raised when the connection is established. This event is not raised when the
        /// client is already connected and there is no need to reconnect before communication.
        /// </summary>
        public event ConnectedDelegate OnConnected;

        /// <summary>
        /// This delegate is used for HL7Client.OnConnectionClosed event.
        /// </summary>
        /// <param name="client">HL7Client that invokes the event</param>
        public delegate void ConnectionClosedDelegate(HL7Client client);

        /// <summary>
        /// Raised when the connection is closed.
        /// </summary>
        public event ConnectionClosedDelegate OnConnectionClosed;

        /// <summary>
        /// Raised when protocol log events are available when LogLevel is set.
        /// </summary>
        public event EventHandler<HL7ClientProtocolEventArgs> OnProtocolLogEvent;

        #endregion Events

        /// <summary>
        /// A custom exception class for wrapping exceptions
        /// </summary>
        internal class HL7ClientException : Exception
        {
            public HL7ClientException(Exception ex)
                : base(ex.Message, ex) { }
        }

        /// <summary>
        /// TcpClient
        /// </summary>
        private TcpClient tc;

        /// <summary>
        /// NetworkStream or SslStream used by the tcp client
        /// </summary>
        private Stream stream;

        /// <summary>
        /// Remote end point with which we are communicating
        /// </summary>
        private IPEndPoint rep;

        /// <summary>
        /// Determines whether to use a fixed local endpoint
        /// </summary>
        private readonly bool useLocalEndpoint;

        #region Private Buffer

        // Buffer used when sending and receiving data
        private readonly Buffer<byte> buffer = new Buffer<byte>();

        // Local endpoint usef when opening the underlying TcpClient socket with a specific source
        // port. Port = 0 means randomly choose an available source port.
        private IPEndPoint lep = new IPEndPoint(IPAddress.None, 0);

        #endregion Private Buffer

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="endPoint">Remote endpoint</param>
        public HL7Client(IPEndPoint endPoint)
        {
            // Applies defaults: framing, 10000 ms send and receive timeouts, 65536/32768 byte
            // socket buffers and a 131072 byte buffer cap.
            SetDefaults(endPoint);
            tc = new TcpClient();
        }

        /// <summary>
        /// Alternative constructor with (IPAdress, Port) as parameters
        /// </summary>
        /// <param name="ipAddress">Remote IPAddress</param>
        /// <param name="port">Remote port</param>
        public HL7Client(IPAddress ipAddress, int port) : this(new IPEndPoint(ipAddress, port)) { }

        /// <summary>
        /// Constructor with the local and remote IPEndPoints
        /// </summary>
        /// <param name="localEndpoint">Local IPEndPoint</param>
        /// <param name="remoteEndpoint">Remote IPEndPoint</param>
        public HL7Client(IPEndPoint localEndpoint, IPEndPoint remoteEndpoint)
        {
            SetDefaults(remoteEndpoint);
            if (localEndpoint != null)
            {
                useLocalEndpoint = true;
                lep = localEndpoint;
            }
            // Binding to a local endpoint happens at construction, so the same endpoint is reused
            // by Close when it recreates the client.
            tc = useLocalEndpoint ? new TcpClient(lep) : new TcpClient();
        }

        private void SetDefaults(IPEndPoint c)
        {
            Framing = MessageFraming.Default;
            SendTimeout = 10000;
            ReceiveTimeout = 10000;
            SendBufferSize = 65536;
            ReceiveBufferSize = 32768;
            MaximumBufferSize = 131072;
            RemoteEndPoint = c;
        }

        #region Parameters

        /// <summary>
        /// Message Framing. Defaults to VT...FS\r
        /// </summary>
        public MessageFraming Framing { get; set; }

        /// <summary>
        /// Send timeout in milliseconds 
        /// </summary>
        public int SendTimeout { get; set; }

        /// <summary>
        /// Receive timeout in milliseconds
        /// </summary>
        public int ReceiveTimeout { get; set; }

        /// <summary>
        /// Send Buffer Size
        /// </summary>
        public int SendBufferSize { get; set; }

        /// <summary>
        /// Receive Buffer Size
        /// </summary>
        public int ReceiveBufferSize { get; set; }

        /// <summary>
        /// Max buffer size to reserve. This is used to put a cap on the maximum memory
        /// allocation. In other cases, we may be receiving the complete available
        /// buffer when the underlying stream is closed, for ex. The buffer has to
        /// allocate the maximum available beforehand. This could result in a very
        /// huge memory allocation, e.g. if ReceiveBufferSize tends to be 2GB.
        /// </summary>
        public int MaximumBufferSize { get; set; }

        /// <summary>
        /// Last ACK received
        /// </summary>
        public string LastAck { get; private set; }

        /// <summary>
        /// Remote endpoint
        /// </summary>
        public IPEndPoint RemoteEndPoint
        {
            get { return rep; }
            set { rep = value; }
        }

        /// <summary>
        /// The local endpoint which was actually used when opening the socket.
        /// </summary>
        public EndPoint LocalEndPoint
        {
            get { return lep; }
        }

        /// <summary>
        /// SSL flag. Set to True to use SSL. Defaults to False.
        /// </summary>
        public bool UseSsl { get; set; }

        /// <summary>
        /// KeepAlive flag. Defaults to False.
        /// </summary>
        public bool KeepAlive { get; set; }

        /// <summary>
        /// NoDelay flag. Defaults to False
        /// </summary>
        public bool NoDelay { get; set; }

        /// <summary>
        /// DontLinger flag. Defaults to False
        /// </summary>
        public bool DontLinger { get; set; }

        /// <summary>
        /// Sets the desired level of details of protocol logging
        /// </summary>
        public ProtocolLogLevel LogLevel { get; set; }

        /// <summary>
        /// Gets or sets the certificate hash as a hex-string. This value is used for
        /// server certificate validation if server presented an untrusted certificate
        /// </summary>
        public string SslCertificateHashString { get; set; }

        #endregion Parameters

        /// <summary>
        /// Syncrhonous Send
        /// </summary>
        /// <param name="message">Message</param>
        public void Send(string message)
        {
            SendAsync(message, CancellationToken.None).Wait();
        }

        /// <summary>
        /// Asynchronous Send using cancellation tokens
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <returns>Task</returns>
        public async Task SendAsync(string message, CancellationToken cancellationToken)
        {
            // Cleared before sending so a failed send never leaves the previous message's ACK
            // visible.
            LastAck = null;
            try
            {
                if (String.IsNullOrEmpty(message))
                    ThrowException(new ArgumentException("message cannot be empty", "message"));

                await WriteAsync(message, cancellationToken).ConfigureAwait(false);
            }
            catch (HL7ClientException)
            {
                // The exception was already reported through OnException, so it is rethrown
                // without raising the event a second time.
                Close();
                throw; // Simply rethrow
            }
            catch (Exception ex)
            {
                // Any failure leaves the connection in an unknown state, so it is closed and the
                // next send reconnects.
                Close();
                ThrowException(ex);
            }
        }

        /// <summary>
        /// Returns true if the underlying tcpClient is connected
        /// </summary>
        public bool Connected
        {
            get
            {
                try
                {
                    TcpClient client = tc;
                    // A null client or socket counts as disconnected, because the null-propagated
                    // value falls back to true and is negated.
                    if (!client?.Client?.Connected ?? true)
                        return false;
                    // When no data is readable the socket is still open. A readable socket either
                    // has pending data or has been closed by the peer, and the peek below tells
                    // the two apart.
                    if (!client.Client.Poll(0, SelectMode.SelectRead))
                        return true;
                    byte[] buff = new byte[1];
                    // A peek returning 0 bytes means the peer closed gracefully; peeking leaves
                    // any pending data in the socket.
                    return tc.Client.Receive(buff, SocketFlags.Peek) != 0;
                }
                catch
                {
                    // Any socket error while probing is reported as disconnected, not thrown.
                    return false;
                }
            }
        }

        /// <summary>
        /// A delegate to perform trusted certificate validation.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="certificate">Certificate</param>
        /// <param name="chain">X509Chain</param>
        /// <param name="sslPolicyErrors">SslPolicyErrors</param>
        /// <returns>Boolean</returns>
        public bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // Certificates that pass normal validation are accepted. Otherwise the certificate is
            // accepted only if its hash equals the configured hex string, compared
            // case-sensitively as returned by GetCertHashString.
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;

            var hash = certificate.GetCertHashString();

            return hash == SslCertificateHashString;
        }

        /// <summary>
        /// Connect to the remote server
        /// </summary>
        public async Task Connect()
        {
            var logEvent = (LogLevel != ProtocolLogLevel.None) ? new HL7ClientProtocolEventArgs(this) : null;
            await Connect(logEvent).ConfigureAwait(false);
        }

        /// <summary>
        /// Connect to the remote server, publishing protocol events with the given log event
        /// </summary>
        /// <param name="logEvent">HL7ClientProtocolEventArgs, or null when logging is off</param>
        private async Task Connect(HL7ClientProtocolEventArgs logEvent)
        {
            // Connecting is skipped when the socket is still connected, which lets successive
            // sends reuse one connection and suppresses OnConnected. A connection the server has
            // closed is closed here too, so a fresh client connects again.
            if (!Connected)
            {
                if (tc.Connected)
                    Close();
                tc.SendTimeout = SendTimeout;
                tc.ReceiveTimeout = ReceiveTimeout;
                tc.SendBufferSize = SendBufferSize;
                tc.ReceiveBufferSize = ReceiveBufferSize;
                if (logEvent != null)
                {
                    LogEvent(logEvent, HL7ClientLogEventType.ConnectionInitiate,
                        "{0}, SendTimeout = {1}, ReceiveTimeout = {2}, SendBufferSize = {3}, ReceiveBufferSize = {4}, KeepAlive = {5}, NoDelay = {6}, DontLinger = {7}",
                                          RemoteEndPoint, SendTimeout, ReceiveTimeout, SendBufferSize, ReceiveBufferSize,
                                          KeepAlive, NoDelay, DontLinger);
                }
                try
                {
                    await tc.ConnectAsync(rep.Address, rep.Port).ConfigureAwait(false);
                    // Records the local endpoint actually bound, including the port chosen when
                    // port 0 was requested.
                    lep = tc.Client.LocalEndPoint as IPEndPoint;
                }
                catch (Exception ex)
                {
                    ThrowException(ex);
                }
                if (logEvent != null)
                {
                    LogEvent(logEvent, HL7ClientLogEventType.ConnectionComplete, "Local End Point = {0}",
                              LocalEndPoint);
                }

                // Set the keepalive paramaters
                if (KeepAlive)
                    TcpHelper.SetKeepAlive(tc.Client, 60000, 10000);

                // Do not block the underlying socket in case we explicitly close the connection
                if (DontLinger)
                    tc.LingerState = new LingerOption(true, 0);

                tc.NoDelay = NoDelay;

                if (UseSsl)
                {
                    // The certificate callback reads SslCertificateHashString at handshake time,
                    // so the property must be set before connecting.
                    var ssl = new SslStream(tc.GetStream(), false, 
                        ValidateServerCertificate, null);

                    stream = ssl;
                    
                    if (logEvent != null)
                    {
                        LogEvent(logEvent, HL7ClientLogEventType.AuthenticateInitiate);
                    }
                    try
                    {
                        // The remote address alone is passed as the target host name, so normal
                        // name validation can match a certificate issued for that address.
                        await ssl.AuthenticateAsClientAsync(rep.Address.ToString())
                            .ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        ThrowException(ex);
                    }
                    if (logEvent != null)
                    {
                        LogEvent(logEvent, HL7ClientLogEventType.AuthenticateComplete);
                    }
                }
                else
                {
                    stream = tc.GetStream();
                }
                if (OnConnected != null)
                    OnConnected(this);
            }
        }

        /// <summary>
        /// Close the connection
        /// </summary>
        public void Close()
        {
            var logEvent = (LogLevel != ProtocolLogLevel.None) ?
                new HL7ClientProtocolEventArgs(this) : null;
            if (logEvent != null)
            {
                LogEvent(logEvent, HL7ClientLogEventType.ConnectionClosing);
            }

            if (stream != null)
            {
                try
                {
                    stream.Close();
                    // Stream is cleared only on a successful close; if closing fails, the old
                    // reference is kept until the next connect replaces it.
                    stream = null;
                }
                catch (Exception ex)
                {
                    if (OnException != null)
                    {
                        OnException(this, new Exception("Error while closing NetworkStream", ex));
                    }
                }
            }

            if (tc != null)
            {
                try
                {
                    tc.Close();
                }
                catch (Exception ex)
                {
                    if (OnException != null)
                    {
                        OnException(this, new Exception("Error while closing Socket", ex));
                    }
                }

                // OnConnectionClosed is raised even if closing the socket threw, because tc is
                // always non-null here.
                if (OnConnectionClosed != null)
                    OnConnectionClosed(this);
            }

            if (logEvent != null)
            {
                LogEvent(logEvent, HL7ClientLogEventType.ConnectionClosed);
            }

            // A closed TcpClient cannot be reopened, so a fresh one is created for the next
            // connection, bound to the same local endpoint when one was configured.
            tc = useLocalEndpoint ?
                new TcpClient(lep) : new TcpClient();
        }

        /// <summary>
        /// Gets the string representation of the object
        /// </summary>
        /// <returns>string representation</returns>
        public override string ToString()
        {
            return String.Format("{0} ({1})", RemoteEndPoint, tc.Connected ? "connected" : "disconnected");
        }

        /// <summary>
        /// Throws a runtime exception. If caller attaches an event handler - OnException event
        /// then the exceptions are raised as events.
        /// </summary>
        /// <param name="ex">Exception</param>
        private void ThrowException(Exception ex)
        {
            // With no subscriber the original exception propagates unchanged. With a subscriber,
            // the handler runs first and a wrapped HL7ClientException is thrown, so callers always
            // see an exception either way.
            if (OnException == null)
                throw ex;

            OnException(this, ex);

            // Wrap the original exception in our inner exception
            throw new HL7ClientException(ex);
        }

        /// <summary>
        /// Log the ACK if there are subscribers connected to OnProtocolLogEvent event handler
        /// </summary>
        private void LogEvent(HL7ClientProtocolEventArgs logEvent, byte[] buffer, int size)
        {
            // The raw ACK bytes are attached only at Full level; lower levels log only the size.
            if (LogLevel != ProtocolLogLevel.None && OnProtocolLogEvent != null)
            {
                logEvent.Set(String.Format("ACK Received, size = {0} bytes", size),
                             LogLevel == ProtocolLogLevel.Full ? buffer : null, size);
                OnProtocolLogEvent(this, logEvent);
            }
        }

        /// <summary>
        /// Publish the event if there are subscribers connected to OnProtocolLogEvent event handler
        /// </summary>
        private void LogEvent(HL7ClientProtocolEventArgs logEvent, HL7ClientLogEventType currentEvent,
                              string message = null, params object[] args)
        {
            if (LogLevel == ProtocolLogLevel.None || OnProtocolLogEvent == null)
                return;
            try
            {
                logEvent.EventType = currentEvent;
                var builder = new StringBuilder();
                builder.Append(logEvent.EventType);
                builder.Append(" ");
                if (args != null && args.Length > 0)
                {
                    // Format arguments are applied only when present, so a message containing
                    // braces with no arguments is appended as-is rather than parsed as a format
                    // string.
                    builder.AppendFormat(message ?? String.Empty, args);
                }
                else
                {
                    builder.Append(message);
                }
                logEvent.Set(builder.ToString());
                OnProtocolLogEvent(this, logEvent);
            }
            catch (Exception)
            {
                //Do nothing; may be due to the decreased log payload size
            }
        }

        /// <summary>
        /// Sends data against the configured TCP connection.
        /// </summary>
        /// <param name="data">data to send</param>
        /// <param name="token">CancellationToken</param>
        private async Task WriteAsync(string data, CancellationToken token)
        {
            var logEvent = (LogLevel != ProtocolLogLevel.None) ? new HL7ClientProtocolEventArgs(this) : null;

            await Connect(logEvent).ConfigureAwait(false);

            // The shared buffer is reset per call, so concurrent sends on one instance would
            // corrupt each other's data.
            buffer.Length = 0;
            buffer.EnsureSpaceAvailable(MaximumBufferSize);
            // Caps each chunk of characters so the encoded bytes plus start frame, end frame and a
            // possible trailing carriage return fit in the reserved space; the extra 1 leaves room
            // for that carriage return.
            var maxDataBytes = (buffer.SpaceAvailable - Framing.StartFrameBytes.Length - Framing.EndFrameBytes.Length - 1) / Framing.Encoding.GetMaxByteCount(1);
            buffer.Append(Framing.StartFrameBytes, 0, Framing.StartFrameBytes.Length);

            var dataBytes = 0;

            while (dataBytes < data.Length)
            {
                // Takes at most maxDataBytes characters per pass; a message longer than that is
                // written in several stream writes, with the start frame only in the first and the
                // end frame only in the last.
                var bytes = Math.Min(maxDataBytes, data.Length - dataBytes);
                var totalBytes = Framing.Encoding.GetBytes(data, dataBytes, bytes,
                                                  buffer.Array, buffer.Length);
                buffer.Length += totalBytes;
                dataBytes += bytes;

                if (dataBytes == data.Length) // Append everything in the last segment
                {
                    // Ensures the payload ends with a carriage return before the end frame, adding
                    // one only when the message does not already end with it.
                    if (data.Length > 0 && data[data.Length - 1] != '\r')
                    {
                        buffer.Length += Framing.Encoding.GetBytes("\r", 0, 1,
                                                  buffer.Array, buffer.Length);
                    }
                    buffer.Append(Framing.EndFrameBytes);
                }

                if (logEvent != null)
                {
                    LogEvent(logEvent, HL7ClientLogEventType.StreamWriteInitiate, "Writing {0} bytes", buffer.Length);
                }

                using (var cts = new CancellationTokenSource(SendTimeout))
                {
                    try
                    {
                        // Set the write time out on the ssl/network stream. We could close the stream
                        // here if timed out, however the underlying task will continue to block... not
                        // sure how to gracefully cancel/terminate a write task on the stream.
                        var ctr = cts.Token;
                        // Closing the stream when the timeout fires forces the pending write to
                        // fail, because cancelling the token alone may not interrupt a blocked
                        // network write. The stream is then unusable and SendAsync closes the
                        // connection.
                        ctr.Register(stream.Close);
                        await stream.WriteAsync(buffer.Array, 0, buffer.Length, cts.Token).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        // A cancelled token means the failure came from the timeout closing the
                        // stream, so the resulting I/O error is replaced with a timeout message.
                        if (cts.IsCancellationRequested)
                            ex = new Exception(String.Format("Failed to send message in configured time of {0}ms", SendTimeout));
                        ThrowException(ex);
                    }
                }

                if (logEvent != null)
                {
                    LogEvent(logEvent, HL7ClientLogEventType.StreamWriteComplete);
                }

                // The buffer is reset after each chunk so the next chunk is encoded from offset 0.
                buffer.Length = 0;
            }

            // Prepare the buffer for incoming data
            buffer.Length = 0;

            string ack;
            while (true)
            {
                if (logEvent != null)
                {
                    LogEvent(logEvent, HL7ClientLogEventType.StreamReadInitiate);
                }

                int bytesRead = 0;
                using (var cts = new CancellationTokenSource(ReceiveTimeout))
                {
                    try
                    {
                        // Set the read time out on the ssl/network stream. We could close the stream
                        // here if timed out, however the underlying task will continue to block... not
                        // sure how to gracefully cancel/terminate a read task on the stream.
                        var ctr = cts.Token;
                        // Same as for writing: the stream is closed on timeout so a blocked read
                        // completes with an error instead of hanging.
                        ctr.Register(stream.Close);

                        // Reads into the space after bytes already received, so partial ACK
                        // fragments accumulate across iterations.
                        bytesRead = await stream.ReadAsync(buffer.Array, buffer.Length, buffer.SpaceAvailable, cts.Token)
                            .ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        if (cts.IsCancellationRequested)
                            ex = new Exception(String.Format("Ack not received within the configured time of {0}ms", ReceiveTimeout));
                        ThrowException(ex);
                    }
                }

                if (logEvent != null)
                {
                    LogEvent(logEvent, HL7ClientLogEventType.StreamReadComplete, "{0} bytes read", bytesRead);
                }

                // A read of zero bytes means the server closed its side of the connection.
                if (bytesRead <= 0)
                    ThrowException(new Exception(String.Format("Server shutdown {0}", RemoteEndPoint)));

                buffer.Length += bytesRead;

                // Stops accumulating when the received data reaches the cap without a complete
                // frame, so a peer that never sends an end frame cannot grow the buffer unbounded.
                if (buffer.Length >= MaximumBufferSize)
                    ThrowException(new Exception(String.Format("Invalid ACK received. Message size = {0}", buffer.Length)));

                // Searches backward from the last received byte for the end frame, so a frame
                // split across reads is detected only once its final bytes arrive; until then the
                // loop reads again into the same buffer.
                int endOffset = buffer.Array.ReverseFind(buffer.Length - 1, buffer.Length, Framing.EndFrameBytes);
                if (endOffset < 0)
                {
                    if (logEvent != null)
                    {
                        LogEvent(logEvent, HL7ClientLogEventType.AckEndOfMessageNotFound);
                    }
                    continue;
                }

                // Find returns -1 when the start frame is absent, so adding 1 turns "not found"
                // into 0 and otherwise yields the offset of the first byte after the start frame.
                int startOffset = buffer.Array.Find(Framing.StartFrameBytes) + 1;
                if (startOffset == 0)
                {
                    if (logEvent != null)
                    {
                        LogEvent(logEvent, HL7ClientLogEventType.AckStartOfMessageNotFound);
                    }
                    continue;
                }

                if (logEvent != null)
                {
                    LogEvent(logEvent, buffer.Array, buffer.Length);
                }

                // Decode the response string
                ack = Framing.Encoding.GetString(buffer.Array, startOffset, endOffset - startOffset);
                // Leaves the loop only once both frame markers are found; the decoded ACK is then
                // published through LastAck and AckReceived.
                break;
            }

            LastAck = ack;

            if (AckReceived != null)
                AckReceived(this, ack);
        }
    }
}
