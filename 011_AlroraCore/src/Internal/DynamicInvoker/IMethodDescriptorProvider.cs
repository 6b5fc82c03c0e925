/*
 * Declares a lookup that finds a method descriptor from a type, a method name and a parameter
 * list.
 */
using System;
using System.Collections.Generic;

namespace Alrora.Core.Internal.DynamicInvoker
{
    public interface IMethodDescriptorProvider
    {
        bool TryGetMethod(Type type, string method, out MethodDescriptor descriptor, IList<Parameter> parameters);
    }
}
