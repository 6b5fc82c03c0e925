/*
 * Passes each device status change straight to the shared ChannelMethods instance, keyed by
 * device.
 */
using System;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Queue;
using Alrora.Queue.Entity;
using Alrora.Share;

namespace Alrora
{
    public class DeviceStatusProvider : Alrora.Core.IDeviceStatusProvider
    {
        public void SetStatus(Guid deviceKey, RealtimeDeviceDisplayStatus displayStatus)
        {
            ChannelMethods.Instance.UpdateDeviceStatus(deviceKey, displayStatus);
        }
    }
}
