namespace Alrora.Client
{
    using System.Linq;
    using Alrora.Share.Entity;

    /// <summary>
    /// Finds, for a device of one channel, the corresponding device of another channel (a snapshot
    /// or a copy of it): the device with the same key, else the device of the same plug-in at the
    /// same place among that plug-in's devices (by sequence); null when there is none.
    /// </summary>
    public static class DeviceMatcher
    {
        public static Device MatchDevice(Device device, Channel deviceChannel, Channel otherChannel)
        {
            var sameKey = otherChannel.Devices.FirstOrDefault(d => d.DeviceKey == device.DeviceKey);
            if (sameKey != null)
                return sameKey;

            var index = deviceChannel.Devices.Where(d => d.PluginKey == device.PluginKey).OrderBy(d => d.Sequence).ToList().IndexOf(device);
            return index < 0 ? null : otherChannel.Devices.Where(d => d.PluginKey == device.PluginKey).OrderBy(d => d.Sequence).Skip(index).FirstOrDefault();
        }
    }
}
