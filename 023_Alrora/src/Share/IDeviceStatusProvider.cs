/*
 * Contract for recording a status item against a device identified by key.
 */
using System;

namespace Alrora.Share
{
    public interface IDeviceStatusProvider
    {
        void SetStatus(Guid deviceKey, DeviceStatusItem statusItem);
    }
}
