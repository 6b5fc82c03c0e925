/*
 * Lets Newtonsoft.Json store an IPAddress as a JSON string and a List<IPAddress> as an array of
 * strings. Reading parses each string back with IPAddress.Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Alrora.Core.Internal
{
    public class IPAddressConverter : JsonConverter
    {
        /// <summary>
        /// Accepts only these two exact types; subclasses and other collection types are not
        /// handled.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(IPAddress))
                return true;
            if (objectType == typeof(List<IPAddress>))
                return true;
            return false;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType == typeof(IPAddress))
            {
                var token = JToken.Load(reader);
                // A JSON null for a single address yields null instead of a parse attempt.
                if (token.Type == JTokenType.Null)
                    return null;
                return IPAddress.Parse(token.ToString());
            }
            if (objectType == typeof (List<IPAddress>))
            {
                // Each array element is cast to string and parsed, so a malformed entry makes
                // IPAddress.Parse throw.
                return JToken.Load(reader).Select(address => IPAddress.Parse((string)address)).ToList();
            }
            throw new NotImplementedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Types are compared exactly, as in CanConvert.
            if (value.GetType() == typeof (IPAddress))
            {
                JToken token = JToken.FromObject(value.ToString());
                token.WriteTo(writer);
            }
            else if (value.GetType() == typeof (List<IPAddress>))
            {
                JToken.FromObject(((List<IPAddress>) value).Select(n => n.ToString()).ToList()).WriteTo(writer);
            }
            else
                throw new NotImplementedException();
        }
    }
}
