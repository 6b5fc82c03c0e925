using System;
using System.IO;
using System.ServiceModel.Channels;
using Alrora.License;
using Xunit;

namespace Alrora.License.Tests
{
    public class LicenseValidatorTests
    {
        static string Key(int grantDays, int expiryDays)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write((short)48);
                writer.Write(new byte[48]);
                writer.Write((short)0);
                writer.Write((short)ProductType.None);
                writer.Write((short)LicenseType.Hardware);
                writer.Write((int)FeatureType.Free);
                writer.Write(grantDays);
                writer.Write(expiryDays);
                writer.Flush();
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        [Fact]
        public void KeyThatDoesNotVerifyGivesTheExpiredFreeLicence()
        {
            var info = LicenseValidator.VerifyLicense(Guid.NewGuid(), "Someone", Key(100, 0));

            Assert.Equal(FeatureType.Free, info.Features);
            Assert.Equal(new DateTime(2000, 1, 1), info.ExpiryDate);
            Assert.True(info.HasExpired);
            Assert.True(LicenseValidator.VerifyLicense(Guid.NewGuid(), "", "").HasExpired);
        }

        [Fact]
        public void DecodedDayCountsBecomeDates()
        {
            var info = LicenseValidator.DecodeLicense(Key(366, 0));

            Assert.Equal(new DateTime(2001, 1, 1), info.GrantDate);
            Assert.Equal(DateTime.MaxValue.Date, info.ExpiryDate);
            Assert.Equal(new DateTime(2000, 1, 11), LicenseValidator.DecodeLicense(Key(0, 10)).ExpiryDate);
            Assert.Throws<Exception>(() => LicenseValidator.DecodeLicense(Convert.ToBase64String(new byte[] { 4, 0, 1, 2, 3, 4 })));
        }
    }

    public class MessageEncoderTests
    {
        [Fact]
        public void ClientRequestAndServerResponseReadBack()
        {
            var element = new ClientMessageEncodingBindingElement { ContentCompression = ContentCompressionType.GZip, ContentEncryption = ContentEncryptionType.All };
            var encoder = (CommonMessageEncoder)element.CreateMessageEncoderFactory().Encoder;
            var plain = new TextMessageEncodingBindingElement().CreateMessageEncoderFactory().Encoder;
            var buffers = BufferManager.CreateBufferManager(1 << 20, 1 << 16);
            Assert.Equal("application/x-gzip", encoder.ContentType);

            var request = Message.CreateMessage(encoder.MessageVersion, "urn:request", "usage report");
            var sent = encoder.WriteMessage(request, 1 << 16, buffers);
            var received = plain.ReadMessage(encoder.DecryptClientRequest(sent, buffers), buffers);
            Assert.Equal("usage report", received.GetBody<string>());

            var response = Message.CreateMessage(encoder.MessageVersion, "urn:response", "licence granted");
            var answer = encoder.EncryptServerResponse(plain.WriteMessage(response, 1 << 16, buffers), buffers, 0);
            var read = encoder.ReadMessage(answer, buffers, encoder.ContentType);
            Assert.Equal("licence granted", read.GetBody<string>());
        }
    }
}
