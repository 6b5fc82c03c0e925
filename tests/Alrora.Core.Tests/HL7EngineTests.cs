using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Alrora.Core.HL7;
using Alrora.Core.Internal;
using Alrora.Core.Internal.MessageReader;
using Xunit;

namespace Alrora.Core.Tests
{
    public class HL7EngineTests
    {
        private const string Adt =
            "MSH|^~\\&|SendApp|SendFac|RecvApp|RecvFac|20240102030405||ADT^A01|MSG0001|P|2.5\r" +
            "PID|1||12345^^^Hosp||Doe^John||19800101|M\r" +
            "OBX|1|TX|||first\r" +
            "OBX|2|TX|||second\r";

        [Fact]
        public void Message_is_read_and_changed_by_path()
        {
            var message = HL7Message.Create(Adt);

            Assert.Equal("Doe", message["PID-5.1"]);
            Assert.Equal("ADT^A01", message.MessageType);
            Assert.Equal("second", message["OBX[2]-5"]);

            message["PID-5.2"] = "Jane";
            message[new HL7Path("PID-3.1")] = "999";
            Assert.Equal(Adt.Replace("12345^^^Hosp||Doe^John", "999^^^Hosp||Doe^Jane"), message.ToString());

            var parser = new HL7Parser { Message = Adt };
            string value;
            Assert.Equal(SeekResult.Found, parser.SeekValue(new HL7Path("OBX[2]-5"), out value));
            Assert.Equal("second", value);
            Assert.Equal("MSG0002", new HL7Parser { Message = Adt + Adt.Replace("MSG0001", "MSG0002") }[new HL7Path("MSH[2]-10")]);

            // HL7MessageQuery is internal to the engine, so it is reached through reflection.
            Type queryType = typeof(HL7Parser).Assembly.GetType("Alrora.Core.HL7.HL7MessageQuery");
            object query = Activator.CreateInstance(queryType, true);
            queryType.GetMethod("SetMessage").Invoke(query, new object[] { Adt, false });
            Func<string, string, bool> equals = (path, v) => (bool)queryType.GetMethod("Query").Invoke(query, new object[] { new HL7Path(path), QueryOperation.EQUAL, v, null, false });
            Assert.True(equals("PID-3.1", "12345"));
            Assert.False(equals("PID-3.1", "54321"));
        }

        [Fact]
        public void Ack_is_built_from_the_message_header()
        {
            string ack = HL7Helper.BuildAckFromMessage(Adt, "ACK^A01", "ACK0001", "AA", "Done|ok");
            var message = HL7Message.Create(ack);

            Assert.Equal("RecvApp", message["MSH-3"]);
            Assert.Equal("SendApp", message["MSH-5"]);
            Assert.Equal("ACK0001", message["MSH-10"]);
            Assert.Equal("AA", message["MSA-1"]);
            Assert.Equal("MSG0001", message["MSA-2"]);
            Assert.Equal("Done|ok", message.EncodingCharacters.UnescapeValue(message["MSA-3"]));
            Assert.Equal(14, message["MSH-7"].Length);

            ack = HL7Helper.BuildAckFromMessage(Adt.Replace("|SendApp|SendFac|", "|SendApp^Host|SendFac^Site|"), "ACK^A01", "ACK0003", "AA", "");
            Assert.StartsWith("MSH|^~\\&|RecvApp|RecvFac|SendApp^Host|SendFac^Site|", ack);

            HL7Message built = HL7Helper.BuildAckFromMessage(HL7Message.Create(Adt), "ACK^A01", "ACK0002", "AE", "Stored|ok");
            message = HL7Message.Create(built.ToString());
            Assert.Equal("MSG0001", message["MSA-2"]);
            Assert.Equal("Stored|ok", message.EncodingCharacters.UnescapeValue(message["MSA-3"]));
            Assert.Equal("", message["MSA-4"]);
        }

        [Fact]
        public void Values_are_escaped_with_the_message_encoding_characters()
        {
            var message = HL7Message.Create("MSH#*~\\$#App\rPID#1\r");
            EncodingCharacters encoding = message.EncodingCharacters;

            Assert.Equal('#', encoding.Field);
            Assert.Equal('*', encoding.Component);
            string escaped = encoding.EscapeValue("A#B*C");
            Assert.Equal("A\\F\\B\\S\\C", escaped);
            Assert.Equal("A#B*C", encoding.UnescapeValue(escaped));
        }

        [Fact]
        public void Ack_text_is_escaped_with_a_custom_escape_character()
        {
            string ack = HL7Helper.BuildAckFromMessage(Adt.Replace("MSH|^~\\&|", "MSH|^~#&|"), "ACK^A01", "ACK0001", "AA", "Done|ok");
            var message = HL7Message.Create(ack);

            Assert.Equal('#', message.EncodingCharacters.Escape);
            Assert.Equal("Done#F#ok", message["MSA-3"]);
            Assert.Equal("Done|ok", message.EncodingCharacters.UnescapeValue(message["MSA-3"]));
        }

        [Fact]
        public void Setting_a_header_with_other_delimiters_leaves_other_messages_alone()
        {
            var first = HL7Message.Create(Adt);
            first.Segments[1].Set("PID|1||777");
            first.Segments[0].Set("MSH#^~\\&#SendApp#SendFac");

            var second = HL7Message.Create(Adt);
            second.Segments[1].Set("PID|1||555");

            Assert.Equal("555", second["PID-3"]);
        }

        [Fact]
        public void Framed_and_batch_streams_give_each_message()
        {
            string second = Adt.Replace("MSG0001", "MSG0002");
            byte[] mllp = Encoding.ASCII.GetBytes("\x0b" + Adt + "\x1c\r\x0b" + second + "\x1c\r");
            var framing = new MessageFraming { StartFrameBytes = new byte[] { 0x0b }, EndFrameBytes = new byte[] { 0x1c, 0x0d } };
            var framed = new FramedMessageReader(new StreamedMessageSource(new MemoryStream(mllp), framing, true))
                .GetEnumerator().Select(m => m.Data).ToList();
            Assert.Equal(new[] { Adt, second }, framed);

            byte[] batch = Encoding.ASCII.GetBytes("FHS|^~\\&|F\rBHS|^~\\&|B\r" + Adt + second + "BTS|2\rFTS|1\r");
            var reader = new HL7BatchMessageReader(new MemoryStream(batch), MessageFraming.Default);
            var ids = reader.GetEnumerator().Select(m => HL7Message.Create(m.Data)["MSH-10"]).ToList();
            Assert.Equal(new[] { "MSG0001", "MSG0002" }, ids);

            // Start frames only, read through a small buffer while each message's text is read.
            var startOnly = new MessageFraming { StartFrameBytes = new byte[] { 0x0b } };
            var source = new StreamSource("", new MemoryStream(Encoding.ASCII.GetBytes("\x0b" + Adt + "\x0b" + second))) { Framing = startOnly };
            Assert.Equal(new[] { Adt, second }, new FramedMessageReader(source, 64).GetEnumerator().Take(3).Select(m => m.Data).ToList());

            // Two batches with LF line ends.
            byte[] lfBatches = Encoding.ASCII.GetBytes(("BHS|^~\\&|B\r" + Adt + "BTS|1\rBHS|^~\\&|B\r" + second + "BTS|1\r").Replace('\r', '\n'));
            ids = new HL7BatchMessageReader(new MemoryStream(lfBatches), MessageFraming.Default).GetEnumerator().Select(m => HL7Message.Create(m.Data)["MSH-10"]).ToList();
            Assert.Equal(new[] { "MSG0001", "MSG0002" }, ids);
        }

        [Fact]
        public async Task Client_sends_to_a_listener_and_reads_its_ack()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            string sentAck = null;
            Task<string> server = Task.Run(() =>
            {
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    NetworkStream stream = peer.GetStream();
                    var received = new StringBuilder();
                    int b;
                    while ((b = stream.ReadByte()) != 0x1c)
                        received.Append((char)b);
                    stream.ReadByte();
                    string message = received.ToString().TrimStart('\x0b');
                    sentAck = HL7Helper.BuildAckFromMessage(message, "ACK", "A1", "AA", "") + "\r";
                    byte[] ack = Encoding.ASCII.GetBytes("\x0b" + sentAck + "\x1c\r");
                    stream.Write(ack, 0, ack.Length);
                    return message;
                }
            });

            var client = new HL7Client(IPAddress.Loopback, port);
            try
            {
                client.Send(Adt);
                Assert.Equal(Adt, await server);
                Assert.Equal(sentAck, client.LastAck);
            }
            finally
            {
                client.Close();
                listener.Stop();
            }
        }

        [Fact]
        public async Task Client_reconnects_after_the_server_closes_an_idle_connection()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Func<Task> serveOne = () => Task.Run(() =>
            {
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    NetworkStream stream = peer.GetStream();
                    var received = new StringBuilder();
                    int b;
                    while ((b = stream.ReadByte()) != 0x1c)
                        received.Append((char)b);
                    stream.ReadByte();
                    string ack = HL7Helper.BuildAckFromMessage(received.ToString().TrimStart('\x0b'), "ACK", "A1", "AA", "") + "\r";
                    byte[] bytes = Encoding.ASCII.GetBytes("\x0b" + ack + "\x1c\r");
                    stream.Write(bytes, 0, bytes.Length);
                }
            });

            var client = new HL7Client(IPAddress.Loopback, port) { ReceiveTimeout = 3000 };
            try
            {
                Task first = serveOne();
                client.Send(Adt);
                await first;
                // The server has closed its side; the client notices once the close arrives.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => !client.Connected, 3000));

                Task second = serveOne();
                client.Send(Adt.Replace("MSG0001", "MSG0002"));
                await second;
                Assert.Equal("MSG0002", HL7Message.Create(client.LastAck)["MSA-2"]);
            }
            finally
            {
                client.Close();
                listener.Stop();
            }
        }

        [Fact]
        public void Unescaping_one_field_keeps_to_that_field()
        {
            var encoding = HL7Message.Create(Adt).EncodingCharacters;
            string message = "PID|1|Doe\\S|Next\\E\\X\rOBX|1|A\\B|C\r";

            int start = message.IndexOf("Doe");
            Assert.Equal("Doe\\S", encoding.UnescapeValue(message, start, "Doe\\S".Length));
            start = message.IndexOf("A\\B");
            Assert.Equal("A\\B", encoding.UnescapeValue(message, start, "A\\B".Length));
        }

        [Fact]
        public void Table_rows_become_segments_with_escaped_values()
        {
            var table = new System.Data.DataTable("ZPT");
            table.Columns.Add("Name");
            table.Columns.Add("Age", typeof(int));
            table.Rows.Add("Bob|Jr", 42);
            table.Rows.Add("Ann", DBNull.Value);

            HL7Message message = HL7Message.Create(Alrora.Core.Convert.DataTableToHL7.Convert(table).ToString());

            Assert.Equal("Name", message["ZTP-3"]);
            Assert.Equal("Bob|Jr", message.EncodingCharacters.UnescapeValue(message["ZPT[1]-3"]));
            Assert.Equal("42", message["ZPT[1]-4"]);
            Assert.Equal("2", message["ZPT[2]-1"]);
            Assert.Equal("", message["ZPT[2]-4"]);
        }

        [Fact]
        public void Text_without_a_header_is_a_parser_error()
        {
            var message = new HL7Message();
            var ex = Assert.Throws<ParserException>(() => message.RawMessage = "PID|1||12345\r");
            Assert.True(ex.ParserError.IsError);
        }

        [Fact]
        public void Invalid_paths_and_indexes_are_rejected()
        {
            HL7Path path;
            Assert.False(HL7Path.TryParse("PID-5.1.2.3", out path));
            Assert.Throws<Exception>(() => new HL7Path("PID-x"));
            var message = HL7Message.Create(Adt);
            Assert.Throws<ArgumentException>(() => message["PID", 0, 5]);
            Assert.Throws<ArgumentException>(() => new HL7Segment("P1"));
        }

        [Fact]
        public void Missing_segments_and_fields_read_as_not_found()
        {
            var message = HL7Message.Create(Adt);
            string value;
            Assert.Equal(SeekResult.SegmentNotFound, message.TryGet(new HL7Path("ZZZ-1"), out value));
            Assert.Equal(SeekResult.NotFound, message.TryGet(new HL7Path("PID-30"), out value));
            Assert.Equal(SeekResult.NotFound, message.TryGet(new HL7Path("OBX[2]-5[2]"), out value));
            Assert.Equal(SeekResult.Found, message.TryGet(new HL7Path("OBX[2]-5[1]"), out value));
            Assert.Equal("second", value);
            Assert.Null(message["NK1-2"]);
        }
    }
}
