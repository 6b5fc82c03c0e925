/*
 * Plain settable data holder describing a function's name, namespace, base type and parameters.
 */
using System.Collections.Generic;

namespace Alrora.EdmGenerator
{
    public class EdmFunctionWrapper
    {
        public string Name { get; set; }
        public string NamespaceName { get; set; }
        public string BaseTypeName { get; set; }
        public List<FunctionParameterWrapper> Parameters { get; set; }
        /// <summary>
        /// Nullable, so null stays distinct from false.
        /// </summary>
        public bool? IsComposable { get; set; }
    }
}
