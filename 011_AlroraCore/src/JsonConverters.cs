using System;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Alrora.Core.Internal
{
    /// <summary>
    /// Writes enums as their names; a name or number that no longer matches a member is read as
    /// the enum's default value (or null for a nullable enum) instead of failing.
    /// </summary>
    internal sealed class StringToEnumConverterDefaultOnError : StringEnumConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (JsonSerializationException)
            {
                var underlying = Nullable.GetUnderlyingType(objectType);
                if (underlying != null) return null;
                return Activator.CreateInstance(objectType);
            }
        }
    }

    /// <summary>
    /// Writes XML objects (XmlNode, XNode) as their XML text and reads them back from it.
    /// </summary>
    internal sealed class XmlToJson : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(XmlNode).IsAssignableFrom(objectType) || typeof(XNode).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is XmlNode node) writer.WriteValue(node.OuterXml);
            else if (value is XNode xnode) writer.WriteValue(xnode.ToString(SaveOptions.DisableFormatting));
            else writer.WriteNull();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var text = (string)reader.Value;
            if (typeof(XNode).IsAssignableFrom(objectType))
            {
                if (objectType == typeof(XDocument)) return XDocument.Parse(text);
                return XElement.Parse(text);
            }
            var document = new XmlDocument();
            document.LoadXml(text);
            if (objectType.IsAssignableFrom(typeof(XmlDocument))) return document;
            return document.DocumentElement;
        }
    }
}
