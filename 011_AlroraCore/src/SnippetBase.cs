using System;
using System.Collections.Generic;
using System.Linq;

namespace Alrora.Core
{
    /// <summary>
    /// Base class of the code snippets a transform device compiles. The device hands it its in
    /// tables and map tables once (Initialize), tells it when the device starts and stops, and
    /// passes every message to ProcessMessage; while a message is processed it is MessageContext.
    /// </summary>
    public class SnippetBase : IBaseCustomCode
    {
        private readonly Dictionary<string, string> m_Templates = new Dictionary<string, string>();

        public Guid DeviceKey { get; private set; }

        public IDevice Device { get; private set; }

        public IMessageChannelDevice MessageChannel { get; set; }

        public List<InTable> InTables { get; private set; } = new List<InTable>();

        public List<MapTable> MapTables { get; private set; } = new List<MapTable>();

        /// <summary>
        /// Code templates by file name.
        /// </summary>
        public Dictionary<string, string> Templates => m_Templates;

        /// <summary>
        /// Objects the device hands its code by name (the template device's Razor engine as "razorEngine").
        /// </summary>
        public Dictionary<string, object> DeviceContext { get; } = new Dictionary<string, object>();

        /// <summary>
        /// The message being processed.
        /// </summary>
        public IMessageContext MessageContext { get; set; }

        public void Initialize(Guid deviceKey, IEnumerable<InTable> inTables, IEnumerable<MapTable> mapTables, IDevice device)
        {
            DeviceKey = deviceKey;
            InTables = inTables?.ToList() ?? new List<InTable>();
            MapTables = mapTables?.ToList() ?? new List<MapTable>();
            Device = device;
        }

        public virtual void OnDeviceStart()
        {
        }

        public virtual void OnDeviceStop()
        {
        }

        public virtual void ProcessMessage(IMessageContext context)
        {
            MessageContext = context;
        }

        /// <summary>
        /// Whether the value is one of the in table's entries.
        /// </summary>
        public bool InTable(string value, InTable table, bool isCaseSensitive)
        {
            if (table == null) throw new ArgumentNullException(nameof(table));
            return table.Evaluate(value, isCaseSensitive);
        }

        /// <summary>
        /// The value mapped through the map table.
        /// </summary>
        public string MapTable(string value, MapTable table, bool isCaseSensitive)
        {
            if (table == null) throw new ArgumentNullException(nameof(table));
            return table.Evaluate(value, isCaseSensitive);
        }
    }
}
