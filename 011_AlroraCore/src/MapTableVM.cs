/*
 * Backs an editor for a map table held as a DataTable. It builds index descriptors from the key
 * columns, flags rows that duplicate another row's key values, and keeps a text summary of the
 * rows. A view model is built either over an existing MapTable, which is wired up at once, or over
 * a global setting. The global case starts from an empty placeholder named after the setting until
 * LoadGlobalMapTableAsync swaps in the loaded table. InitializeUi subscribes to row and column
 * events: row changes flow through ValidateChange to ValidateMappings and the description, and
 * column extender changes flow through RaiseColumnChanged to GenerateTableState.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace Alrora.Core
{
    public class MapTableVm : ViewModelBase
    {
        #region Privates
        /// <summary>
        /// Set by SuspendValidation and cleared by ResumeValidation; it is a flag, not a counter,
        /// so one resume ends any number of suspends.
        /// </summary>
        private bool m_IsValidationSuspended;

        private string m_Description;
        private MapTable m_MapTable;
        /// <summary>
        /// Set only by the global-setting constructor; it is null for a view model built over a
        /// MapTable.
        /// </summary>
        private readonly IGlobalSetting m_GlobalMapTableSetting;
        private HashSet<DataRow> m_RowsInError;
        private bool m_HasKeyColumns;

        #endregion

        #region Constructors

        /// <summary>
        /// Throws ArgumentException for a null table, then wires the table up immediately through
        /// InitializeUi.
        /// </summary>
        public MapTableVm(MapTable mapTable)
        {
            m_MapTable = mapTable ?? throw (new ArgumentException("mapTable parameter cannot be null"));
            InitializeUi();

            // re-evaluate mappings when 'IsCaseSensitive' is changed...
            mapTable.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == nameof(MapTable.IsCaseSensitive)) ValidateMappings();
            };
        }

        /// <summary>
        /// Creates an unloaded placeholder without calling InitializeUi. Until the table is loaded,
        /// renaming the setting renames the placeholder; after loading, the name is no longer
        /// followed.
        /// </summary>
        public MapTableVm(IGlobalSetting mapTableGlobal)
        {
            m_GlobalMapTableSetting = mapTableGlobal;
            m_MapTable = new MapTable
            {
                MappingTableName = mapTableGlobal.Name,
                GlobalMapTableScope = mapTableGlobal.Scope,
                IsGlobal = true,
                IsGlobalTableLoaded = false
            };

            ((INotifyPropertyChanged)mapTableGlobal).PropertyChanged += (o, e) =>
            {
                if (!m_MapTable.IsGlobalTableLoaded && e.PropertyName == nameof(mapTableGlobal.Name))
                    m_MapTable.MappingTableName = mapTableGlobal.Name;
            };
        }

        /// <summary>
        /// Does nothing once the table is loaded. When the setting has no bytes yet, they are
        /// fetched through the IGlobalSettingsUiProvider, and if no provider is registered the
        /// method returns with the placeholder unchanged. The loaded table replaces the placeholder
        /// and gets its handlers through InitializeUi before the MapTable change is raised.
        /// </summary>
        public async System.Threading.Tasks.Task LoadGlobalMapTableAsync()
        {
            if(MapTable.IsGlobalTableLoaded) return;

            try
            {
                Mouse.OverrideCursor = Cursors.AppStarting;

                if (!m_GlobalMapTableSetting.HasBytes)
                {
                    var globalProvider = ServiceProvider.GetInstance<IGlobalSettingsUiProvider>();
                    if (globalProvider == null) return;
                    await globalProvider.PopulateGlobalAsync(m_GlobalMapTableSetting, false);
                }

                m_MapTable = (MapTable)m_GlobalMapTableSetting.GlobalSettingObject;
                m_MapTable.IsGlobal = true;
                m_MapTable.IsGlobalTableLoaded = true;

                InitializeUi();
                RaisePropertyChanged(nameof(MapTable));
            }
            finally
            {
                // Runs on every exit, including the early return and exceptions, so the busy
                // cursor is always cleared.
                Mouse.OverrideCursor = null;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the underlying mapping table.
        /// </summary>
        public MapTable MapTable => m_MapTable;

        /// <summary>
        /// Gets the collection of rows which are in error.
        /// </summary>
        public HashSet<DataRow> RowsInError
        {
            get
            {
                // Created on first use and then kept; ValidateMappings refills this same instance
                // rather than replacing it.
                return m_RowsInError ?? (m_RowsInError = new HashSet<DataRow>());
            }
        }
        /// <summary>
        /// Indicates whether the map-table has at least one column which is configured for use as an input value (i.e., an Index Column)... 
        /// </summary>
        public bool HasKeyColumns { get { return m_HasKeyColumns; } set
            {
                // Raises a change only when the value actually changes.
                if (m_HasKeyColumns == value) return;
                m_HasKeyColumns = value;
                RaisePropertyChanged(false, nameof(HasKeyColumns));
            }
        }

        /// <summary>
        /// Rebuilds the index descriptors, then watches each existing column's extender. Each
        /// handler is removed before it is added, so a repeat call, as from
        /// LoadGlobalMapTableAsync, leaves one subscription per event on the same table.
        /// </summary>
        public void InitializeUi()
        {
            GenerateTableState();
            foreach (DataColumn c in m_MapTable.DataTable.Columns)
            {
                WatchColumn(c);
            }
            m_MapTable.DataTable.Columns.CollectionChanged -= OnColumnCollectionChanged;
            m_MapTable.DataTable.Columns.CollectionChanged += OnColumnCollectionChanged;
            m_MapTable.DataTable.RowChanged -= ValidateChange;
            m_MapTable.DataTable.RowDeleted -= ValidateChange;
            m_MapTable.DataTable.TableNewRow -= ValidateChange;
            m_MapTable.DataTable.RowChanged += ValidateChange;
            m_MapTable.DataTable.RowDeleted += ValidateChange;
            m_MapTable.DataTable.TableNewRow += ValidateChange;

        }
        /// <summary>
        /// Only added columns are watched here; removals need no action.
        /// </summary>
        private void OnColumnCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            if (e.Action == CollectionChangeAction.Add)
            {
                WatchColumn(e.Element as DataColumn);
            }
        }
        /// <summary>
        /// Columns without an extender are ignored; the -= before += keeps a column watched twice
        /// from raising twice.
        /// </summary>
        private void WatchColumn(DataColumn column)
        {
            if (column == null) return;
            var ext = column.GetExtender();
            if (ext == null) return;
            ext.PropertyChanged -= RaiseColumnChanged;
            ext.PropertyChanged += RaiseColumnChanged;
        }
        public void SuspendValidation()
        {
            m_IsValidationSuspended = true;
        }
        public void ResumeValidation()
        {
            m_IsValidationSuspended = false;
        }
        /// <summary>
        /// Descriptors in Indexes are reused: their lists are cleared, then refilled by grouping
        /// key columns on IndexKey, and a descriptor is added for each key not seen before. A
        /// descriptor's output columns are all columns outside it. Two or more columns give a
        /// "Multi-column index" name and one gives "Single column index".
        /// </summary>
        public void GenerateTableState()
        {
            // Obtain columns...
            var columns = m_MapTable.DataTable.Columns.Cast<DataColumn>()
                .Select(c => c.GetExtender()).OrderBy(c => c.ColumnIndex)
                .ToList();

            Indexes.ForEach(i =>
            {
                i.Columns.Clear();
                i.OutputColumns.Clear();
            });
            // Determine indexes...
            foreach(var column in columns)
            {
                if (!column.IsKeyColumn) continue;
                var index = Indexes.FirstOrDefault(i => i.IndexKey == column.IndexKey.Value);
                if (index == null) index = Indexes.AddWithReturn(new ColumnIndexDescriptor { IndexKey = column.IndexKey.Value });
                index.Columns.Add(column);
            }
            foreach(var index in Indexes)
            {
                index.OutputColumns.AddRange(columns.Except(index.Columns));
                var indexColumnsString = index.Columns
                    .OrderBy(c => c.ColumnIndex)
                    .Select(c => String.Format("'{0}'", c.ColumnName))
                    .Stringify(" + ");

                if (index.Columns.Count > 1)
                {
                    index.Name = $"Multi-column index: {indexColumnsString}";
                }
                else
                    index.Name = $"Single column index: {indexColumnsString}";
            }
        }

        // This collection will only contain the columns of type Index
        private ObservableCollection<ColumnIndexDescriptor> m_Indexes;
        public ObservableCollection<ColumnIndexDescriptor> Indexes
        {
            get
            {
                return m_Indexes ?? (m_Indexes = new ObservableCollection<ColumnIndexDescriptor>());
            }
        }

        /// <summary>
        /// Ignores changes whose args report MakesChannelDirty as false. An IndexKey change alters
        /// which columns form an index, so descriptors are rebuilt, duplicates are checked again
        /// and Indexes is raised. Any other extender change is passed on as a DataTable change of
        /// the MapTable.
        /// </summary>
        private void RaiseColumnChanged(object sender, PropertyChangedEventArgs e)
        {
            var ce = e as EldetorPropertyChangedEventArgs;
            if (ce != null && !ce.MakesChannelDirty) return;

            if (e.PropertyName == "IndexKey")
            {
                GenerateTableState();
                ValidateMappings();
                RaisePropertyChanged(nameof(Indexes));

            }
            else MapTable.ForwardRaisePropertyChanged(new PropertyChangedEventArgs(nameof(MapTable.DataTable)));
        }

        /// <summary>
        /// Shared handler for RowChanged, RowDeleted and TableNewRow. A row from TableNewRow is
        /// still detached and not yet in the table, so it is skipped until it is added and
        /// RowChanged fires.
        /// </summary>
        private void ValidateChange(object sender, EventArgs e)
        {
            if (m_IsValidationSuspended) return;

            var newRowArgs = e as DataTableNewRowEventArgs;
            if (newRowArgs != null && newRowArgs.Row.RowState == DataRowState.Detached) return;

            MapTable.ForwardRaisePropertyChanged(new PropertyChangedEventArgs(nameof(MapTable.DataTable)));

            ValidateMappings();

            // The description is refreshed after validation, and it is not refreshed while
            // validation is suspended.
            Description = GetDescription();
        }

        /// <summary>
        /// Flags rows that MapTable.Lookup matches on another row's key values. Key columns are
        /// grouped by IndexKey, and for each group, each row not already flagged or deleted is
        /// looked up by its values. Every other matching row is flagged. Example: if Lookup returns
        /// rows 0 and 1 for row 0's values, row 1 is flagged and then skipped as a search row, so
        /// row 0 stays unflagged.
        /// </summary>
        public void ValidateMappings()
        {
            // Obtain a list of all conditionals and the columns defined within.
            var rowsInError = new HashSet<DataRow>();

            var columnsByIndexKey = new Dictionary<Guid, List<DataColumnExtender>>();

            foreach (var c in m_MapTable.DataTable.Columns.Cast<DataColumn>())
            {
                var ext = c.GetExtender();
                if (ext == null || !ext.IsKeyColumn) continue;
                List<DataColumnExtender> indexColumns;
                if (!columnsByIndexKey.TryGetValue(ext.IndexKey.Value, out indexColumns))
                {
                    indexColumns = new List<DataColumnExtender>();
                    columnsByIndexKey.Add(ext.IndexKey.Value, indexColumns);
                }
                indexColumns.Add(ext);
            }

            // Without index columns no row can be a duplicate, so any rows still flagged are
            // cleared.
            HasKeyColumns = columnsByIndexKey.Any();

            // With no key columns and nothing flagged there is nothing to do. With no key columns
            // but rows still flagged, the loop below does not run and the empty result clears
            // them.
            if (!HasKeyColumns && RowsInError.Count == 0) return;

            foreach (var index in columnsByIndexKey.Values)
            {
                // Marks each column of the group as part of a multi-column index when the group
                // has two or more columns.
                index.ForEach(c => c.IsMultiKeyIndex = index.Count > 1);
                var searchPattern = new Dictionary<string, string>();
                for (var i = 0; i < m_MapTable.DataTable.Rows.Count; i++)
                {
                    var currentRow = m_MapTable.DataTable.Rows[i];
                    // The flagged set is shared by all indexes, so a row flagged under one index
                    // is not used as a search row for the next.
                    if (rowsInError.Contains(currentRow) || currentRow.RowState == DataRowState.Deleted) continue;
                    foreach (var c in index)
                    {
                        // Cell values are read as strings; a DBNull cell becomes an empty string.
                        searchPattern[c.Column.ColumnName] = System.Convert.ToString(currentRow[c.Column.ColumnName]);
                    }
                    var matchingRows = this.MapTable.Lookup(searchPattern);
                    foreach (var match in matchingRows)
                    {
                        if (ReferenceEquals(match.Row, currentRow)) continue;
                        // The following row is redundant
                        rowsInError.Add(match.Row);
                    }

                }
            }

            // When the new set enumerates the same as the current one, no change is raised;
            // otherwise the existing set is cleared and refilled in place.
            if (RowsInError.SequenceEqual(rowsInError)) return;
            RowsInError.Clear();
            RowsInError.AddRange(rowsInError);
            RaisePropertyChanged("RowsInError", true, false);
        }

        /// <summary>
        /// Gets the textual contents of the mapping table.
        /// </summary>
		public string Description
		{
			get
			{
				// Computed on first read and then cached; ValidateChange and RemoveColumn refresh
				// it through the setter, which raises only when the text differs.
				return m_Description ?? (m_Description = GetDescription());
			}
			set
            {
                if (m_Description == value) return;
                m_Description = value;
                RaisePropertyChanged(nameof(Description));
            }
		}

	    /// <summary>
	    /// Returns an empty string when there are no rows or every row is deleted. Otherwise each
	    /// live row's cells are joined with "→" and rows are joined with ", " inside braces, so
	    /// rows (a, b) and (c, d) give "{a→b, c→d}".
	    /// </summary>
	    private string GetDescription()
	    {
		    if (m_MapTable.DataTable.Rows.Cast<DataRow>().All(r => r.RowState == DataRowState.Deleted)) return String.Empty;

		    var sb = new StringBuilder("{");
			foreach (var r in m_MapTable.DataTable.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted))
            {
                foreach (var c in m_MapTable.DataTable.Columns.Cast<DataColumn>())
                {
					sb.Append(r[c]).Append("→");
                }

            sb.RemoveFromEnd(1).Append(", ");
				// Once the text passes 2000 characters, "....." is appended and the loop stops;
				// the final two-character trim leaves the text ending in ", ...}".
				if (sb.Length > 2000)
				{
					sb.Append(".....");
					break;
				}
            }
			sb.RemoveFromEnd(2);
			return sb.Append("}").ToString();
		}

        /// <summary>
        /// Adds a new column to the configuration's datatable.
        /// </summary>
        public DataColumnExtender AppendColumn()
        {
            // Names the column after the current count plus one, so a table with 3 columns gets
            // "Col 4". The extender gets the same name and a new ColumnKey before the column is
            // added, and the index descriptors are rebuilt afterwards.
            var mapTable = MapTable;
            // ReSharper disable once SpecifyACultureInStringConversionExplicitly
            var colName = "Col " + (mapTable.DataTable.Columns.Count + 1);
            var col = new DataColumn(colName);
            var ext = col.GetExtender();
            ext.ColumnName = colName;
            ext.ColumnKey = Guid.NewGuid();
            mapTable.DataTable.Columns.Add(col);
            GenerateTableState();
            MapTable.RaisePropertyChanged(nameof(MapTable.DataTable));
            return ext;
        }
        /// <summary>
        /// Rebuilds the descriptors and the description after removal, so neither one still lists
        /// the removed column.
        /// </summary>
        public void RemoveColumn(DataColumn column)
        {
            MapTable.DataTable.Columns.Remove(column);
            GenerateTableState();
            Description = GetDescription();
            MapTable.RaisePropertyChanged(nameof(MapTable.DataTable));
        }
        #endregion

    }
}
