using System;
using System.ServiceModel;
using Alrora.Client;
using Alrora.Share.ServiceInterface;
using Xunit;

namespace Alrora.Client.Tests
{
    public class ServerEntityTests
    {
        [Fact]
        public void ConnectionEndpointAndBindingComeFromTheServerEntry()
        {
            var entry = new ServerEntity { Host = "127.0.0.1", Port = "8081", Name = "AlroraV14" };

            var address = entry.EndpointAddress;
            // The binding the client's ConnectionManager opens the channel service with.
            var binding = WcfHelpers.CreateNetTcpBinding(SecurityMode.TransportWithMessageCredential, MessageCredentialType.Windows);

            Assert.Equal(new Uri("net.tcp://127.0.0.1:8081/AlroraV14/ChannelService.svc"), address.Uri);
            Assert.Equal("AlroraV14", address.Identity.IdentityClaim.Resource);
            Assert.Equal("net.tcp", binding.Scheme);
            Assert.Equal(SecurityMode.TransportWithMessageCredential, binding.Security.Mode);
            Assert.Equal(MessageCredentialType.Windows, binding.Security.Message.ClientCredentialType);
        }

        [Fact]
        public void CommandLineSwitchesMakeAServerEntry()
        {
            var entry = ServerEntity.FromCommandLine(new[] { "/HOST=appserver1", "/port=9090", "/name=Lab" });

            Assert.Equal("appserver1", entry.Host);
            Assert.Equal("9090", entry.Port);
            Assert.Equal("Lab", entry.Name);
            Assert.Equal("net.tcp://appserver1:9090/AlroraV14/ChannelService.svc", entry.Uri);
        }

        [Fact]
        public void CommandLineWithoutHostMakesNoEntryAndDefaultsApply()
        {
            Assert.Null(ServerEntity.FromCommandLine(new[] { "/port=9090", "file.eldetor" }));

            var entry = ServerEntity.FromCommandLine(new[] { "/host=appserver1" });
            Assert.Equal("8081", entry.Port);
            Assert.Equal("appserver1", entry.Name);
        }

        [Fact]
        public void CommandLinePortThatIsNoNumberThrows()
        {
            Assert.Throws<FormatException>(() => ServerEntity.FromCommandLine(new[] { "/host=appserver1", "/port=abc" }));
        }
    }
}
