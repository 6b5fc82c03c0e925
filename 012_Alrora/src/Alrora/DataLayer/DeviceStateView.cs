using System;

namespace Alrora.DataLayer
{
    /// <summary>
    /// A row of the DeviceStateView database view.
    /// </summary>
    public class DeviceStateView
    {
        public Guid ChannelKey { get; set; }
        public Guid DeviceKey { get; set; }
        public Guid PluginKey { get; set; }
        public string DeviceName { get; set; }
        public string Keywords { get; set; }
        public string Status { get; set; }
        public bool IsPaused { get; set; }
        public bool IsDeleted { get; set; }
        public byte[] Rowversion { get; set; }
    }
}
