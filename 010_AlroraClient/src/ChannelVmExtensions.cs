namespace Alrora.Client
{
    using System.Linq;
    using Alrora.Share.Entity;

    public static class ChannelVmExtensions
    {
        /// <summary>
        /// The channel entity as it is sent to the server: each loaded device configuration is
        /// written back to its configuration text, and a copy is returned so the caller can drop
        /// place-holder devices without touching the screen's channel.
        /// </summary>
        public static Channel ChannelForSave(this ChannelVm channelVm)
        {
            foreach (var device in channelVm.Devices.Select(d => d.DeviceEntity).Where(d => d.DeviceConfigurationFactory != null && d.DeviceConfiguration != null))
                device.Configuration = device.DeviceConfigurationFactory.GetConfiguration();
            return channelVm.ChannelEntity.Clone<Channel>();
        }
    }
}
