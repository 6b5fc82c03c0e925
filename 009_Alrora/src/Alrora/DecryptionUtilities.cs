/*
 * Keeps one RSA key pair as XML in a file under a keys folder of the application root.
 * ReadPrivateKey returns the stored private key XML, first writing a newly generated 2048-bit key
 * when the file is absent. ReadPublicKey derives the public half from that same file, so both
 * reads see one key pair.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Alrora.Share;

namespace Alrora
{
    public class DecryptionUtilities
    {
        /// <summary>
        /// Reads the public key from disk.
        /// </summary>
        public static string ReadPublicKey()
        {
            //Geneate public key;
            using (RSACryptoServiceProvider rsServProvider = new RSACryptoServiceProvider())
            {
                rsServProvider.FromXmlString(DecryptionUtilities.ReadPrivateKey());
                //share public key;
                return rsServProvider.ToXmlString(false);
            }
        }

        /// <summary>
        /// Reads the private key from disk.
        /// </summary>
        public static string ReadPrivateKey()
        {
            string privateKeyFile = Path.Combine(KeyStorageValue, "ACP.key");

            if (!File.Exists(privateKeyFile))
            {
                _GenerateKeyFile();
            }

            return File.ReadAllText(privateKeyFile);
        }

        private static void _GenerateKeyFile()
        {
            string privateKeyFile = Path.Combine(KeyStorageValue, "ACP.key");

            //Generate random key;
            using (RSACryptoServiceProvider rsServProvider = new RSACryptoServiceProvider(2048))
            {
                // ToXmlString(true) writes the private parameters too. File.Create replaces any
                // existing file and needs the keys folder to exist already.
                using (StreamWriter sw = new StreamWriter(File.Create(privateKeyFile)))
                {
                    sw.Write(rsServProvider.ToXmlString(true));
                }
                return;
            }                              
        }

        private static readonly string KeyStorageValue = Path.Combine(AssemblyResolver.RootDirectory, "keys");
    }     
}
