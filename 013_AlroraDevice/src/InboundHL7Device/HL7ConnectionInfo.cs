/*
 * Tracks the state of one accepted TCP connection: its endpoints, connect and last-activity times,
 * status, stream, cancellation source and a per-connection protocol log. Every field is filled in
 * at construction, from the TcpClient and the current UTC time. Status changes and Log calls write
 * to the protocol log unless its level is None. Shutdown, and Dispose through it, tears the
 * connection down once, in a fixed order: set the status, cancel the token, raise OnShutdown,
 * close the stream, close the client, then close the protocol log.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share.Logger;
using ExtensionMethods = Alrora.Core.ExtensionMethods;

namespace Alrora.Device.InboundHL7Device
{
    public class HL7ConnectionInfo : IDisposable
    {
        #region [ Fields ]

        private static readonly Logger logger = LogManager.GetLogger("HL7ConnectionInfo");
        readonly HL7ProtocolLogger _protocolLogger;

        #endregion

        #region [ Constructor ]

        internal HL7ConnectionInfo(TcpClient client, string connectionInfo, ProtocolLogLevel logLevel)
        {
            Client = client;
            LocalEndPoint = client.Client.LocalEndPoint;
            RemoteEndPoint = client.Client.RemoteEndPoint;

            // Both timestamps start at the same UTC instant, so a new connection shows no idle
            // time.
            ConnectionDateTime = LastActivityUtc = DateTime.UtcNow;

            EventArgs = new ProtocolEventEventArgs();
            Cts = new CancellationTokenSource();
            _protocolLogger = new HL7ProtocolLogger(connectionInfo) { LogLevel = logLevel };
            // Errors raised by the protocol logger are reported to the shared logger under id 5641
            // and are not rethrown to the caller.
            _protocolLogger.OnError += (_, e) => logger.ErrorFormat(5641, "Protocol Logging Error. {0}", e.Exception.GetExceptionChain());
        }

        #endregion

        #region [ Events ]
        public EventHandler OnShutdown;
        #endregion

        #region [ Properties ]

        internal CancellationTokenSource Cts { get; private set; }
        internal ProtocolEventEventArgs EventArgs { get; private set; }
        internal TcpClient Client { get; private set; }
        internal System.IO.Stream Stream { get; set; }

        public EndPoint LocalEndPoint { get; private set; }
        public EndPoint RemoteEndPoint { get; private set; }
        public DateTime ConnectionDateTime { get; internal set; }
        public bool Disposed { get; private set; }
        public bool CanReap { get; internal set; }
        public object Tag { get; set; }

        public DateTime LastActivityUtc
        {
            // The lock makes each read and write of the DateTime whole with respect to the others,
            // because LastActivityUtc may be read and updated from different threads.
            get { lock (_lock) { return _lastActivityUtc; } }
            internal set { lock (_lock) _lastActivityUtc = value; }
        }

        public ConnectionStatus Status
        {
            get { return _status; }
            internal set
            {
                // Setting the same status again returns early, so a repeated value writes no
                // duplicate log line.
                if (value == _status) return;
                _status = value;
                if (_protocolLogger.LogLevel != ProtocolLogLevel.None) Log(Status.ToString());
            }
        }

        #endregion

        #region [ Methods ]

        /// <summary>
        /// When the level is None, the message and its arguments are dropped without being
        /// formatted.
        /// </summary>
        public void Log(string message, params object[] args)
        {
            if (_protocolLogger.LogLevel != ProtocolLogLevel.None) _protocolLogger.Log(message, args);
        }

        public void Log(byte[] data, int offset, int length)
        {
            if (_protocolLogger.LogLevel != ProtocolLogLevel.None) _protocolLogger.Log(data, offset, length);
        }

        public override string ToString()
        {
            // RemoteEndPoint is captured at construction, so this still works after the client has
            // been closed.
            return RemoteEndPoint.ToString();
        }

        /// <summary>
        /// The TcpListener will call this when the Connection has been removed
        /// (because the client has closed), or the Shutdown() method has been called.
        /// </summary>
        public void Dispose()
        {
            Shutdown();
        }

        #endregion

        #region [ Private Methods ]
        // internal so that only the owner of the object can call this
        internal void Shutdown()
        {
            // Disposed is set before any teardown, so a second call returns at once, and so does a
            // re-entrant call such as an OnShutdown handler calling Dispose.
            if (Disposed)
            {
                return;
            }
            Disposed = true;

            // The status is set first, so the ShuttingDown line reaches the protocol log while
            // that log is still open.
            Status = ConnectionStatus.ShuttingDown;

            // By time this was called, it might already been cancelled by
            //  either client breaking connection or the program is ending.
            if (!Cts.IsCancellationRequested)
            {
                Cts.Cancel(false);
            }

            // Any exception from a handler is logged and swallowed, so the stream and client are
            // still closed.
            if (OnShutdown != null)
            {
                try
                {
                    OnShutdown(this, System.EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    logger.ErrorFormat(5408, "Error calling OnShutdown. {0}", ex.GetExceptionChain());
                }
            }

            // The stream and the client are closed in separate try blocks, so a failure closing
            // one does not skip closing the other or the protocol log.
            try
            {
                if (Stream != null)
                {
                    Stream.Close(); // Free up resources.
                }
            }
            catch (Exception ex)
            {
                string err = string.Format("Error Shutdown NetworkStream. {0}",  ex.GetExceptionChain());
                logger.Error(5430, err);
                Log(err);
            }

            try
            {
                Client.Close(); // If a new connection is handled on this port, Close() establishes a 2-minute delay before rebinding to the port.
            }
            catch (Exception ex)
            {
                string err = string.Format("Error closing TcpClient. {0}", ex.GetExceptionChain());
                logger.Error(5431, err);
                Log(err);
            }

            // The protocol log is closed last, after any close errors above have been written to
            // it.
            _protocolLogger.Close();
        }
        #endregion

        /// <summary>
        /// Guards only _lastActivityUtc.
        /// </summary>
        readonly object _lock = new object();
        DateTime _lastActivityUtc;
        ConnectionStatus _status;
    }
}
