namespace Alrora.Share
{
    /// <summary>
    /// Base class for velrevan devices with a typed configuration: Load reads the device's stored
    /// configuration text (JSON) into Configuration.
    /// </summary>
    public abstract class VelreVanBaseDevice<TConfig> : VelreVanBaseDevice where TConfig : class
    {
        public TConfig Configuration { get; set; }

        public override void Load(string configuration)
        {
            base.Load(configuration);
            if (!string.IsNullOrEmpty(configuration))
                Configuration = Serialization.Deserialize<TConfig>(configuration);
        }
    }
}
