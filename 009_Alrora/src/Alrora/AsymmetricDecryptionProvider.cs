/*
 * Decrypts RSA-encrypted data with the application's private key and exposes the matching public
 * key so that data can be encrypted for it. The constructor takes the private key XML from
 * DecryptionUtilities, which creates a key file on first use. It imports that key into one
 * RSACryptoServiceProvider and derives the public key from it, and every decrypt method reuses
 * that provider.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Security;

namespace Alrora
{
    public class AsymmetricDecryptionProvider : Alrora.Core.IDecryption
    {
        //publics
        public AsymmetricDecryptionProvider()
        {
            //read in private key;
            this._privateKey = DecryptionUtilities.ReadPrivateKey();
            //share public key;
            this._rsServProvider = new RSACryptoServiceProvider();
            this._rsServProvider.FromXmlString(this._privateKey);
            this._PublicKey = this._rsServProvider.ToXmlString(false);
        }

        public string PublicKey
        {
            get { return _PublicKey; }
        }

        public byte[] Decrypt(byte[] dataToDecrypt)
        {
            // fOAEP false selects PKCS#1 v1.5 padding, so data encrypted with OAEP fails here with
            // a CryptographicException.
            return _rsServProvider.Decrypt(dataToDecrypt, false);
        }

        public string DecryptToString(string encryptedString)
        {
            // Null or empty input returns an empty string without decrypting. Any other input must
            // be Base64 text of the ciphertext, and the plaintext bytes are read as UTF-8.
            if (string.IsNullOrEmpty(encryptedString))
            {
                return string.Empty;
            }

            byte[] dataToDecrypt = Convert.FromBase64String(encryptedString);
            byte[] decryptedData = Decrypt(dataToDecrypt);
            return System.Text.Encoding.UTF8.GetString(decryptedData);
        }

        public System.Security.SecureString DecryptToSecureString(string cipher)
        {
            // Null or whitespace gives an empty SecureString. Otherwise the result holds the
            // decrypted characters and is made read-only, so callers cannot append to it.
            if (string.IsNullOrWhiteSpace(cipher))
            {
                return new SecureString();
            }

            byte[] _CipherBytes = Convert.FromBase64String(cipher);
            byte[] ba = Decrypt(_CipherBytes);

            SecureString ss = new SecureString();
            char[] chars = Encoding.UTF8.GetChars(ba);

            for (int index = 0; index < chars.Length; ++index)
            {
                ss.AppendChar(chars[index]);
            }
            ss.MakeReadOnly();

            return ss;
        }

        //privates
        private string _privateKey = null;
        private string _PublicKey = null;

        RSACryptoServiceProvider _rsServProvider = null;

    }
}
