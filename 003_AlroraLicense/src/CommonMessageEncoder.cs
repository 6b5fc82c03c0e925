/*
 * Shared base for the body encoders. A body is gzip-compressed and then Rijndael-encrypted with a
 * key and IV derived by Rfc2898DeriveBytes from a fixed password and a per-request salt. A request
 * carries that salt, RSA-encrypted, ahead of the ciphertext. The response reuses the key the
 * request set, so the instance fields are state shared by the request and reply paths. Each method
 * returns the incoming array to the BufferManager and takes a fresh one sized to the result.
 */
using System;
using System.Text;
using System.ServiceModel.Channels;
using System.IO.Compression;
using System.IO;
using System.ServiceModel;
using System.Security.Cryptography;
using System.ServiceModel.Security;
using System.Linq;

namespace Alrora.License
{
    public abstract class CommonMessageEncoder : MessageEncoder
    {
        const string gzipContentType = "application/x-gzip";
        const string encContentType = "application/soap+xml";
        const string gzipMediaType = "application/x-gzip";
        const string encMediaType = "application/soap+xml";

        /// <summary>
        /// One provider for the whole process, shared by every instance; it uses whatever key was
        /// last loaded into it.
        /// </summary>
        private static RSACryptoServiceProvider _RSACryptoServiceProvider;
        private static string Password = "PLACEHOLDER_SHARED_PASSWORD";

        /// <summary>
        /// EncryptClientRequest or DecryptClientRequest sets the salt. Both response methods derive
        /// from the salt currently held, so request and reply must pass through the same instance,
        /// in that order.
        /// </summary>
        byte[] _rgbKey, _rgbIV, _salt, _sharedKey;

        protected MessageEncoder innerEncoder;

        public ContentCompressionType ContentCompression { get; set; }
        public ContentEncryptionType ContentEncryption { get; set; }

        /// <summary>
        /// Creates a 512-bit key in the machine key store. The RSA block is as long as the modulus,
        /// 512 / 8 = 64 bytes here.
        /// </summary>
        static CommonMessageEncoder()
        {
            CspParameters cspParams = new CspParameters();
            cspParams.Flags = CspProviderFlags.UseMachineKeyStore;
            _RSACryptoServiceProvider = new RSACryptoServiceProvider(512, cspParams);
        }

        public CommonMessageEncoder(MessageEncoder messageEncoder)
            : base()
        {
            if (messageEncoder == null)
            {
                throw new System.ArgumentNullException("messageEncoder", "A valid message encoder must be supplied!");
            }

            this.innerEncoder = messageEncoder;
        }

        /// <summary>
        /// Compression is checked first, so with GZip and All both set, as in ClientProxy, the
        /// result is application/x-gzip.
        /// </summary>
        public override string ContentType
        {
            get
            {
                if (this.ContentCompression != ContentCompressionType.None)
                    return gzipContentType;
                if (this.ContentEncryption != ContentEncryptionType.None)
                    return encContentType;
                return this.innerEncoder.ContentType;
            }
        }

        public override string MediaType
        {
            get
            {
                if (this.ContentCompression != ContentCompressionType.None)
                    return gzipMediaType;
                if (this.ContentEncryption != ContentEncryptionType.None)
                    return encMediaType;
                return this.innerEncoder.MediaType;
            }
        }

        public override MessageVersion MessageVersion
        {
            get { return this.innerEncoder.MessageVersion; }
        }

        /// <summary>
        /// One Rfc2898DeriveBytes run yields both values: the first 32 bytes become the 256-bit key
        /// and the next 16 the IV. Whichever getter runs first fills both, and they are reused
        /// until Salt changes.
        /// </summary>
        byte[] RgbKey
        {
            get
            {
                if (_rgbKey == null)
                {
                    Rfc2898DeriveBytes k1 = new Rfc2898DeriveBytes(Password, _salt);
                    _rgbKey = k1.GetBytes(32);
                    _rgbIV = k1.GetBytes(16);
                }
                return _rgbKey;
            }
        }

        byte[] RgbIV
        {
            get
            {
                if (_rgbIV == null)
                {
                    Rfc2898DeriveBytes k1 = new Rfc2898DeriveBytes(Password, _salt);
                    _rgbKey = k1.GetBytes(32);
                    _rgbIV = k1.GetBytes(16);
                }
                return _rgbIV;
            }
        }

        /// <summary>
        /// A different salt, or null on either side, drops the cached key and IV so they are
        /// derived again on the next read. An equal salt keeps them.
        /// </summary>
        byte[] Salt
        {
            get
            {
                return _salt;
            }
            set
            {
                if (_salt == null || value == null || !_salt.SequenceEqual(value))
                {
                    _salt = value;
                    _rgbKey = _rgbIV = null;
                }
            }
        }

        public static RSACryptoServiceProvider RSACryptoServiceProvider
        {
            get { return _RSACryptoServiceProvider; }
        }

        /// <summary>
        /// Output layout is the messageOffset prefix, then the RSA-encrypted salt, then the
        /// Rijndael ciphertext of the gzip data. The returned segment starts after the prefix.
        /// </summary>
        public ArraySegment<byte> EncryptClientRequest(ArraySegment<byte> buffer, BufferManager bufferManager, int messageOffset)
        {
            MemoryStream gzStream = CompressBuffer(buffer, messageOffset);

            // generate salt, encrypt salt with public key
            Salt = Guid.NewGuid().ToByteArray();
            // Each request gets a fresh 16-byte GUID salt and therefore a new key and IV. false
            // selects PKCS#1 v1.5 padding rather than OAEP.
            _sharedKey = _RSACryptoServiceProvider.Encrypt(_salt, false);

            // create encStream, write sym key, write encrypt data directly into encStream
            MemoryStream encStream = new MemoryStream((int)gzStream.Position + _sharedKey.Length + messageOffset);
            encStream.Write(buffer.Array, 0, messageOffset);
            // The body is already in gzStream and the prefix in encStream, so the inner buffer can
            // go back to the pool at this point.
            bufferManager.ReturnBuffer(buffer.Array);
            encStream.Write(_sharedKey, 0, _sharedKey.Length);
            SymmetricEncryptData(gzStream, RgbKey, RgbIV,
                                 ref encStream);

            int totalLength = (int)encStream.Length;
            byte[] totalBytes = bufferManager.TakeBuffer(totalLength);
            Array.Copy(encStream.GetBuffer(), 0, totalBytes, 0, totalLength);
            // Example: a 4-byte prefix, a 64-byte RSA block and 48 bytes of ciphertext give a
            // totalLength of 116. The segment then covers bytes 4 to 115, even if the pooled array
            // is larger.
            ArraySegment<byte> byteBuffer = new ArraySegment<byte>(totalBytes, messageOffset, totalLength - messageOffset);
            return byteBuffer;
        }

        /// <summary>
        /// Reverse of EncryptClientRequest for a message with no prefix. It recovers the salt from
        /// the leading block, which requires the provider to hold the private key. Setting Salt
        /// here also fixes the key that EncryptServerResponse will use.
        /// </summary>
        public ArraySegment<byte> DecryptClientRequest(ArraySegment<byte> buffer, BufferManager bufferManager)
        {
            _sharedKey = new byte[RSACryptoServiceProvider.KeySize / 8];
            Array.Copy(buffer.Array, _sharedKey, _sharedKey.Length);

            Salt = _RSACryptoServiceProvider.Decrypt(_sharedKey, false);

            int offset = _sharedKey.Length;
            int count = buffer.Count - offset;
            MemoryStream encStream = new MemoryStream(buffer.Array, offset, count);
            MemoryStream gzStream = new MemoryStream((int)encStream.Length);

            SymmetricDecryptData(encStream, RgbKey, RgbIV,
                                 gzStream);
            encStream.Dispose();
            bufferManager.ReturnBuffer(buffer.Array);
            MemoryStream decompressedStream = new MemoryStream(5 * (int)gzStream.Length);
            gzStream.Position = 0;
            DecompressBuffer(gzStream, decompressedStream);
            int totalLength = (int)decompressedStream.Length;
            byte[] totalBytes = bufferManager.TakeBuffer(totalLength);
            Array.Copy(decompressedStream.GetBuffer(), 0, totalBytes, 0, totalLength);
            ArraySegment<byte> byteBuffer = new ArraySegment<byte>(totalBytes, 0, totalLength);
            return byteBuffer;
        }

        /// <summary>
        /// Decrypts with the key derived from the salt of the last request this instance encrypted;
        /// the reply itself carries no salt.
        /// </summary>
        public ArraySegment<byte> DecryptServerResponse(ArraySegment<byte> buffer, BufferManager bufferManager, int messageOffset)
        {
            MemoryStream encStream = new MemoryStream(buffer.Array, messageOffset, buffer.Count - messageOffset);
            MemoryStream gzStream = new MemoryStream((int)encStream.Length);

            SymmetricDecryptData(encStream, RgbKey, RgbIV,
                                 gzStream);
            encStream.Dispose();
            MemoryStream decompressedStream = new MemoryStream(5 * (int)gzStream.Length);
            // The prefix is copied before the array returns to the pool, and the decompressed body
            // is appended right after it.
            decompressedStream.Write(buffer.Array, 0, messageOffset);
            bufferManager.ReturnBuffer(buffer.Array);
            gzStream.Position = 0;
            DecompressBuffer(gzStream, decompressedStream);
            int totalLength = (int)decompressedStream.Length;
            byte[] totalBytes = bufferManager.TakeBuffer(totalLength);
            Array.Copy(decompressedStream.GetBuffer(), 0, totalBytes, 0, totalLength);
            ArraySegment<byte> byteBuffer = new ArraySegment<byte>(totalBytes, messageOffset, totalLength - messageOffset);
            return byteBuffer;
        }

        /// <summary>
        /// Uses the current key and writes no RSA block, so the output is only the prefix followed
        /// by the ciphertext.
        /// </summary>
        public ArraySegment<byte> EncryptServerResponse(ArraySegment<byte> buffer, BufferManager bufferManager, int messageOffset)
        {
            MemoryStream gzStream = CompressBuffer(buffer, messageOffset);

            MemoryStream encStream = new MemoryStream((int)gzStream.Length + messageOffset);
            encStream.Write(buffer.Array, 0, messageOffset);
            bufferManager.ReturnBuffer(buffer.Array);
            SymmetricEncryptData(gzStream, RgbKey, RgbIV, ref encStream);

            int totalLength = (int)encStream.Length;
            byte[] totalBytes = bufferManager.TakeBuffer(totalLength);
            Array.Copy(encStream.GetBuffer(), 0, totalBytes, 0, totalLength);
            ArraySegment<byte> byteBuffer = new ArraySegment<byte>(totalBytes, messageOffset, totalLength - messageOffset);
            return byteBuffer;
        }

        /// <summary>
        /// Reads in 4096-byte chunks until Read returns 0. Output is written at unencryptedStream's
        /// current position, so callers rewind it before decompressing.
        /// </summary>
        public static void SymmetricDecryptData(MemoryStream encryptedStream,
                                                byte[] rgbKey,
                                                byte[] rgbIV,
                                                MemoryStream unencryptedStream)
        {
            RijndaelManaged sourceDecryption = new RijndaelManaged();
            ICryptoTransform xformFromSource = sourceDecryption.CreateDecryptor(rgbKey, rgbIV);
            CryptoStream decryptedStream = new CryptoStream(encryptedStream, xformFromSource, CryptoStreamMode.Read);
            byte[] tempBytes = new byte[4096];
            while (true)
            {
                int count = decryptedStream.Read(tempBytes, 0, tempBytes.Length);
                if (count > 0)
                {
                    unencryptedStream.Write(tempBytes, 0, count);
                    continue;
                }
                break;
            }
            decryptedStream.Close();
        }

        /// <summary>
        /// Disposing the GZipStream writes the gzip trailer but leaves memoryStream open. Its
        /// position then equals the compressed length.
        /// </summary>
        public static MemoryStream CompressBuffer(ArraySegment<byte> buffer, int messageOffset)
        {
            MemoryStream memoryStream = new MemoryStream(buffer.Count);

            using (GZipStream gzStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
            {
                gzStream.Write(buffer.Array, messageOffset, buffer.Count - messageOffset);
            }

            return memoryStream;
        }

        /// <summary>
        /// FlushFinalBlock pads to the next multiple of 16, so 40 bytes become 48 and 48 become 64.
        /// Closing the CryptoStream closes the stream it wraps. For that reason encryptedStream is
        /// first replaced, through ref, by a new stream over the same buffer with GetBuffer
        /// allowed, so callers can still read Length.
        /// </summary>
        public static void SymmetricEncryptData(MemoryStream unEncryptedStream,
                                                      byte[] rgbKey,
                                                      byte[] rgbIV,
                                                      ref MemoryStream encryptedStream)
        {
            RijndaelManaged destinationEncryption = new RijndaelManaged();
            ICryptoTransform xformToDestination = destinationEncryption.CreateEncryptor(rgbKey, rgbIV);
            CryptoStream encryptedStreamDestination = new CryptoStream(encryptedStream, xformToDestination, CryptoStreamMode.Write);
            encryptedStreamDestination.Write(unEncryptedStream.GetBuffer(), 0, (int)unEncryptedStream.Length);
            encryptedStreamDestination.FlushFinalBlock();
            encryptedStream = new MemoryStream(encryptedStream.GetBuffer(), 0, (int)encryptedStream.Length, true, true);
            encryptedStreamDestination.Close();
        }

        /// <summary>
        /// Decompresses from the current position, and disposing the GZipStream also disposes
        /// memoryStream.
        /// </summary>
        public static void DecompressBuffer(MemoryStream memoryStream, MemoryStream decompressedStream)
        {
            byte[] bytes = new byte[4096];

            using (GZipStream gzStream = new GZipStream(memoryStream, CompressionMode.Decompress))
            {
                int count;
                while ((count = gzStream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    decompressedStream.Write(bytes, 0, count);
                }
            }
        }
    }
}
