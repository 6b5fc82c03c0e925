using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Alrora.Device.Tests
{
    /// <summary>A minimal SMTP server on 127.0.0.1 that accepts every mail and keeps its DATA text.</summary>
    internal sealed class SmtpListener : IDisposable
    {
        private readonly TcpListener listener;
        public readonly BlockingCollection<string> Mails = new BlockingCollection<string>();

        public SmtpListener()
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
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 localhost ready");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var command = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                    switch (command)
                    {
                        case "EHLO":
                        case "HELO":
                            writer.WriteLine("250 localhost");
                            break;
                        case "DATA":
                            writer.WriteLine("354 end with .");
                            var data = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".") data.AppendLine(line);
                            Mails.Add(data.ToString());
                            writer.WriteLine("250 queued");
                            break;
                        case "QUIT":
                            writer.WriteLine("221 bye");
                            return;
                        default:
                            writer.WriteLine("250 OK");
                            break;
                    }
                }
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
