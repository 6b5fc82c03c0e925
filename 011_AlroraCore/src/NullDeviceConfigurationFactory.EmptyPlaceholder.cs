namespace Alrora.Core
{

    /// <summary>
    /// Configuration factory type referenced by the null device plugin.
    /// </summary>
    public class NullDeviceConfigurationFactory
    { }

}
