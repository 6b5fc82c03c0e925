using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Alrora.Core
{
    /// <summary>
    /// A lookup table used by transforms and conditions. MappingItems holds the simple two-column
    /// form (in value to out value); DataTable holds the multi-column form edited through
    /// MapTableVm, whose key columns are described by each column's DataColumnExtender.
    /// </summary>
    [DataContract]
    public class MapTable : NotifyBase
    {
        private Guid m_TableId;
        private string m_MappingTableName;
        private bool m_IsCaseSensitive;
        private bool m_UnmatchedUnchanged;
        private string m_NotMatchedValue;
        private Tracker<MappingTableItem> m_MappingItems;
        private DataTable m_DataTable;
        private bool m_IsGlobal;
        private GlobalSettingScope m_GlobalMapTableScope;

        [DataMember]
        public Guid TableId
        {
            get { return m_TableId; }
            set { if (m_TableId == value) return; m_TableId = value; RaisePropertyChanged(nameof(TableId)); }
        }

        [DataMember]
        public string MappingTableName
        {
            get { return m_MappingTableName; }
            set { if (m_MappingTableName == value) return; m_MappingTableName = value; RaisePropertyChanged(nameof(MappingTableName)); }
        }

        [DataMember]
        public bool IsCaseSensitive
        {
            get { return m_IsCaseSensitive; }
            set { if (m_IsCaseSensitive == value) return; m_IsCaseSensitive = value; RaisePropertyChanged(nameof(IsCaseSensitive)); }
        }

        /// <summary>
        /// When set, a value with no mapping passes through unchanged instead of becoming
        /// NotMatchedValue.
        /// </summary>
        [DataMember]
        public bool UnmatchedUnchanged
        {
            get { return m_UnmatchedUnchanged; }
            set { if (m_UnmatchedUnchanged == value) return; m_UnmatchedUnchanged = value; RaisePropertyChanged(nameof(UnmatchedUnchanged)); }
        }

        [DataMember]
        public string NotMatchedValue
        {
            get { return m_NotMatchedValue; }
            set { if (m_NotMatchedValue == value) return; m_NotMatchedValue = value; RaisePropertyChanged(nameof(NotMatchedValue)); }
        }

        [DataMember]
        public Tracker<MappingTableItem> MappingItems
        {
            get
            {
                if (m_MappingItems == null)
                {
                    m_MappingItems = new Tracker<MappingTableItem>();
                    m_MappingItems.CollectionChanged += (o, e) => RaisePropertyChanged(nameof(MappingItems));
                    m_MappingItems.MemberPropertyChanged += (o, e) => PropogatePropertyChanged(e);
                }
                return m_MappingItems;
            }
            set
            {
                m_MappingItems = null;
                if (value != null) MappingItems.AddRange(value);
                RaisePropertyChanged(nameof(MappingItems));
            }
        }

        [DataMember]
        public DataTable DataTable
        {
            get { return m_DataTable ?? (m_DataTable = new DataTable(MappingTableName ?? "MapTable")); }
            set { m_DataTable = value; RaisePropertyChanged(nameof(DataTable)); }
        }

        [DataMember]
        public bool IsGlobal
        {
            get { return m_IsGlobal; }
            set { if (m_IsGlobal == value) return; m_IsGlobal = value; RaisePropertyChanged(false, nameof(IsGlobal)); }
        }

        [DataMember]
        public GlobalSettingScope GlobalMapTableScope
        {
            get { return m_GlobalMapTableScope; }
            set { if (m_GlobalMapTableScope == value) return; m_GlobalMapTableScope = value; RaisePropertyChanged(false, nameof(GlobalMapTableScope)); }
        }

        /// <summary>
        /// For a global table: whether its contents have been fetched yet.
        /// </summary>
        public bool IsGlobalTableLoaded { get; set; }

        /// <summary>
        /// Raises PropertyChanged with arguments built by someone else (e.g. the table's view model).
        /// </summary>
        public void ForwardRaisePropertyChanged(PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e);
        }

        private StringComparison Comparison(bool isCaseSensitive)
        {
            return isCaseSensitive ? StringComparison.CurrentCulture : StringComparison.InvariantCultureIgnoreCase;
        }

        private MappingTableItem Find(string value, bool isCaseSensitive)
        {
            var comparison = Comparison(isCaseSensitive);
            return MappingItems.FirstOrDefault(i => !i.IsEmpty && String.Equals(i.InValue ?? String.Empty, value ?? String.Empty, comparison));
        }

        /// <summary>
        /// Maps a value: the out value of the first item whose in value matches; otherwise the
        /// value itself when UnmatchedUnchanged is set, else NotMatchedValue.
        /// </summary>
        public string Evaluate(string value, bool isCaseSensitive)
        {
            var item = Find(value, isCaseSensitive);
            if (item != null) return item.OutValue;
            return UnmatchedUnchanged ? value : NotMatchedValue;
        }

        /// <summary>
        /// True when some item's in value matches.
        /// </summary>
        public bool EvaluateCondition(string value, bool isCaseSensitive)
        {
            return Find(value, isCaseSensitive) != null;
        }

        private DataColumn GetColumn(string columnName)
        {
            foreach (DataColumn column in DataTable.Columns)
            {
                var extender = column.ExtendedProperties["0"] as DataColumnExtender;
                if (extender != null && String.Equals(extender.ColumnName, columnName, StringComparison.OrdinalIgnoreCase))
                    return column;
            }
            return DataTable.Columns.Contains(columnName) ? DataTable.Columns[columnName] : null;
        }

        /// <summary>
        /// True when some row holds the value in the named column (matched by IsCaseSensitive).
        /// </summary>
        public bool HasMatch(string columnName, string value)
        {
            var column = GetColumn(columnName);
            if (column == null)
                throw new Exception(String.Format("Column '{0}' not found in map table '{1}'.", columnName, MappingTableName));

            var comparison = Comparison(IsCaseSensitive);
            return DataTable.Rows.Cast<DataRow>()
                .Any(r => r.RowState != DataRowState.Deleted && String.Equals(r[column] as string ?? String.Empty, value ?? String.Empty, comparison));
        }

        /// <summary>
        /// The rows whose cells equal every (column name, value) pair of the pattern.
        /// </summary>
        public List<DataRowView> Lookup(IDictionary<string, string> searchPattern)
        {
            var comparison = Comparison(IsCaseSensitive);
            var result = new List<DataRowView>();
            foreach (DataRowView rowView in DataTable.DefaultView)
            {
                var row = rowView.Row;
                if (row.RowState == DataRowState.Deleted) continue;
                if (searchPattern.All(p => String.Equals(row[p.Key] as string ?? String.Empty, p.Value ?? String.Empty, comparison)))
                    result.Add(rowView);
            }
            return result;
        }

        /// <summary>
        /// The items as text, e.g. {a→b, c→d}, cut after about 2000 characters.
        /// </summary>
        public string GetDescription()
        {
            var items = MappingItems.Where(i => !i.IsEmpty).ToList();
            if (items.Count == 0) return String.Empty;

            var sb = new StringBuilder("{");
            foreach (var item in items)
            {
                sb.Append(item.InValue).Append("→").Append(item.OutValue).Append(", ");
                if (sb.Length > 2000)
                {
                    sb.Append(".....");
                    break;
                }
            }
            sb.RemoveFromEnd(2);
            return sb.Append("}").ToString();
        }

        public override string ToString()
        {
            return MappingTableName;
        }
    }
}
