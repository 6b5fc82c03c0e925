using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Alrora.Device.Tests
{
    /// <summary>An MLLP peer on 127.0.0.1: reads framed messages and answers each with an AA acknowledgement.</summary>
    internal sealed class MllpListener : IDisposable
    {
        private readonly TcpListener listener;
        public readonly BlockingCollection<string> Received = new BlockingCollection<string>();

        public MllpListener()
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptAsync);
        }

        public int Port { get; private set; }

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch { return; }
                var _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                foreach (var message in Mllp.ReadMessages(stream))
                {
                    Received.Add(message);
                    var controlId = message.Split('\r')[0].Split('|').ElementAtOrDefault(9) ?? string.Empty;
                    Mllp.Write(stream, "MSH|^~\\&|PEER||ALRORA||20240101120000||ACK|A" + controlId + "|P|2.3\rMSA|AA|" + controlId + "\r");
                }
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    internal static class Mllp
    {
        public static void Write(NetworkStream stream, string message)
        {
            var bytes = new[] { (byte)0x0b }.Concat(Encoding.ASCII.GetBytes(message)).Concat(new byte[] { 0x1c, 0x0d }).ToArray();
            stream.Write(bytes, 0, bytes.Length);
        }

        public static IEnumerable<string> ReadMessages(NetworkStream stream)
        {
            var buffer = new List<byte>();
            var chunk = new byte[4096];
            while (true)
            {
                int read;
                try { read = stream.Read(chunk, 0, chunk.Length); }
                catch { yield break; }
                if (read == 0) yield break;
                buffer.AddRange(chunk.Take(read));
                int end;
                while ((end = IndexOfEnd(buffer)) >= 0)
                {
                    int start = buffer.IndexOf(0x0b);
                    var text = Encoding.ASCII.GetString(buffer.Skip(start + 1).Take(end - start - 1).ToArray());
                    buffer.RemoveRange(0, end + 2);
                    yield return text;
                }
            }
        }

        private static int IndexOfEnd(List<byte> buffer)
        {
            for (int i = 0; i + 1 < buffer.Count; i++)
            {
                if (buffer[i] == 0x1c && buffer[i + 1] == 0x0d) return i;
            }
            return -1;
        }
    }
}
