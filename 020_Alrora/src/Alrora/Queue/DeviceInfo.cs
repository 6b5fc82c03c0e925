/*
 * Pairs a device key with a channel key and holds no logic of its own.
 */
using System;
using System.Collections.Generic;
using Alrora.DataLayer;
using Alrora.Share.Entity;

namespace Alrora.Queue
{
    public class DeviceInfo
    {
        public Guid DeviceKey { get; set; }
        public Guid ChannelKey { get; set; }
    }
}
