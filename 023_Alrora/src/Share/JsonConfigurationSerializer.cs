using Alrora.Core;
using System;

namespace Alrora.Share
{
	/// <summary>
	/// Fields marked for encryption are decrypted after deserialization and encrypted on a copy
	/// before serialization.
	/// </summary>
	public class JsonConfigurationSerializer : ISerializationProvider
	{
		private readonly Encryption m_encryption = new Encryption( null );

		/// <summary>
		/// Deserializes the specified JSON string into an instance of the specified type.
		/// </summary>
		public T Deserialize<T>( String data )
		{
			var result = Serialization.Deserialize<T>( data );
			// Decryption runs in place on the freshly deserialized object.
			m_encryption.DecryptClass( result );
			return result;
		}

		/// <summary>
		/// Deserializes the specified JSON string into an instance of the specified type.
		/// </summary>
		public object Deserialize( Type objectType, String data )
		{
			var result = Serialization.Deserialize( objectType, data );
			m_encryption.DecryptClass( result );
			return result;
		}

		/// <summary>
		/// Deserializes the specified JSON string into an instance of the specified type.
		/// </summary>
		public object Deserialize( string objectType, String data )
		{
			var result = Serialization.Deserialize( objectType, data );
			m_encryption.DecryptClass( result );
			return result;
		}

		/// <summary>
		/// Serializes the specified object into a JSON string.
		/// </summary>
		public string Serialize( object obj )
		{
			if( Encryption.HasEncryptAttribute( obj ) )
			{
				// A clone is encrypted so the caller's object keeps its plaintext values after
				// serialization.
				obj = Serialization.Clone( obj );
				Encryption.EncryptClassProperties( obj );
			}

			return Serialization.Serialize( obj, true );
		}

		/// <summary>
		/// Serializes the specified object into a JSON compressed byte array.
		/// </summary>
		public byte[] SerializeAndCompress( object obj )
		{
			return Compression.Compress( Serialization.Serialize( obj ) );
		}

		public string SymmetricEncrypt( string data )
		{
			return m_encryption.SymmetricEncrypt( data );
		}

		public string SymmetricDecrypt( string data )
		{
			return m_encryption.SymmetricDecrypt( data );
		}
	}
}
