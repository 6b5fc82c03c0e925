using System;
using System.IO;
using Alrora.Integrator.Configuration;
using Ionic.Zip;
using Xunit;

namespace Alrora.Integrator.Tests
{
    public class RegistrationFileTests
    {
        private static string WriteRegistrationFile(RemoteAgentConfiguration config, string password)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cxnreg");
            using (var zipFile = new ZipFile(path))
            {
                zipFile.Password = password;
                zipFile.Encryption = EncryptionAlgorithm.WinZipAes256;
                zipFile.AddEntry("key.info", RemoteAgentConfiguration.CreateHubRegistrationStream(config));
                zipFile.Save();
            }
            return path;
        }

        [Fact]
        public void RegistrationFileIsReadWithItsPassword()
        {
            var key = Guid.NewGuid();
            var path = WriteRegistrationFile(new RemoteAgentConfiguration(key, Guid.NewGuid(), "Site", "net.tcp://127.0.0.1:8085", HubSecurityType.UnTrusted), "Secret#1");
            try
            {
                var config = RemoteAgentConfiguration.GetFromFile(path, "Secret#1");
                Assert.Equal(key, config.InstallationKey);
                Assert.Equal("net.tcp://127.0.0.1:8085", config.HubUri);
                Assert.Equal(HubSecurityType.UnTrusted, config.HubSecurityType);

                Assert.ThrowsAny<Exception>(() => RemoteAgentConfiguration.GetFromFile(path, "wrong"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void RegistrationWithoutNetTcpHubIsRefused()
        {
            var path = WriteRegistrationFile(new RemoteAgentConfiguration(Guid.NewGuid(), Guid.NewGuid(), "Site", "http://127.0.0.1:8085", HubSecurityType.Default), "pw");
            try
            {
                var ex = Assert.Throws<Exception>(() => RemoteAgentConfiguration.GetFromFile(path, "pw"));
                Assert.Equal("Invalid RemoteAgentConfiguration", ex.Message);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
