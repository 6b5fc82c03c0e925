using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Alrora.Share
{
    /// <summary>
    /// JSON serialization used for configurations, messages and WCF payloads. Abstract members keep
    /// their type name ($type), so a configuration round-trips through object-typed members; data
    /// contracts marked IsReference keep shared instances. Byte forms are the UTF-8 text.
    /// </summary>
    public static class Serialization
    {
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string Serialize(object obj, bool indent = false)
        {
            return JsonConvert.SerializeObject(obj, obj == null ? typeof(object) : obj.GetType(), indent ? Formatting.Indented : Formatting.None, s_Settings);
        }

        public static T Deserialize<T>(string data)
        {
            return (T)Deserialize(typeof(T), data);
        }

        public static T Deserialize<T>(byte[] data)
        {
            return (T)Deserialize(typeof(T), data);
        }

        public static T Deserialize<T>(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8))
                return Deserialize<T>(reader.ReadToEnd());
        }

        /// <summary>Protocol-buffer form (protobuf-net) of data contracts with ordered members.</summary>
        public static byte[] ProtoSerialize<T>(T obj)
        {
            using (var stream = new MemoryStream())
            {
                ProtoBuf.Serializer.Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public static T ProtoDeserialize<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data))
                return ProtoBuf.Serializer.Deserialize<T>(stream);
        }

        /// <summary>Builds the protocol-buffer serializer of a type ahead of its first use.</summary>
        public static void ProtoPrepareSerializer<T>()
        {
            ProtoBuf.Serializer.PrepareSerializer<T>();
        }

        public static object Deserialize(Type type, string data)
        {
            if (data == null)
                return null;
            return JsonConvert.DeserializeObject(data, type, s_Settings);
        }

        public static object Deserialize(Type type, byte[] data)
        {
            return data == null ? null : Deserialize(type, Encoding.UTF8.GetString(data));
        }

        public static object Deserialize(string typeName, string data)
        {
            return Deserialize(ResolveType(typeName), data);
        }

        public static object Deserialize(string typeName, byte[] data)
        {
            return Deserialize(ResolveType(typeName), data);
        }

        /// <summary>A deep copy made by serializing and deserializing.</summary>
        public static T Clone<T>(T obj)
        {
            if (obj == null)
                return obj;
            return (T)Deserialize(obj.GetType(), Serialize(obj));
        }

        /// <summary>Finds a type by assembly-qualified or full name among the loaded assemblies.</summary>
        public static Type ResolveType(string typeName)
        {
            var type = Type.GetType(typeName, false);
            if (type == null)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(typeName, false);
                    if (type != null)
                        break;
                }
            }
            if (type == null)
            {
                // An assembly-qualified name of an assembly loaded from a plug-in folder.
                var comma = typeName.IndexOf(',');
                if (comma > 0)
                    return ResolveType(typeName.Substring(0, comma).Trim());
                throw new TypeLoadException(string.Format("Type '{0}' could not be found.", typeName));
            }
            return type;
        }
    }

    /// <summary>
    /// Serialization and encryption helpers on the values themselves.
    /// </summary>
    public static class SerializationExtensions
    {
        public static string Serialize(this object obj, bool indent = false)
        {
            return Serialization.Serialize(obj, indent);
        }

        public static T Deserialize<T>(this string data)
        {
            return Serialization.Deserialize<T>(data);
        }

        public static T Deserialize<T>(this byte[] data)
        {
            return Serialization.Deserialize<T>(data);
        }

        public static string SymmetricEncryptData(this string plainText)
        {
            return Encryption.SymmetricEncryptData(plainText);
        }

        public static string SymmetricDecryptData(this string encryptedText)
        {
            return Encryption.SymmetricDecryptData(encryptedText);
        }
    }
}
