/*
 * Implements IEncryption by passing byte and string data to Share.Encryption. For a SecureString,
 * the characters are copied out of unmanaged memory, encoded as UTF-8, encrypted as bytes and
 * returned as Base64.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Client
{
    public class SymmetricEncryptionProvider : IEncryption
    {
        public byte[] Encrypt(byte[] dataToEncrypt)
        {
            return Share.Encryption.SymmetricEncrypt(dataToEncrypt);
        }

        public string EncryptString(string plainText)
        {
            return Share.Encryption.SymmetricEncryptData(plainText);
        }

        public string EncryptSecureString(SecureString value)
        {
            var valuePtr = Marshal.SecureStringToCoTaskMemUnicode(value);
            try
            {
                var str = new char[value.Length];
                Marshal.Copy(valuePtr, str, 0, value.Length);
                var bytes = Encoding.UTF8.GetBytes(str);
                return Convert.ToBase64String(Encrypt(bytes));
            }
            finally
            {
                // The unmanaged copy is zeroed and freed even if encoding or encryption throws.
                Marshal.ZeroFreeCoTaskMemUnicode(valuePtr);
            }
            
        }
    }
}
