using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Alrora.Core.Internal
{
    /// <summary>
    /// JSON serialization of service-call parameters, with the type names kept where a declared
    /// type is less specific than the value, and the product's custom converters.
    /// </summary>
    internal static class SerializationEx
    {
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ContractResolver = new CustomContractResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        /// <summary>
        /// Writes obj as UTF-8 JSON to the stream; the stream is left open.
        /// </summary>
        public static void Serialize(object obj, Stream stream, bool indent)
        {
            var serializer = JsonSerializer.Create(s_Settings);
            serializer.Formatting = indent ? Formatting.Indented : Formatting.None;
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true))
            using (var jsonWriter = new JsonTextWriter(writer))
            {
                serializer.Serialize(jsonWriter, obj);
            }
        }

        public static object Deserialize(Type type, byte[] data)
        {
            var serializer = JsonSerializer.Create(s_Settings);
            using (var reader = new StreamReader(new MemoryStream(data), Encoding.UTF8))
            using (var jsonReader = new JsonTextReader(reader))
            {
                return serializer.Deserialize(jsonReader, type);
            }
        }

        /// <summary>
        /// The type is given by its (assembly-qualified or full) name.
        /// </summary>
        public static object Deserialize(string typeName, byte[] data)
        {
            var type = Type.GetType(typeName, false);
            if (type == null)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(typeName, false);
                    if (type != null) break;
                }
            }
            if (type == null)
                throw new TypeLoadException(String.Format("Type '{0}' could not be found.", typeName));
            return Deserialize(type, data);
        }
    }
}
