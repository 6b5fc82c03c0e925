using System;
using System.Collections.Generic;
using System.Linq;

namespace Alrora.Core
{
    /// <summary>
    /// Base class of user-written function classes (transform and branching functions). The device
    /// sets the channel and the map tables before Start; MapTablesByName looks tables up by name.
    /// </summary>
    public class BaseCustomFunctions : IBaseCustomCode
    {
        private List<MapTable> m_MapTables = new List<MapTable>();
        private Dictionary<string, MapTable> m_MapTablesByName;

        public IMessageChannelDevice MessageChannel { get; set; }

        public List<MapTable> MapTables
        {
            get { return m_MapTables; }
            set
            {
                m_MapTables = value ?? new List<MapTable>();
                m_MapTablesByName = null;
            }
        }

        /// <summary>
        /// The map tables by name (case-insensitive); of two tables with one name the first wins.
        /// </summary>
        public Dictionary<string, MapTable> MapTablesByName
        {
            get
            {
                if (m_MapTablesByName == null)
                {
                    var byName = new Dictionary<string, MapTable>(StringComparer.OrdinalIgnoreCase);
                    foreach (var table in m_MapTables.Where(t => t?.MappingTableName != null))
                        if (!byName.ContainsKey(table.MappingTableName))
                            byName.Add(table.MappingTableName, table);
                    m_MapTablesByName = byName;
                }
                return m_MapTablesByName;
            }
        }

        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
        }
    }
}
