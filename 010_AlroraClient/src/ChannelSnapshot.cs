/*
 * Holds a channel entity with a timestamp and a dirty flag; the three properties are plain
 * auto-properties with no logic of their own.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Markup;

using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using System.Xml.Serialization;

namespace Alrora.Client
{
    public class ChannelSnapshot
    {
        public bool IsDirty { get; set; }
        public Share.Entity.Channel Channel { get; set; }
        public DateTime Stamp { get; set; }
    }
}
