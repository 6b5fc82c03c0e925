/*
 * Puts ClientMessageEncoder into a channel stack: it builds the inner element's encoder factory,
 * wraps it, and pushes this element's compression and encryption settings onto the resulting
 * encoder.
 */
using System.ServiceModel.Channels;

namespace Alrora.License
{
    public class ClientMessageEncodingBindingElement : CommonMessageEncodingBindingElement
    {
        public ClientMessageEncodingBindingElement()
            : base()
        { }

        public ClientMessageEncodingBindingElement(MessageEncodingBindingElement messageEncoderBindingElement)
            : base(messageEncoderBindingElement)
        { }

        public override MessageEncoderFactory CreateMessageEncoderFactory()
        {
            ClientMessageEncoderFactory encoderFactory = new ClientMessageEncoderFactory(this.innerBindingElement.CreateMessageEncoderFactory());
            // The cast cannot yield null, because ClientMessageEncoderFactory only ever creates a
            // ClientMessageEncoder. The settings are copied when the factory is created, so later
            // changes to this element do not reach encoders already built.
            ClientMessageEncoder msgEncoder = encoderFactory.Encoder as ClientMessageEncoder;
            msgEncoder.ContentCompression = this.ContentCompression;
            msgEncoder.ContentEncryption = this.ContentEncryption;
            return encoderFactory;
        }

        public override BindingElement Clone()
        {
            ClientMessageEncodingBindingElement bindingElement = new ClientMessageEncodingBindingElement(this.innerBindingElement);
            bindingElement.ContentCompression = this.ContentCompression;
            bindingElement.ContentEncryption = this.ContentEncryption;
            bindingElement.ContentEncoding = this.ContentEncoding;
            return bindingElement;
        }
    }
}
