using System.Reflection;

namespace Alrora.Core.Internal.DynamicInvoker
{
    /// <summary>
    /// A method found by an <see cref="IMethodDescriptorProvider"/>, whose parameters an
    /// <see cref="IParameterResolver"/> fills.
    /// </summary>
    public class MethodDescriptor
    {
        public MethodDescriptor(MethodInfo method)
        {
            Method = method;
        }

        public MethodInfo Method { get; private set; }
    }
}
