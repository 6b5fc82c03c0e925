/*
 * Builds client channels to the license service over a hand-assembled binding that compresses and
 * encrypts message bodies. The static constructor loads the RSA public key into the provider that
 * all CommonMessageEncoder instances share.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Alrora.License
{
    public class ClientProxy
    {
        static ClientProxy()
        {
            // Load the public  key
            string strPublicKey =
      @"<RSAKeyValue><Modulus>0gkD+7AQgV1d799C/NiFYYR7Usi9mOLacrTDJOPypuPJ1bgR06pSYwEg4l7dkFhaK2CIuveQafv430tTZFE9rw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

            // Reading this property first runs CommonMessageEncoder's static constructor.
            // FromXmlString then replaces the generated key with this public-only one, so the
            // provider can encrypt but not decrypt.
            CommonMessageEncoder.RSACryptoServiceProvider.FromXmlString(strPublicKey);
        }

        public static ILicenseService GetConnection()
        {
            CustomBinding myBinding = new CustomBinding();
            myBinding.Name = "MyHttpBinding";
            myBinding.Namespace = "http://tempuri.org/bindings";
            ClientMessageEncodingBindingElement encodingElement =
                 new ClientMessageEncodingBindingElement();
            encodingElement.ContentCompression = ContentCompressionType.GZip;
            encodingElement.ContentEncryption = ContentEncryptionType.All;

            // A custom binding needs its transport element last, so the encoding element is added
            // before the HTTP transport.
            myBinding.Elements.Add(encodingElement);
            HttpTransportBindingElement httpTransport = new HttpTransportBindingElement();
            httpTransport.AllowCookies = false;
            httpTransport.BypassProxyOnLocal = false;
            // 10485760 is 10 × 1024 × 1024 bytes. Buffered mode matches the encoder, whose stream
            // overloads throw NotSupportedException.
            httpTransport.MaxReceivedMessageSize = 10485760L;
            httpTransport.MaxBufferPoolSize = 10485760L;
            httpTransport.UseDefaultWebProxy = true;
            httpTransport.TransferMode = TransferMode.Buffered;
            httpTransport.HostNameComparisonMode = System.ServiceModel.HostNameComparisonMode.StrongWildcard;
            httpTransport.MaxBufferSize = 10485760;
            myBinding.Elements.Add(httpTransport);

            // Create the address  
            EndpointAddress address = new EndpointAddress("http://license-service.example/LicenseService.svc");

            // Create the connection
            ChannelFactory<ILicenseService> connection = new ChannelFactory<ILicenseService>(myBinding);
            connection.Endpoint.Behaviors.Add(new ClientMessageInspector());
            // Each call builds a new ChannelFactory and a new channel to the fixed address.
            return connection.CreateChannel(address);
        }
    }
}
