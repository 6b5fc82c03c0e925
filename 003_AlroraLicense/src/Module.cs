/*
 * Provides one static method that returns its integer argument unchanged.
 */
using System.ServiceModel;

internal sealed class Module
{
    public static int Identity(int value)
    {
        return value;
    }
}
