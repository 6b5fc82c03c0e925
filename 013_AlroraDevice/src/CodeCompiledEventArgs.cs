/*
 * Declares a delegate type for handlers that take a sender object and a DynamicClass argument.
 */
using Alrora.Share;

namespace Alrora.Device
{
    public delegate void CodeCompiledEventArgs(object sender, DynamicClass e);
}
