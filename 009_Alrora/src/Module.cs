/*
 * Holds a single static helper that returns its integer argument unchanged.
 */
using Alrora.Share;
using Alrora.WcfService;
using Alrora.Core.Error;

internal sealed class Module
{
    /// <summary>
    /// Any int, negative or zero included, comes back as is.
    /// </summary>
    public static int Identity(int value)
    {
        return (value);
    }
}
