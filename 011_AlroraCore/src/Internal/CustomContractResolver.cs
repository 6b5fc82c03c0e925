using System;
using System.Collections.Concurrent;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Alrora.Core.Internal
{
    /// <summary>
    /// Converters are keyed by their runtime type, so at most one instance of each converter type
    /// is held.
    /// </summary>
    internal sealed class CustomContractResolver : DefaultContractResolver
    {
        private JsonConverter m_EncryptConverter;

        private readonly ConcurrentDictionary<Type, JsonConverter> m_CustomConverters =
            new ConcurrentDictionary<Type, JsonConverter>();

        public CustomContractResolver()
        {
            m_CustomConverters.TryAdd(typeof (StringToEnumConverterDefaultOnError), new StringToEnumConverterDefaultOnError());
            m_CustomConverters.TryAdd(typeof(XmlToJson), new XmlToJson());
            m_CustomConverters.TryAdd(typeof(IPAddressConverter), new IPAddressConverter());
        }

        /// <summary>
        ///   Registers a converter to be used by the next serialization call.
        /// </summary>
        /// <param name = "converter">The converter to be used by this resolver.</param>
        public void RegisterConverter(JsonConverter converter)
        {
            var converterType = converter.GetType();
            // TryAdd keeps an existing converter of the same type and silently drops this one. A
            // null converter throws at GetType.
            m_CustomConverters.TryAdd(converterType, converter);
        }

        /// <summary>
        /// Unregisters a converter by type.
        /// </summary>
        public void UnregisterConverter(Type converterType)
        {
            JsonConverter removedConverter;
            // Removing a type that is not registered does nothing.
            m_CustomConverters.TryRemove(converterType, out removedConverter);
        }

		/// <summary>
        /// Registers encryption converter
        /// </summary>
        /// <param name="encryptionConverter">The encryption converter to be used by this resolver.</param>
	    public void RegisterEncryptionConverter(JsonConverter encryptionConverter)
	    {
	        // Only the first non-null converter is kept, and later calls are ignored.
	        if (m_EncryptConverter == null) m_EncryptConverter = encryptionConverter;

	    }

        /// <summary>
        /// Tries a cached converter first and falls back onto the DefaultContractResolver implementation.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>A custom converter when used by the serializer.</returns>
        protected override JsonConverter ResolveContractConverter(Type objectType)
        {
            // ConcurrentDictionary enumeration order is not defined. If several converters accept
            // a type, registration order does not decide which one is returned.
            foreach (var converter in m_CustomConverters.Values)
            {
                // Check to see if the converter is capable of converting the requested type
                if (converter.CanConvert(objectType)) return converter;
            }

            // The base resolver picks up a JsonConverterAttribute on the type.
            return base.ResolveContractConverter(objectType);
        }

        /// <summary>
        /// Creates a <see cref="T:Newtonsoft.Json.Serialization.JsonProperty"/> for the given <see cref="T:System.Reflection.MemberInfo"/>.
        /// </summary>
        /// <param name="member">The member to create a <see cref="T:Newtonsoft.Json.Serialization.JsonProperty"/> for.</param>
        /// <param name="memberSerialization">The member's parent <see cref="T:Newtonsoft.Json.MemberSerialization"/>.</param>
        /// <returns>
        /// A created <see cref="T:Newtonsoft.Json.Serialization.JsonProperty"/> for the given <see cref="T:System.Reflection.MemberInfo"/>.
        /// </returns>
        protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            // Contracts are cached per resolver, so this runs once per type. An encryption
            // converter registered after a type is first resolved does not reach that type's
            // properties.
            var property = base.CreateProperty(member, memberSerialization);
            // Only encrypt string property values
            if (m_EncryptConverter == null || property.PropertyType != typeof(string)) return property;

            // If the member has the attribute, then create the EncryptValue JsonConverter
            if (member.GetCustomAttribute<EncryptedAttribute>() != null)
            {
                // Both are set so the encrypt converter applies to this member on both read and
                // write.
                property.Converter = m_EncryptConverter;
                property.MemberConverter = m_EncryptConverter;
            }
            return property;
        }
    }
}
