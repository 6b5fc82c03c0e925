using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Alrora.Device
{
    /// <summary>
    /// Marks compiled custom code as allowed (or not) to run inside the client for test runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ClientRunnableAttribute : Attribute
    {
        public ClientRunnableAttribute(bool isClientRunnable)
        {
            IsClientRunnable = isClientRunnable;
        }

        public bool IsClientRunnable { get; private set; }
    }

    public static class AlroraHelper
    {
        /// <summary>
        /// Whether the custom code object may run on the client: its [ClientRunnable] value, true
        /// when it carries none.
        /// </summary>
        public static bool ClientRunnable(object customCode)
        {
            if (customCode == null) return false;
            var attribute = customCode.GetType().GetCustomAttributes(typeof(ClientRunnableAttribute), true).Cast<ClientRunnableAttribute>().FirstOrDefault();
            return attribute == null || attribute.IsClientRunnable;
        }
    }

    /// <summary>
    /// Thrown when a client test run reaches custom code that may not run on the client.
    /// </summary>
    [Serializable]
    public class ExecutingCodeOnClientNotSupportedException : Exception
    {
        public ExecutingCodeOnClientNotSupportedException(string message) : base(message)
        {
        }

        protected ExecutingCodeOnClientNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The debug symbols of compiled custom code, sent from the server to the client debugger.
    /// </summary>
    [DataContract]
    public class PdbContainer
    {
        [DataMember]
        public string PdbName { get; set; }

        [DataMember]
        public byte[] PdbBytes { get; set; }
    }
}
