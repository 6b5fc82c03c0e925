using System.Collections.Generic;
using System.IO;
using System.Threading;
using Alrora.Core;
using Ionic.Zip;

namespace Alrora.Share
{
    /// <summary>
    /// Zips named entries with DotNetZip, encrypted with AES-256 when a password is given.
    /// </summary>
    public class ZipProvider : IZipService
    {
        public byte[] Zip(Dictionary<string, byte[]> entries, string password)
        {
            using (var zip = Create(password))
            using (var stream = new MemoryStream())
            {
                foreach (var entry in entries)
                    zip.AddEntry(entry.Key, entry.Value);
                zip.Save(stream);
                return stream.ToArray();
            }
        }

        public FileStream Zip(Dictionary<string, Stream> entries, string password, string destination)
        {
            return Zip(entries, password, destination, CancellationToken.None);
        }

        /// <summary>Writes the archive to destination and returns it opened for reading from its start.</summary>
        public FileStream Zip(Dictionary<string, Stream> entries, string password, string destination, CancellationToken cancellationToken)
        {
            using (var zip = Create(password))
            {
                foreach (var entry in entries)
                    zip.AddEntry(entry.Key, entry.Value);
                zip.SaveProgress += (sender, e) =>
                {
                    if (cancellationToken.IsCancellationRequested)
                        e.Cancel = true;
                };
                zip.Save(destination);
            }
            cancellationToken.ThrowIfCancellationRequested();
            return new FileStream(destination, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        private static ZipFile Create(string password)
        {
            var zip = new ZipFile { ParallelDeflateThreshold = -1 };
            if (!string.IsNullOrEmpty(password))
            {
                zip.Password = password;
                zip.Encryption = EncryptionAlgorithm.WinZipAes256;
            }
            return zip;
        }
    }
}
