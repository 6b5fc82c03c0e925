/*
 * Describes a remote method call as data. InvokeServiceMethodRequest names a remote agent, a
 * target component and a method, and carries each argument as a Parameter. A Parameter stores its
 * argument's full type name plus a byte payload produced by SerializationEx; byte arrays are the
 * exception and are stored as-is. Deserialize reverses this for an expected Type. Both classes are
 * DataContract types, so only their DataMember properties are serialized.
 */
using Alrora.Core.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Alrora.Core
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    [Obsolete("This attribute no longer restricts which methods are remotely invocable and is only kept for backwards compatibility. Only methods described by your interface can be remotely called.")]
    public class AllowInvocationAttribute : Attribute
    {
    }

    public class InvalidInvocationException : Exception
    {
        public InvalidInvocationException(string message) : base(message)
        {
        }
    }

    [DataContract]
    public class InvokeServiceMethodRequest
    {
        public InvokeServiceMethodRequest(Guid remoteAgentKey, IntegratorComponent target, string methodName, List<Parameter> parameters)
        {
            RemoteAgentKey = remoteAgentKey;
            MethodName = methodName;
            Parameters = parameters;

            Target = target;
        }

        [DataMember]
        public Guid RemoteAgentKey { get; private set; }

        [DataMember]
        public IntegratorComponent Target { get; set; }

        [DataMember]
        public string MethodName { get; private set; }

        [DataMember]
        public List<Parameter> Parameters { get; private set; }

        /// <summary>
        /// Produces text such as Target - MethodName(p1, p2), key, with each parameter rendered by
        /// Parameter.ToString.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - {1}({2}), {3}", Target, MethodName, Parameters.Stringify(", "), RemoteAgentKey);
        }
    }

    [DataContract]
    public class Parameter
    {
        public Parameter()
        {
        }

        /// <summary>
        /// A null argument records only the type name and leaves SerializedParameter null. A byte[]
        /// argument is kept by reference without serializing; anything else is serialized starting
        /// from a 32768-byte buffer.
        /// </summary>
        public Parameter(Type type, object parameter)
        {
            ParameterType = type.FullName;

            if (parameter == null)
                return;

            var byteArr = parameter as byte[];
            SerializedParameter = byteArr ?? Serialize(parameter, 32768);
        }

        /// <summary>
        /// Full type names are cached once, for example System.Int32. They serve as ParameterType
        /// and are compared against in Deserialize and ToString.
        /// </summary>
        static readonly string m_IntFullName = typeof(int).FullName;
        static readonly string m_LongFullName = typeof(long).FullName;
        static readonly string m_StringFullName = typeof(string).FullName;
        static readonly string m_GuidFullName = typeof(Guid).FullName;
        static readonly string m_ByteArrayFullName = typeof(byte[]).FullName;
        static readonly string m_BoolTypeFullName = typeof(bool).FullName;

        public Parameter(int value)
        {
            ParameterType = m_IntFullName;
            SerializedParameter = Serialize(value, 100);
        }

        public Parameter(bool value)
        {
            ParameterType = m_BoolTypeFullName;
            SerializedParameter = Serialize(value, 100);
        }

        public Parameter(string value)
        {
            ParameterType = m_StringFullName;
            // A null string stays null rather than being serialized. Length only sizes the initial
            // buffer, so even an empty string serializes into a stream that grows as needed.
            SerializedParameter = value == null ? null : Serialize(value, value.Length);
        }

        public Parameter(Guid value)
        {
            ParameterType = m_GuidFullName;
            SerializedParameter = Serialize(value, 100);
        }

        public Parameter(long value)
        {
            ParameterType = m_LongFullName;
            SerializedParameter = Serialize(value, 100);
        }

        /// <summary>
        ///  Buffer
        /// </summary>
        public Parameter(byte[] value)
        {
            // The caller's array is kept by reference, so later changes to it alter the payload.
            ParameterType = m_ByteArrayFullName;
            SerializedParameter = value;
        }

        /// <summary>
        /// estimatedSize is only the MemoryStream's starting capacity. ToArray returns exactly the
        /// written bytes, so a low estimate only costs a regrowth.
        /// </summary>
        private byte[] Serialize(object obj, int estimatedSize)
        {
            var ms = new System.IO.MemoryStream(estimatedSize);
            SerializationEx.Serialize( obj, ms, false);
            return ms.ToArray();
        }

        public object Deserialize(Type type)
        {
            if (SerializedParameter == null)
                return null;
            // This check uses the requested type, not ParameterType. It returns the raw payload
            // because byte arrays are never serialized on the way in.
            if(type.FullName == m_ByteArrayFullName)
                return SerializedParameter;

            return SerializationEx.Deserialize(type, SerializedParameter);
        }

        public override string ToString()
        {
            string str = null;
            try
            {
                if (SerializedParameter != null)
                {
                    // Byte arrays and payloads over 100 bytes print only their length, for example
                    // (Len = 200). Shorter payloads are deserialized by type name for display, and
                    // any failure leaves str null.
                    if (ParameterType == m_ByteArrayFullName || SerializedParameter.Length > 100)
                        str = string.Format("(Len = {0})", SerializedParameter.Length);
                    else
                        str = SerializationEx.Deserialize(ParameterType, SerializedParameter).ToString();
                }
            }
            catch
            {
            }

            return string.Format("{0} {1}", ParameterType, str);
        }

        [DataMember]
        public byte[] SerializedParameter { get; private set; }

        [DataMember]
        public string ParameterType { get; private set; }
    }
}
