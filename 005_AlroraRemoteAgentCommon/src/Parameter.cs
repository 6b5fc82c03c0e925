/*
 * One argument for InvokeMethodRequest, stored as an assembly-qualified type name plus serialized
 * text.
 */
namespace Alrora.RemoteAgent.Common
{
    using JetBrains.Annotations;
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class Parameter
    {
        public Parameter(Type parameterType, string serializedParameter)
        {
            // When parameterType is null, both properties stay null even if text was given. For
            // example, new Parameter(null, "x") yields two nulls, which is why both are marked
            // CanBeNull.
            if (parameterType != null)
            {
                this.ParameterType = parameterType.AssemblyQualifiedName;
                this.SerializedParameter = serializedParameter;
            }
        }

        [DataMember]
        [CanBeNull]
        public string SerializedParameter { get; private set; }

        [DataMember]
        [CanBeNull]
        public string ParameterType { get; private set; }
    }
}
