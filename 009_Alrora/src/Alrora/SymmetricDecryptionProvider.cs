using System;
using System.Security;
using System.Text;
using Alrora.Core;

namespace Alrora
{
    /// <summary>
    /// Decrypts what the clients encrypt with the shared symmetric key (<see cref="Share.Encryption"/>).
    /// </summary>
    public class SymmetricDecryptionProvider : IDecryption
    {
        public byte[] Decrypt(byte[] data)
        {
            return Share.Encryption.SymmetricDecrypt(data);
        }

        public string DecryptToString(string encryptedString)
        {
            return Share.Encryption.SymmetricDecryptData(encryptedString);
        }

        public SecureString DecryptToSecureString(string encryptedString)
        {
            var secure = new SecureString();
            if (string.IsNullOrWhiteSpace(encryptedString))
                return secure;
            foreach (var c in Encoding.UTF8.GetChars(Decrypt(Convert.FromBase64String(encryptedString))))
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }
    }
}
