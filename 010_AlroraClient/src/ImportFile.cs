namespace Alrora.Client
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Alrora.Share;
    using Alrora.Share.Entity;
    using Ionic.Zip;

    /// <summary>
    /// Reading of an exported channel file (.eldetor, a zip of channel entries) for the import
    /// dialogs: whether it needs a password, and the channels it holds.
    /// </summary>
    public static class ImportFile
    {
        /// <summary>
        /// True when an entry of the file is encrypted, so a password must be asked for.
        /// </summary>
        public static bool IsEncrypted(string fileName)
        {
            using (var zipFile = ZipFile.Read(fileName))
            {
                return zipFile.Entries.Any(e => e.UsesEncryption);
            }
        }

        /// <summary>
        /// The channels of the file in their exported order; entries that cannot be read are
        /// skipped and described in errors.
        /// </summary>
        public static List<Channel> ReadChannels(string fileName, string password, List<Plugin> plugins, out string errors)
        {
            var errorText = new StringBuilder();
            var channels = ImportExport.ParseZipFile(ref errorText, fileName, password ?? string.Empty, plugins).ToList();
            errors = errorText.ToString();
            return channels;
        }
    }
}
