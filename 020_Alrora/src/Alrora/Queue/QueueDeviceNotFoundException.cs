using System;
using System.Runtime.Serialization;

namespace Alrora.Queue
{
    /// <summary>
    /// Thrown when a device key names no queue: the device has no repository, or it is not an
    /// active queue device.
    /// </summary>
    [Serializable]
    public class QueueDeviceNotFoundException : Exception
    {
        public QueueDeviceNotFoundException(Guid deviceKey)
            : base(string.Format("Queue device '{0}' was not found.", deviceKey))
        {
            DeviceKey = deviceKey;
        }

        protected QueueDeviceNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            DeviceKey = (Guid)info.GetValue("DeviceKey", typeof(Guid));
        }

        public Guid DeviceKey { get; private set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("DeviceKey", DeviceKey);
        }
    }
}
