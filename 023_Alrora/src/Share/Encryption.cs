using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Alrora.Core;

namespace Alrora.Share
{
    /// <summary>
    /// Symmetric (AES-256-CBC) encryption of stored secrets such as passwords and connection
    /// strings, which the client encrypts and the server decrypts; text forms are Base64. Members
    /// marked [Encrypted] are encrypted when a configuration is serialized and decrypted when it is
    /// read back.
    /// </summary>
    public class Encryption
    {
        // Key material of the product's stored secrets, shared by client and server.
        private static readonly byte[] s_Salt = Encoding.UTF8.GetBytes("Alrora.Share.Encryption");
        private static readonly Lazy<Tuple<byte[], byte[]>> s_KeyAndIv = new Lazy<Tuple<byte[], byte[]>>(() =>
        {
            using (var derive = new Rfc2898DeriveBytes("Alrora stored secret", s_Salt, 1000))
                return Tuple.Create(derive.GetBytes(32), derive.GetBytes(16));
        });

        private readonly IDecryption m_Decryption;

        /// <summary>With a decryption provider, decryption goes through it; otherwise through this class.</summary>
        public Encryption(IDecryption decryption)
        {
            m_Decryption = decryption;
        }

        public string SymmetricEncrypt(string data)
        {
            return SymmetricEncryptData(data);
        }

        public string SymmetricDecrypt(string data)
        {
            return m_Decryption != null ? m_Decryption.DecryptToString(data) : SymmetricDecryptData(data);
        }

        /// <summary>Decrypts every [Encrypted] string member of the object in place.</summary>
        public void DecryptClass(object obj)
        {
            foreach (var member in EncryptedMembers(obj))
            {
                var value = member.Get(obj) as string;
                if (!string.IsNullOrEmpty(value))
                    member.Set(obj, SymmetricDecrypt(value));
            }
        }

        /// <summary>Encrypts every [Encrypted] string member of the object in place.</summary>
        public static void EncryptClassProperties(object obj)
        {
            foreach (var member in EncryptedMembers(obj))
            {
                var value = member.Get(obj) as string;
                if (!string.IsNullOrEmpty(value))
                    member.Set(obj, SymmetricEncryptData(value));
            }
        }

        public static bool HasEncryptAttribute(object obj)
        {
            return obj != null && (obj.GetType().IsDefined(typeof(EncryptedAttribute), true) || EncryptedMembers(obj).Any());
        }

        /// <summary>
        /// Protects the entries of a zip with the given password (AES-256). Without a password the
        /// zip is written unencrypted, as ZipProvider does.
        /// </summary>
        public static void SetZipPassword(Ionic.Zip.ZipFile zip, string password = null)
        {
            if (string.IsNullOrEmpty(password))
            {
                zip.Encryption = Ionic.Zip.EncryptionAlgorithm.None;
                return;
            }
            zip.Password = password;
            zip.Encryption = Ionic.Zip.EncryptionAlgorithm.WinZipAes256;
        }

        public static byte[] SymmetricEncrypt(byte[] data)
        {
            return Transform(data, true, s_KeyAndIv.Value.Item1, s_KeyAndIv.Value.Item2);
        }

        public static byte[] SymmetricDecrypt(byte[] data)
        {
            return Transform(data, false, s_KeyAndIv.Value.Item1, s_KeyAndIv.Value.Item2);
        }

        public static byte[] SymmetricDecrypt(byte[] data, byte[] key, byte[] iv)
        {
            return Transform(data, false, key, iv);
        }

        public static string SymmetricEncryptData(string plainText)
        {
            if (plainText == null)
                return null;
            return Convert.ToBase64String(SymmetricEncrypt(Encoding.UTF8.GetBytes(plainText)));
        }

        public static string SymmetricDecryptData(string encryptedText)
        {
            if (string.IsNullOrEmpty(encryptedText))
                return encryptedText;
            return Encoding.UTF8.GetString(SymmetricDecrypt(Convert.FromBase64String(encryptedText)));
        }

        /// <summary>
        /// True when Windows allows only FIPS-validated algorithms; with throwIfEnabled that case
        /// throws, for work that needs other algorithms.
        /// </summary>
        public static bool CheckFipsComplianceEnabled(bool throwIfEnabled)
        {
            var enabled = CryptoConfig.AllowOnlyFipsAlgorithms;
            if (enabled && throwIfEnabled)
                throw new InvalidOperationException("FIPS compliance is enabled on this machine; disable it for this operation.");
            return enabled;
        }

        private static byte[] Transform(byte[] data, bool encrypt, byte[] key, byte[] iv)
        {
            if (data == null)
                return null;
            using (var aes = new AesCryptoServiceProvider { Key = key, IV = iv, Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
            using (var transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                return transform.TransformFinalBlock(data, 0, data.Length);
        }

        private static IEnumerable<EncryptedMember> EncryptedMembers(object obj)
        {
            if (obj == null)
                yield break;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var property in obj.GetType().GetProperties(flags))
            {
                if (property.PropertyType == typeof(string) && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
                    && property.IsDefined(typeof(EncryptedAttribute), true))
                    yield return new EncryptedMember(o => property.GetValue(o), (o, v) => property.SetValue(o, v));
            }
            foreach (var field in obj.GetType().GetFields(flags))
            {
                if (field.FieldType == typeof(string) && field.IsDefined(typeof(EncryptedAttribute), true))
                    yield return new EncryptedMember(field.GetValue, field.SetValue);
            }
        }

        private class EncryptedMember
        {
            public EncryptedMember(Func<object, object> get, Action<object, object> set)
            {
                Get = get;
                Set = set;
            }

            public Func<object, object> Get { get; private set; }

            public Action<object, object> Set { get; private set; }
        }
    }
}
