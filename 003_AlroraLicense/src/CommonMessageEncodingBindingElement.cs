using System.ServiceModel.Channels;

namespace Alrora.License
{
    public abstract class CommonMessageEncodingBindingElement : MessageEncodingBindingElement
    {
        protected MessageEncodingBindingElement innerBindingElement;

        public ContentCompressionType ContentCompression { get; set; }
        public ContentEncryptionType ContentEncryption { get; set; }
        public ContentEncodingType ContentEncoding { get; set; }

        protected CommonMessageEncodingBindingElement()
            : this(new TextMessageEncodingBindingElement())
        { }

        protected CommonMessageEncodingBindingElement(MessageEncodingBindingElement messageEncoderBindingElement)
        {
            this.innerBindingElement = messageEncoderBindingElement;
        }

        public override MessageVersion MessageVersion
        {
            get { return this.innerBindingElement.MessageVersion; }
            set { this.innerBindingElement.MessageVersion = value; }
        }

        public override T GetProperty<T>(BindingContext context)
        {
            return this.innerBindingElement.GetProperty<T>(context) ?? base.GetProperty<T>(context);
        }

        public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
        {
            context.BindingParameters.Add(this);
            return context.BuildInnerChannelFactory<TChannel>();
        }

        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {
            context.BindingParameters.Add(this);
            return context.BuildInnerChannelListener<TChannel>();
        }

        public override bool CanBuildChannelListener<TChannel>(BindingContext context)
        {
            context.BindingParameters.Add(this);
            return context.CanBuildInnerChannelListener<TChannel>();
        }
    }
}
