/*
 * Reply to a method call that carries the result as serialized text plus the assembly-qualified
 * name of its type.
 */
namespace Alrora.RemoteAgent.Common
{
    using JetBrains.Annotations;
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class InvokeMethodResponse
    {
        public InvokeMethodResponse([NotNull] Type returnType, [NotNull] string serializedResponse)
        {
            // The Type is reduced to its AssemblyQualifiedName string so it can be serialized; a
            // null returnType throws NullReferenceException here.
            this.ReturnType = returnType.AssemblyQualifiedName;
            this.SerializedResponse = serializedResponse;
        }

        [DataMember]
        public string SerializedResponse { get; private set; }

        [DataMember]
        [NotNull]
        public string ReturnType { get; set; }
    }
}
