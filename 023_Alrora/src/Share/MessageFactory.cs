/*
 * Converts message strings to objects and back, using an optional IMessageFactory registered per
 * message type. RegisterType fills two case-insensitive caches. The response cache is keyed by
 * message type name and read by Serialize. The request cache is keyed by both the message type
 * name and the factory type name and read by Deserialize. An instance that is not GlobalInstance
 * falls back to the global caches on a miss, and request misses are resolved by reflection and
 * cached. Where no factory applies, the shared Serialization helper does the work. Four small
 * factories handle XDocument, HL7Message, plain string and XmlDocument.
 */
using System;
using System.Collections.Concurrent;
using Alrora.Core;
using Alrora.Share.Logger;
using System.Collections.Generic;
using System.Linq;

namespace Alrora.Share
{
    public class MessageFactory : IMessageFactoryProvider
    {
        private static readonly ILogger Log = LogManager.GetLogger("Alrora.Core.MessageFactory");

        /// <summary>
        /// Keyed by message type FullName. An entry's value can be null, because Serialize caches a
        /// miss from the global lookup as well.
        /// </summary>
        private readonly ConcurrentDictionary<string, MessageFactoryAndType> _responseFactoryCache =
            new ConcurrentDictionary<string, MessageFactoryAndType>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Holds entries under both the message type name and the factory type name, so Deserialize
        /// can be given either name and find the same pair.
        /// </summary>
        private readonly ConcurrentDictionary<string, MessageFactoryAndType> _requestFactoryCache =
            new ConcurrentDictionary<string, MessageFactoryAndType>(StringComparer.OrdinalIgnoreCase);

        private static readonly Type FactoryRegistryType = typeof(IMessageFactory);
        /// <summary>
        /// Other instances consult this shared instance's caches when their own lookups miss.
        /// </summary>
        public static readonly MessageFactory GlobalInstance = new MessageFactory();

        /// <summary>
        /// Empties only this instance's caches; GlobalInstance keeps its entries unless it is the
        /// instance being cleared.
        /// </summary>
        public void Clear()
        {
            _responseFactoryCache.Clear();
            _requestFactoryCache.Clear();
        }

        public void RegisterType(Type type, IMessageFactory factory = null)
        {
            var value = new MessageFactoryAndType(type, factory);
            // AddOrUpdate makes the latest registration win for Serialize.
            _responseFactoryCache.AddOrUpdate(type.FullName, value, (k, v) => value);

            // TryAdd keeps the first request entry under the message type name, so registering the
            // type again does not replace it. The entry under the factory name below is replaced.
            // For example, RegisterType(typeof(string), new StringMessageFactory()) stores the
            // pair under "System.String" and "Alrora.Share.StringMessageFactory".
            _requestFactoryCache.TryAdd(type.FullName, value);

            if (factory != null)
                _requestFactoryCache.AddOrUpdate(factory.GetType().FullName, value, (k, v) => value);
        }

        /// <summary>
        /// pluginName is a type full name. The lookup order is this cache, then the global cache,
        /// then a reflection search whose result is cached here.
        /// </summary>
        public object Deserialize(string pluginName, string messageData)
        {
            MessageFactoryAndType factory;

            if (!_requestFactoryCache.TryGetValue(pluginName, out factory))
            {
                if (!ReferenceEquals(this, GlobalInstance))
                {
                    // A hit in the global cache is used but not copied into this instance, so
                    // later calls repeat both lookups.
                    GlobalInstance._requestFactoryCache.TryGetValue(pluginName, out factory);
                }
                if (factory == null)
                {
                    // If the resolved type implements IMessageFactory, it is created through its
                    // parameterless constructor and recorded as both the message type and the
                    // factory. The factory therefore receives its own type as the type argument.
                    var type = GetTypeEx(pluginName);
                    if (type == null)
                    {
                        //Fallback (unlikely to happen)
                        Log.DebugFormat("Failed to find type for :{0}", pluginName);
                        // The raw string is returned unchanged and nothing is cached, so the next
                        // call with this name searches again.
                        return (messageData);
                    }

                    IMessageFactory messageFactory = null;
                    if (FactoryRegistryType.IsAssignableFrom(type))
                    {
                        messageFactory = (IMessageFactory)Activator.CreateInstance(type);
                    }
                    factory = new MessageFactoryAndType(type, messageFactory);
                    // If another thread added the name first, its entry stays in the cache, but
                    // this call still uses the pair it just built.
                    _requestFactoryCache.TryAdd(pluginName, factory);

                }
            }

            if (factory.MessageFactory == null)
                return (Serialization.Deserialize(factory.MessageType, messageData));
            return (factory.MessageFactory.Deserialize(factory.MessageType, messageData));
        }

        /// <summary>
        /// Type.GetType finds assembly-qualified names, or types in the calling assembly and
        /// mscorlib, matching case-sensitively and returning null instead of throwing. Otherwise
        /// every loaded assembly is searched in order and the first match wins; the result is null
        /// if no loaded assembly has the type.
        /// </summary>
        public static Type GetTypeEx(string fullTypeName)
        {
            Type returnVal = Type.GetType(fullTypeName, false, false);

            if (returnVal == null)
            {
                var currentAssembly = AppDomain.CurrentDomain.GetAssemblies();
                returnVal = currentAssembly.Select(a => a.GetType(fullTypeName, false, false)).FirstOrDefault(a => a != null);
            }

            return returnVal;
        }

        /// <summary>
        /// Works like the string overload, but the type is already known, so no reflection search
        /// is needed. The factory receives the argument type rather than the cached MessageType.
        /// </summary>
        public object Deserialize(Type type, string messageData)
        {
            var typeName = type.FullName;
            MessageFactoryAndType factory;

            if (!_requestFactoryCache.TryGetValue(typeName, out factory))
            {
                if (!ReferenceEquals(this, GlobalInstance))
                {
                    GlobalInstance._requestFactoryCache.TryGetValue(typeName, out factory);
                }

                if (factory == null)
                {
                    IMessageFactory messageFactory = null;
                    if (FactoryRegistryType.IsAssignableFrom(type))
                    {
                        messageFactory = (IMessageFactory)Activator.CreateInstance(type);
                    }
                    factory = new MessageFactoryAndType(type, messageFactory);
                    _requestFactoryCache.TryAdd(typeName, factory);
                }
            }

            if (factory.MessageFactory == null)
                return (Serialization.Deserialize(type, messageData));
            return (factory.MessageFactory.Deserialize(type, messageData));
        }

        public string Serialize(object message, ref Type type)
        {
            // A type passed in overrides the message's runtime type for the lookup. If both the
            // type and the message are null, message.GetType throws NullReferenceException.
            var messageType = type ?? message.GetType();
            var typeName = messageType.FullName;
            MessageFactoryAndType factory;

            if (!_responseFactoryCache.TryGetValue(typeName, out factory))
            {
                if (!ReferenceEquals(this, GlobalInstance))
                {
                    GlobalInstance._responseFactoryCache.TryGetValue(typeName, out factory);
                    // Caches the global result even when it is null, so this instance later skips
                    // the global lookup for this type. A type registered globally after that point
                    // is not seen here.
                    _responseFactoryCache.TryAdd(typeName, factory);
                }
            }

            if (factory == null)
                return (Serialization.Serialize(message, false));
            if (factory.MessageFactory == null)
                return (Serialization.Serialize(message, false));
            // The type is reported back as the factory's type, which RegisterType also uses as a
            // request-cache key, so the receiver can pass its FullName to Deserialize. On the
            // default serialization paths, type is left as it was passed in.
            type = factory.FactoryType;
            return (factory.MessageFactory.Serialize(message));
        }

        /// <summary>
        /// Pairs a message type with its optional factory; a null factory means the default
        /// Serialization helper is used.
        /// </summary>
        private class MessageFactoryAndType
        {
            public MessageFactoryAndType(Type messageType, IMessageFactory messageFactory)
            {
                MessageType = messageType;
                MessageFactory = messageFactory;
            }

            public IMessageFactory MessageFactory
            {
                get;
                private set;
            }

            private Type _factoryType;

            /// <summary>
            /// Reads the factory's runtime type once and keeps it. It returns null when there is no
            /// factory.
            /// </summary>
            public Type FactoryType
            {
                get
                {
                    if (MessageFactory == null)
                        return (_factoryType);
                    if (_factoryType != null)
                        return (_factoryType);

                    _factoryType = MessageFactory.GetType();
                    return (_factoryType);
                }
            }

            public Type MessageType
            {
                get;
                private set;
            }
        }
    }

    public class XDocumentMessageFactory : IMessageFactory
    {
        public object Deserialize(Type type, string messageData)
        {
            // Ignores the type argument; Parse throws on malformed XML.
            return System.Xml.Linq.XDocument.Parse(messageData,
                System.Xml.Linq.LoadOptions.None);
        }

        public string Serialize(object obj)
        {
            var doc = obj as System.Xml.Linq.XDocument;
            // The null check runs before the type check, so null gets an ArgumentException and a
            // wrong type gets an Exception naming the actual type. The other factories below use
            // the same order.
            if (obj == null)
                throw new ArgumentException("XDocument is null!", "message");

            if (doc == null)
                throw new Exception(string.Format("Expecting object of type System.Xml.Linq.XDocument but got type {0}",
                    obj.GetType().FullName));
            // DisableFormatting writes the document without added indentation or line breaks.
            return doc.ToString(System.Xml.Linq.SaveOptions.DisableFormatting);

        }
    }

    public class HL7MessageFactory : IMessageFactory
    {
        public object Deserialize(Type type, string messageData)
        {
            // Parsing is delegated entirely to HL7Message.Create; the type argument is ignored.
            return Core.HL7.HL7Message.Create(messageData);
        }

        public string Serialize(object obj)
        {
            var hl7 = obj as Core.HL7.HL7Message;
            if (obj == null)
                throw new ArgumentException("HL7Message is null!", "message");
            if (hl7 == null)
                throw new Exception(string.Format("Expecting object of type Alrora.Core.HL7.HL7Message but got type {0}",
                    obj.GetType().FullName));

            return hl7.ToString();
        }
    }

    public class StringMessageFactory : IMessageFactory
    {
        public object Deserialize(Type type, string messageData)
        {
            // Passes the text through unchanged in both directions.
            return messageData;
        }

        public string Serialize(object obj)
        {
            var message = obj as string;
            if (obj == null)
                throw new ArgumentException("String is null!", "message");
            if (message == null)
                throw new Exception(string.Format("Expecting object of type System.String but got type {0}",
                    obj.GetType().FullName));

            return message;
        }
    }

    public class XmlDocumentMessageFactory : IMessageFactory
    {
        public object Deserialize(Type type, string messageData)
        {
            var result = new System.Xml.XmlDocument();
            // LoadXml throws on malformed XML; OuterXml in Serialize writes the document back as a
            // single string.
            result.LoadXml(messageData);
            return result;
        }

        public string Serialize(object obj)
        {
            var xmlDocument = obj as System.Xml.XmlDocument;
            if (obj == null)
                throw new ArgumentException("XmlDocument is null!", "message");
            if (xmlDocument == null)
                throw new Exception(string.Format("Expecting object of type System.Xml.XmlDocument but got type {0}",
                    obj.GetType().FullName));
            return xmlDocument.OuterXml;
        }
    }
}
