/*
 * Data contracts describing a function by name, namespace, base type, parameter list and whether
 * its return parameter is null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Core
{
    [DataContract]
    public class EdmFunctionWrapper
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string NamespaceName { get; set; }
        [DataMember]
        public string BaseTypeName { get; set; }
        [DataMember]
        public List<FunctionParameterWrapper> Parameters { get; set; }
        [DataMember]
        public bool ReturnParameterIsNull { get; set; }
    }

    [DataContract]
    public class FunctionParameterWrapper
    {
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// Mode and BaseTypeName have no DataMember attribute, so DataContract serialization writes
        /// only a parameter's Name.
        /// </summary>
        public string Mode { get; set; }
        public string BaseTypeName { get; set; }       
    }
}
