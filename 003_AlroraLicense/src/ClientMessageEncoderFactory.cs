/*
 * Gives WCF a single ClientMessageEncoder built around the encoder of the wrapped factory. The
 * encoder is created once in the constructor and returned on every Encoder read. MessageVersion is
 * whatever the inner encoder reports.
 */
using System;
using System.ServiceModel.Channels;

namespace Alrora.License
{
    public class ClientMessageEncoderFactory : MessageEncoderFactory
    {
        MessageEncoder encoder;

        public ClientMessageEncoderFactory(MessageEncoderFactory messageEncoderFactory)
        {
            if (messageEncoderFactory == null)
            {
                throw new ArgumentNullException("messageEncoderFactory", "A valid message encoder factory must be passed to the GZipEncoder");
            }

            this.encoder = new ClientMessageEncoder(messageEncoderFactory.Encoder);
        }

        public override MessageEncoder Encoder
        {
            get { return this.encoder; }
        }

        public override MessageVersion MessageVersion
        {
            get { return this.encoder.MessageVersion; }
        }
    }
}
