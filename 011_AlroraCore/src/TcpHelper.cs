using System;
using System.Net.Sockets;

namespace Alrora.Core
{
    public static class TcpHelper
    {
        /// <summary>
        /// Turns on TCP keep-alive for the socket with the given idle time and probe interval (ms).
        /// Where the platform does not take per-socket times, keep-alive is only switched on.
        /// </summary>
        public static void SetKeepAlive(Socket socket, uint keepAliveTime, uint keepAliveInterval)
        {
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);

            // tcp_keepalive { onoff, keepalivetime, keepaliveinterval } as three 32-bit values.
            var values = new byte[12];
            BitConverter.GetBytes(1u).CopyTo(values, 0);
            BitConverter.GetBytes(keepAliveTime).CopyTo(values, 4);
            BitConverter.GetBytes(keepAliveInterval).CopyTo(values, 8);
            try
            {
                socket.IOControl(IOControlCode.KeepAliveValues, values, null);
            }
            catch (PlatformNotSupportedException) { }
            catch (NotSupportedException) { }
            catch (SocketException) { }
        }
    }
}
