/*
 * Declares how a method descriptor and supplied parameter values become a list of argument
 * objects.
 */
using System.Collections.Generic;

namespace Alrora.Core.Internal.DynamicInvoker
{
    public interface IParameterResolver
    {
        IList<object> ResolveMethodParameters(MethodDescriptor method, IList<Parameter> values);
    }
}
