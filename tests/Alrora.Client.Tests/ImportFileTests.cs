using System;
using System.Collections.Generic;
using System.IO;
using Alrora.Client;
using Alrora.Share;
using Alrora.Share.Entity;
using Ionic.Zip;
using Xunit;

namespace Alrora.Client.Tests
{
    public class ImportFileTests : IDisposable
    {
        private readonly string m_File = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".eldetor");

        public void Dispose()
        {
            if (File.Exists(m_File))
                File.Delete(m_File);
        }

        private void Export(string password, params Channel[] channels)
        {
            // As the export dialog writes the file: one entry per channel, AES-256 when a password is given.
            using (var zipFile = new ZipFile())
            {
                zipFile.ParallelDeflateThreshold = -1;
                if (!string.IsNullOrEmpty(password))
                {
                    zipFile.Password = password;
                    zipFile.Encryption = EncryptionAlgorithm.WinZipAes256;
                }
                var index = 0;
                foreach (var channel in channels)
                    ImportExport.ExportChannelToFile("AlroraV14", channel, zipFile, null, index++, false, true).Wait();
                zipFile.Save(m_File);
            }
        }

        [Fact]
        public void ExportedChannelsAreReadBackForImport()
        {
            var first = new Channel { ChannelKey = Guid.NewGuid(), Name = "ADT in", TabName = "Inbound", GroupName = "Hospital" };
            var second = new Channel { ChannelKey = Guid.NewGuid(), Name = "ORU out", TabName = "Outbound", GroupName = "Hospital" };
            Export(null, first, second);

            string errors;
            var channels = ImportFile.ReadChannels(m_File, null, new List<Plugin>(), out errors);

            Assert.False(ImportFile.IsEncrypted(m_File));
            Assert.Equal(new[] { "ADT in", "ORU out" }, channels.ConvertAll(c => c.Name));
            Assert.Equal(first.ChannelKey, channels[0].ChannelKey);
            Assert.Equal("", errors);
        }

        [Fact]
        public void PasswordProtectedFileNeedsItsPassword()
        {
            Export("s3cret", new Channel { ChannelKey = Guid.NewGuid(), Name = "ADT in" });

            string errors;
            Assert.True(ImportFile.IsEncrypted(m_File));
            Assert.Equal("ADT in", ImportFile.ReadChannels(m_File, "s3cret", new List<Plugin>(), out errors)[0].Name);

            // With a wrong password the channel is skipped and the failure described.
            Assert.Empty(ImportFile.ReadChannels(m_File, "wrong", new List<Plugin>(), out errors));
            Assert.NotEqual("", errors);
        }
    }
}
