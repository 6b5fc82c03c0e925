/*
 * Wraps an inner MessageEncoder so that each buffered request is compressed and encrypted after
 * the inner encoder serializes it. Each buffered reply is decrypted and decompressed before the
 * inner encoder parses it. Both directions use key material stored on this instance, so a reply
 * can only be read by the encoder that wrote the request.
 */
using System;
using System.Text;
using System.ServiceModel.Channels;
using System.IO.Compression;
using System.IO;



namespace Alrora.License
{
    public class ClientMessageEncoder : CommonMessageEncoder
    {
        public ClientMessageEncoder(MessageEncoder messageEncoder)
            : base(messageEncoder)
        { }

        public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
        {
            ArraySegment<byte> byteBuffer = this.innerEncoder.WriteMessage(message, maxMessageSize, bufferManager, messageOffset);
            byteBuffer = EncryptClientRequest(byteBuffer, bufferManager, messageOffset);

            return byteBuffer;
        }

        public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
        {
            // The reply is decrypted from the start of its array, and contentType is not passed on
            // to the inner encoder.
            buffer = DecryptServerResponse(buffer, bufferManager, 0);

            Message returnMessage = this.innerEncoder.ReadMessage(buffer, bufferManager);
            returnMessage.Properties.Encoder = this;
            return returnMessage;
        }

        #region Unused

        public override Message ReadMessage(System.IO.Stream stream, int maxSizeOfHeaders, string contentType)
        {
            throw new NotSupportedException();
        }

        public override void WriteMessage(Message message, System.IO.Stream stream)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
