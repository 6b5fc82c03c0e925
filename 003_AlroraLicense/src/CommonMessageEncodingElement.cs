using System.Configuration;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;

namespace Alrora.License
{
    public abstract class CommonMessageEncodingElement : BindingElementExtensionElement
    {
        [ConfigurationProperty("contentCompression", DefaultValue = ContentCompressionType.GZip)]
        public ContentCompressionType ContentCompression
        {
            get { return (ContentCompressionType)base["contentCompression"]; }
            set { base["contentCompression"] = value; }
        }

        [ConfigurationProperty("contentEncryption", DefaultValue = ContentEncryptionType.All)]
        public ContentEncryptionType ContentEncryption
        {
            get { return (ContentEncryptionType)base["contentEncryption"]; }
            set { base["contentEncryption"] = value; }
        }

        [ConfigurationProperty("contentEncoding", DefaultValue = ContentEncodingType.Text)]
        public ContentEncodingType ContentEncoding
        {
            get { return (ContentEncodingType)base["contentEncoding"]; }
            set { base["contentEncoding"] = value; }
        }

        public override void ApplyConfiguration(BindingElement bindingElement)
        {
            var element = (CommonMessageEncodingBindingElement)bindingElement;
            element.ContentCompression = this.ContentCompression;
            element.ContentEncryption = this.ContentEncryption;
            element.ContentEncoding = this.ContentEncoding;
        }
    }
}
