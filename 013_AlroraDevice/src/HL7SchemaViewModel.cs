/*
 * Backs a WPF editor for an HL7 schema profile kept in an Entity Framework database. The profile
 * holds segments with their fields, data types with their members, and code tables with their
 * values. The constructor starts InitEntities on a background task. That method opens the model
 * container and copies each entity set into observable collections, which sorted and filtered
 * collection views wrap for binding. Commands add, clone, edit, reorder and remove entities
 * through dialogs. Add and clone put accepted entities into both the container and the matching
 * collection, so the saved data and the UI agree. Closing the editor window runs CommitChanges,
 * which validates, asks whether to save, and can cancel the close.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Alrora.Core;
using HL7Spy.Profile;
using System.Windows.Input;
using System.Data.Entity;

namespace Alrora.Device {
	/// <summary>
	/// Command availability comes from the current selection and IsReadOnly at the moment each
	/// canExecute lambda runs. Most edits act on whichever Selected* property is set at that time.
	/// </summary>
	public class HL7SchemaViewModel : ViewModelBase {
		/// <summary>
		/// Supplies the schema name and the database location. After a save with _profilePath set,
		/// its database attachment is pointed at that file.
		/// </summary>
		private readonly HL7SchemaConfiguration _config;
		/// <summary>
		/// Entity Framework context over the profile database. InitEntities creates it and
		/// CommitChanges disposes it on the read-only and saved paths, so the commands assume
		/// initialization has finished.
		/// </summary>
		private Hl7ModelContainer _hl7;
		/// <summary>
		/// Path returned by _config.InitDatabase. Empty means the profile registered under the
		/// schema name was loaded instead of a user-chosen file.
		/// </summary>
		private string _profilePath;
		/// <summary>
		/// Cache for the Owner property, filled on its first successful lookup.
		/// </summary>
		private Window _owner;
		private IEditableCollectionView _segmentsView;
		private ICollectionView _dataTypesFilterView;
		private ICollectionView _dataTypesView;
		private ICollectionView _codeTablesFilterView;
		private ICollectionView _codeTablesView;
		/// <summary>
		/// Observable copies of the container's entity sets. The views below wrap them, and the
		/// commands keep them in step with _hl7.
		/// </summary>
		private SafeObservable<Segment> _segments;
		private SafeObservable<Field> _fields;
		private SafeObservable<DataType> _dataTypes;
		private SafeObservable<DataTypeMember> _typeMembers;
		private SafeObservable<CodeTable> _codeTables;
		private SafeTracker<CodeValue> _codeValues;
		private int _selectedTabIndex;
		private bool _isPerformingOperation;
		private bool _isReadOnly;
		private Segment _selectedSegment;
		private CodeTable _selectedCodeTable;
		private bool _codeTableIsEmpty;
		private Field _selectedField;
		private CodeValue _selectedCodeValue;
		private DataTypeMember _selectedMember;
		private DataType _selectedDataType;
		private string _filterSegmentName;
		private string _filterSegmentDescription;
		private string _filterDataTypeName;
		private string _filterDataTypeDescription;
		private string _filterCodeTableName;
		private string _filterCodeTableDescription;
		private ICommand _cloneSegmentCmd;
		private ICommand _addSegmentCmd;
		private ICommand _removeSegmentCmd;
		private ICommand _editSegmentCmd;
		private ICommand _cloneCodeTableCmd;
		private ICommand _addCodeTableCmd;
		private ICommand _removeCodeTableCmd;
		private ICommand _editCodeTableCmd;
		private ICommand _addFieldCmd;
		private ICommand _removeFieldCmd;
		private ICommand _moveFieldUpCmd;
		private ICommand _moveFieldDownCmd;
		private ICommand _cloneDataTypeCmd;
		private ICommand _addDataTypeCmd;
		private ICommand _removeDataTypeCmd;
		private ICommand _editDataTypeCmd;
		private ICommand _addDataMemberCmd;
		private ICommand _removeDataMemberCmd;
		private ICommand _moveDataMemberUpCmd;
		private ICommand _moveDataMemberDownCmd;
		private ICommand _pasteCodeTableCmd;
		private ICommand _copyCodeTableCmd;
		private string _searchText;
		/// <summary>
		/// Always replaced with a new list, never changed in place, so the setter's change
		/// notification is what refreshes the bound results.
		/// </summary>
		private List<SchemaSearchResult> _searchResults;

		/// <summary>
		/// Owner is resolved from the application's open windows. An HL7SchemaUI window must
		/// therefore already exist when this runs, or subscribing to its Closing event throws on a
		/// null Owner.
		/// </summary>
		public HL7SchemaViewModel(HL7SchemaConfiguration config) {
			_config = config;
			// Sets e.Cancel when CommitChanges returns false. Declining to continue past
			// validation errors, or answering No after a failed commit, keeps the editor open.
			Owner.Closing += (s, e) => {
				e.Cancel = !CommitChanges();
			};
			// Closing the main window also closes the editor, which raises the editor's Closing
			// event and so runs CommitChanges first.
			Application.Current.MainWindow.Closing += (s, e) => {
				Owner.Close();
			};

			//we need to let the UI come all the way up so the loading splash can render
			Task.Run(() => InitEntities());
		}

		/// <summary>
		/// Finds the first open HL7SchemaUI window on first use and caches it. If none is open it
		/// returns null and searches again on the next call.
		/// </summary>
		private Window Owner { get {
			if (_owner == null) _owner = Application.Current.Windows.OfType<HL7SchemaUI>().FirstOrDefault();
			return _owner;
		}}

		/// <summary>
		/// Commits any changes made to the schema
		/// </summary>
		private bool CommitChanges() {
			// Returns true when the window may close. Read-only sessions dispose the container and
			// close with no prompts.
			try {
				if (IsReadOnly) {
					_hl7.Dispose();
					return true;
				}

				// Shows the busy indicator during validation and save. The catch and finally
				// blocks both clear it.
				IsPerformingOperation = true;
				//do some pre-validation here
				var results = _hl7.GetValidationErrors().ToList();
				// Each entry from GetValidationErrors describes one entity, and all its messages
				// are joined one per line. Any answer other than Yes returns false, which cancels
				// the close.
				if (results.Any()) {
					var sb = new StringBuilder();
					foreach (var r in results) r.ValidationErrors.ForEach(e => sb.AppendLine(e.ErrorMessage));
					if (MessageDialog.ShowFormat("Validation Detection", true, MessageDialogStyle.YesNo, Owner, 
						"The following pre-save validation errors were detected. Continue closing editor?\n\n{0}", sb) != true) return false;
				}

				// Closing is allowed without writing anything when the change tracker reports no
				// changes or the user declines to save.
				if (!_hl7.ChangeTracker.HasChanges() || MessageDialog.ShowFormat("Save?", false, MessageDialogStyle.YesNo, Owner, "Save Schema Changes?") != true) return true; //they said, no don't save


				// SaveChanges returns the number of state entries written to the database, and
				// that count decides DialogResult below.
				int recSaved = _hl7.SaveChanges();
				_hl7.Dispose();

				//if they selected a different file to load, we need to redirect the config there at this point
				if(!string.IsNullOrEmpty(_profilePath)) _config.HL7DatabaseAttachment.SetFromFile(_profilePath);

				//if we are being shown as a dialog, close the window on success
				bool isModal = (bool)typeof(Window).GetField("_showingAsDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Owner);
				// The private Window field read by reflection is set only while the window runs
				// under ShowDialog. DialogResult may only be assigned in that state, and it
				// becomes true only when at least one record was saved.
				if (isModal) Owner.DialogResult = recSaved > 0;
				IsPerformingOperation = false;

				return true;
			} catch (Exception e) {
				IsPerformingOperation = false;
				// Any exception during validation or save lands here. Yes returns true and lets
				// the window close, discarding unsaved work; No keeps it open.
				return MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.YesNo,
					"HL7 schema commit operation failed: {0}\n\nClose the schema editor and lose changes?", e) == true;
			} finally {
				IsPerformingOperation = false;
			}
		}

		/// <summary>
		/// Sets up the entity structure for the HL7 schema and binds all the components in the UI
		/// </summary>
		public void InitEntities() {
			// Runs on the thread-pool task started by the constructor. A failure at any step is
			// shown through DisplayErrorDialog, and collections not yet filled stay as they were.
			try {
				//we are still initializing this, so don't dirty up the state until it is settled
				IsPerformingOperation = true;

				//point to our internal database, if it doesn't exist it will be created
				_profilePath = _config.InitDatabase();

				// An empty path loads the profile already registered under the schema name. A
				// non-empty path registers that database file under the schema name and loads it.
				HL7Profile profile;
				//on initial load use the default edmx database
				if (string.IsNullOrEmpty(_profilePath)) {
					//pull the profile reference from the HL7Spy application and load its internal database
					profile = ProfileFactory.GetProfile(_config.SchemaName);
				} else {//otherwise the user opened a new hl7profile database from the underlying DB work
					profile = ProfileFactory.AddProfile(_config.SchemaName, _profilePath);
				}
				// The container opens whichever database the chosen profile points to.
				_hl7 = Hl7ModelContainer.Create(profile.DatabasePath);

				//load entity data into the UI
				Segments.AddRange(_hl7.Segments.ToList());
				// Entity sets are materialized with ToList before copying. CodeTables already
				// holds the "<None>" placeholder, so the loaded tables are added after it.
				Fields.AddRange(_hl7.Fields.ToList());
				DataTypes.AddRange(_hl7.DataTypes.ToList());
				DataMembers.AddRange(_hl7.DataTypeMembers.ToList());
				CodeTables.AddRange(_hl7.CodeTables.ToList());
				CodeValues.AddRange(_hl7.CodeValues.ToList());

				//configure initial default selections
				SelectedSegment = Segments.OrderBy(s => s.Name).FirstOrDefault();
				// The default selection is the first segment by name and, within it, the first
				// field whose Sequence is above zero. SelectedField's setter then also picks the
				// matching code table.
				if (SelectedSegment != null && SelectedSegment.Fields.Count > 0) {
					SelectedField = SelectedSegment.Fields.FirstOrDefault(f => f.Sequence > 0);
				}
				// The default data type is the first by name; null when the database has none.
				SelectedDataType = DataTypes.OrderBy(d => d.Name).FirstOrDefault();
			} catch(Exception e) {
				IsPerformingOperation = false;
				DisplayErrorDialog(e);
			} finally {
				IsPerformingOperation = false;
			}
		}
		#region Public Properties

		/// <summary>
		/// Wraps the default view of Segments, so any control bound straight to Segments shares
		/// this sort and filter. The view is configured once, on first access.
		/// </summary>
		public IEditableCollectionView SegmentsView { get {
			if (_segmentsView == null) {
				var view = CollectionViewSource.GetDefaultView(Segments);
				view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
				// Blank filters show every segment. With both filters set, a segment must contain
				// both texts case-insensitively: name "pi" and description "ident" keep a segment
				// named PID only if its description contains "ident". With one filter set, only
				// that one is tested.
				view.Filter = o => {
					if (string.IsNullOrWhiteSpace(FilterSegmentName) && string.IsNullOrWhiteSpace(FilterSegmentDescription)) return true;
					
					var seg = (Segment)o;
					//include both, match both
					if (!string.IsNullOrWhiteSpace(FilterSegmentName) && !string.IsNullOrWhiteSpace(FilterSegmentDescription)) {
						if (seg.Name.IndexOf(FilterSegmentName, StringComparison.InvariantCultureIgnoreCase) < 0) return false;
						return seg.Description.IndexOf(FilterSegmentDescription, StringComparison.InvariantCultureIgnoreCase) >= 0;
					}

					//include just one, match that one
					if(!string.IsNullOrWhiteSpace(FilterSegmentName)) return seg.Name.IndexOf(FilterSegmentName, StringComparison.InvariantCultureIgnoreCase) >= 0;
					if(!string.IsNullOrWhiteSpace(FilterSegmentDescription)) return seg.Description.IndexOf(FilterSegmentDescription, StringComparison.InvariantCultureIgnoreCase) >= 0;
					return true;
				};
				// The default view of a list is a ListCollectionView, which implements
				// IEditableCollectionView. CloneSegment relies on this for its EditItem and
				// CommitEdit calls.
				_segmentsView = (IEditableCollectionView)view;
			}
			return _segmentsView;
		}}

		public ICollectionView DataTypesFilterView { get {
			if (_dataTypesFilterView == null) {
				// A separate ListCollectionView over DataTypes, so this filter never hides items
				// in DataTypesView.
				_dataTypesFilterView = new ListCollectionView(DataTypes);
				_dataTypesFilterView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
				_dataTypesFilterView.Filter = o => {
					var d = (DataType)o;
					// The combined test runs only when Description is non-null. With both filters
					// "CE" and "coded" set, a type named CE with a null Description falls to the
					// name-only branch and is kept. With only a description filter, types whose
					// Description is null always pass.
					if (!string.IsNullOrWhiteSpace(FilterDataTypeName) && !string.IsNullOrWhiteSpace(FilterDataTypeDescription) && d.Description != null) {
						if(d.Name.IndexOf(FilterDataTypeName, StringComparison.InvariantCultureIgnoreCase) < 0) return false;
						return d.Description.IndexOf(FilterDataTypeDescription, StringComparison.InvariantCultureIgnoreCase) >= 0;
					} else if (!string.IsNullOrWhiteSpace(FilterDataTypeName)) {
						return d.Name.IndexOf(FilterDataTypeName, StringComparison.InvariantCultureIgnoreCase) >= 0;
					} else if (!string.IsNullOrWhiteSpace(FilterDataTypeDescription) && d.Description != null) {
						return d.Description.IndexOf(FilterDataTypeDescription, StringComparison.InvariantCultureIgnoreCase) >= 0;
					}
					return true;
				};
			}
			return _dataTypesFilterView;
		} }

		public ICollectionView DataTypesView { get {
			if (_dataTypesView == null) {
				// An unfiltered view over the same DataTypes list, sorted by name.
				_dataTypesView = new ListCollectionView(DataTypes);
				_dataTypesView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
			}
			return _dataTypesView;
		} }

		public ICollectionView CodeTablesFilterView { get {
			if (_codeTablesFilterView == null) {
				_codeTablesFilterView = new ListCollectionView(CodeTables);
				_codeTablesFilterView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
				_codeTablesFilterView.Filter = o => {
					var t = (CodeTable)o;
					// The placeholder seeded in CodeTables has an empty Name, so it never appears
					// in this filtered list.
					if (string.IsNullOrEmpty(t.Name)) return false;//this is the "<none>" option

					// Below this check the rules match the segment filter: blank shows all, both
					// filters must both match, and a single filter tests only its own column.
					if (string.IsNullOrWhiteSpace(FilterCodeTableName) && string.IsNullOrWhiteSpace(FilterCodeTableDescription)) return true;

					//include both, match both
					if (!string.IsNullOrWhiteSpace(FilterCodeTableName) && !string.IsNullOrWhiteSpace(FilterCodeTableDescription)) {
						if (t.Name.IndexOf(FilterCodeTableName, StringComparison.InvariantCultureIgnoreCase) < 0) return false;
						return t.Description.IndexOf(FilterCodeTableDescription, StringComparison.InvariantCultureIgnoreCase) >= 0;
					}

					//include just one, match that one
					if (!string.IsNullOrWhiteSpace(FilterCodeTableName)) return t.Name.IndexOf(FilterCodeTableName, StringComparison.InvariantCultureIgnoreCase) >= 0;
					if (!string.IsNullOrWhiteSpace(FilterCodeTableDescription)) return t.Description.IndexOf(FilterCodeTableDescription, StringComparison.InvariantCultureIgnoreCase) >= 0;
					return true;
				};
			}
			return _codeTablesFilterView;
		}}

		public ICollectionView CodeTablesView { get {
			if (_codeTablesView == null) {
				_codeTablesView = new ListCollectionView(CodeTables);
				// Sorted by Description and unfiltered, so it keeps the placeholder whose
				// Description is "<None>".
				_codeTablesView.SortDescriptions.Add(new SortDescription("Description", ListSortDirection.Ascending));
			}
			return _codeTablesView;
		} }

		/// <summary>
		/// Each list is created lazily with the view model's Dispatcher and filled by InitEntities.
		/// </summary>
		public SafeObservable<Segment> Segments { get { return _segments ?? (_segments = new SafeObservable<Segment>(Dispatcher)); } }

		public SafeObservable<Field> Fields { get { return _fields ?? (_fields = new SafeObservable<Field>(Dispatcher)); } }

		public SafeObservable<DataType> DataTypes { get { return _dataTypes ?? (_dataTypes = new SafeObservable<DataType>(Dispatcher)); } }

		public SafeObservable<DataTypeMember> DataMembers { get { return _typeMembers ?? (_typeMembers = new SafeObservable<DataTypeMember>(Dispatcher)); } }

		public SafeObservable<CodeTable> CodeTables { get {
			if (_codeTables == null) {
				// The placeholder has Name "" and CodeTableId -1, is seeded before any loaded
				// table, and is never added to _hl7. A field or member whose CodeTableName is ""
				// resolves to it in the Selected* setters.
				_codeTables = new SafeObservable<CodeTable>(Dispatcher) {
					new CodeTable() { Name = "", Description = "<None>", CodeTableId = -1, TableType = TableType.USER }//the normal none requires concrete sequencing :-(
				};
			}
			return _codeTables;
		}}

		/// <summary>
		/// Unlike the other lists this is a SafeTracker. It is filled by InitEntities and scanned
		/// by Search.
		/// </summary>
		public SafeTracker<CodeValue> CodeValues { get { return _codeValues ?? (_codeValues = new SafeTracker<CodeValue>(Dispatcher)); } }

		/// <summary>
		/// The selected tab of the UI
		/// </summary>
		public int SelectedTabIndex {
			// SelectResult uses tab 0 for segments, 1 for data types and 2 for code tables.
			get { return _selectedTabIndex; }
			set { if (_selectedTabIndex != value) {
				_selectedTabIndex = value;
				RaisePropertyChanged();
			} }
		}

		/// <summary>
		/// Whether the UI is currently displaying a busy indicator for an operation
		/// </summary>
		public bool IsPerformingOperation {
			get { return _isPerformingOperation; }
			set { if (_isPerformingOperation != value) {
				_isPerformingOperation = value;
				RaisePropertyChanged();
			} }
		}

		/// <summary>
		/// While true, every editing command's canExecute returns false, and CommitChanges disposes
		/// the container without validating or saving.
		/// </summary>
		public bool IsReadOnly {
			get { return _isReadOnly; }
			set {
				if (_isReadOnly != value) {
					_isReadOnly = value;
					RaisePropertyChanged();
				}
			}
		}

		public Segment SelectedSegment {
			get { return _selectedSegment; }
			set { if (_selectedSegment != value) {
				_selectedSegment = value;
				RaisePropertyChanged();
			} }
		}

		public CodeTable SelectedCodeTable {
			get { return _selectedCodeTable; }
			set { if (_selectedCodeTable != value) {
				_selectedCodeTable = value;
				RaisePropertyChanged();
				// Recomputed on every change of table: true for null or for a table with no
				// values.
				CodeTableIsEmpty = _selectedCodeTable == null || !_selectedCodeTable.CodeValues.Any();
			} }
		}

		public bool CodeTableIsEmpty {
			get { return _codeTableIsEmpty; }
			set {
				if (_codeTableIsEmpty != value) {
					_codeTableIsEmpty = value;
					RaisePropertyChanged();
				}
			}
		}

		public Field SelectedField {
			get { return _selectedField; }
			set{ if (_selectedField != value) {
				// Unhooks the previous field first, so only the current selection's CodeTableName
				// changes drive SelectedCodeTable.
				if (_selectedField != null) _selectedField.PropertyChanged -= _fieldCodeTablePropertyChanged;

				_selectedField = value;
				RaisePropertyChanged();

				// With a null value the old handler is already removed and SelectedCodeTable keeps
				// its previous table.
				if (_selectedField == null) return;//we got deleted
				//configure the code table lookup
				SelectedCodeTable = CodeTables.FirstOrDefault(c => c.Name == _selectedField.CodeTableName);

				//watch the field for changes to the code table
				SelectedField.PropertyChanged += _fieldCodeTablePropertyChanged;	
			} }
		}

		/// <summary>
		/// Looks the code table up again by name when the selected field's CodeTableName changes. A
		/// name matching no table sets SelectedCodeTable to null.
		/// </summary>
		private void _fieldCodeTablePropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == "CodeTableName") {
				if(SelectedField != null) SelectedCodeTable = CodeTables.FirstOrDefault(c => c.Name == SelectedField.CodeTableName);
			}
		}

		public CodeValue SelectedCodeValue {
			get { return _selectedCodeValue; }
			set { if (_selectedCodeValue != value) {
				_selectedCodeValue = value;
				RaisePropertyChanged();
			} }
		}

		/// <summary>
		/// Follows the same pattern as SelectedField. Both write the shared SelectedCodeTable, so
		/// the one set last decides which table is shown.
		/// </summary>
		public DataTypeMember SelectedTypeMember {
			get { return _selectedMember; }
			set { if (_selectedMember != value) {
				// Detaches from the previous member before switching, so an old selection no
				// longer moves SelectedCodeTable.
				if (_selectedMember != null) _selectedMember.PropertyChanged -= _typeMemberCodeTablePropertyChanged;

				_selectedMember = value;
				RaisePropertyChanged();

				if (SelectedTypeMember == null) return;//we got deleted
				//configure the code table lookup
				SelectedCodeTable = CodeTables.FirstOrDefault(c => c.Name == _selectedMember.CodeTableName);

				//watch the field for changes to the code table
				SelectedTypeMember.PropertyChanged += _typeMemberCodeTablePropertyChanged;
			} }
		}

		/// <summary>
		/// Same lookup as for fields, driven by the selected member's CodeTableName.
		/// </summary>
		private void _typeMemberCodeTablePropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == "CodeTableName") {
				if(SelectedTypeMember != null) SelectedCodeTable = CodeTables.FirstOrDefault(c => c.Name == SelectedTypeMember.CodeTableName);
			}
		}

		public DataType SelectedDataType {
			get { return _selectedDataType; }
			set { if (_selectedDataType != value) {
				_selectedDataType = value;
				RaisePropertyChanged();
			} }
		}
		#endregion

		#region UI Filters
		/// <summary>
		/// Each filter setter refreshes its view so the filter lambda runs again over every item.
		/// </summary>
		public string FilterSegmentName { get { return _filterSegmentName; } set {
			if (_filterSegmentName != value) {
				_filterSegmentName = value;
				RaisePropertyChanged();
				((ICollectionView)SegmentsView).Refresh();
			}
		} }

		public string FilterSegmentDescription { get { return _filterSegmentDescription; } set {
			if (_filterSegmentDescription != value) {
				_filterSegmentDescription = value;
				RaisePropertyChanged();
				((ICollectionView)SegmentsView).Refresh();
			}
		} }

		public string FilterDataTypeName { get { return _filterDataTypeName; } set {
			if (_filterDataTypeName != value) {
				_filterDataTypeName = value;
				RaisePropertyChanged();
				DataTypesFilterView.Refresh();
			}
		} }

		public string FilterDataTypeDescription { get { return _filterDataTypeDescription; } set {
			if (_filterDataTypeDescription != value) {
				_filterDataTypeDescription = value;
				RaisePropertyChanged();
				DataTypesFilterView.Refresh();
			}
		} }

		public string FilterCodeTableName { get { return _filterCodeTableName; } set {
			if (_filterCodeTableName != value) {
				_filterCodeTableName = value;
				RaisePropertyChanged();
				CodeTablesFilterView.Refresh();
			}
		} }

		public string FilterCodeTableDescription { get { return _filterCodeTableDescription; } set {
			if (_filterCodeTableDescription != value) {
				_filterCodeTableDescription = value;
				RaisePropertyChanged();
				CodeTablesFilterView.Refresh();
			}
		} }
		#endregion

		#region ICommand members
		/// <summary>
		/// Each command object is created on first access and cached. It pairs an action with a
		/// canExecute test on selection and IsReadOnly.
		/// </summary>
		public ICommand CloneSegmentCommand { get { return _cloneSegmentCmd ?? (_cloneSegmentCmd = new RelayCommand(e => CloneSegment(), o => SelectedSegment != null && !IsReadOnly)); } }

		private void CloneSegment() {
			try {
				// Create builds an instance without adding it to the context, so cancelling the
				// dialog discards the segment and its copied fields.
				var segment = _hl7.Segments.Create();
				segment.Name = SelectedSegment.Name;
				segment.Description = SelectedSegment.Description;
				segment.IsNew = true;
				foreach (var f in SelectedSegment.Fields) {
					// Fields are new Field objects copying the source's data type, sequence, code
					// table and length settings. Each is marked IsNew so it can later be moved or
					// removed.
					var field = new Field {
						DataType = f.DataType, 
						DataTypeId = f.DataTypeId,
						Sequence = f.Sequence,
						CodeTableName = f.CodeTableName,
						Description = f.Description,
						ItemNo = f.ItemNo,
						MinLength = f.MinLength,
						MaxLength = f.MaxLength,
						Optionality = f.Optionality,
						IsNew = true
					};
					segment.Fields.Add(field);
				}

				var dialog = new EditSegmentDialog(segment, this, true) {
					Owner = Owner,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};
				if (dialog.ShowDialog() != true) return;

				// Runs after the dialog because the name may have been edited there. Each copied
				// field takes the segment's final name.
				foreach(var f in segment.Fields) f.SegmentName = segment.Name;

				// Added to both the context and the observable list, so saving and the UI see the
				// same segment.
				_hl7.Segments.Add(segment);
				Segments.Add(segment);

				//Sequence editor doesn't like new records, so fix this up naively after the fact after we are added
				SegmentsView.EditItem(segment);
				// CommitEdit lets the sorted, filtered view place the newly added item.
				SegmentsView.CommitEdit();
				SelectedSegment = segment;
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand AddSegmentCommand { get { return _addSegmentCmd ?? (_addSegmentCmd = new RelayCommand(e => AddSegment(), o => !IsReadOnly)); } }

		/// <summary>
		/// Same flow as CloneSegment, starting from an empty segment.
		/// </summary>
		private void AddSegment() {
			try{
				var segment = _hl7.Segments.Create();
				segment.IsNew = true;

				var dialog = new EditSegmentDialog(segment, this, true) {
					Owner = Owner,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};

				if (dialog.ShowDialog() != true) return;

				_hl7.Segments.Add(segment);
				Segments.Add(segment);

				SelectedSegment = segment;
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand RemoveSegmentCommand { get { return _removeSegmentCmd ?? (_removeSegmentCmd = new RelayCommand(e => RemoveSegment(), o => SelectedSegment != null && !IsReadOnly)); } }

		private void RemoveSegment() {
			try {
				// Declining the prompt changes nothing. On Yes the fields are cleared before the
				// segment leaves the context and the list.
				if (MessageDialog.ShowFormat("Remove Segment?", false, MessageDialogStyle.YesNo, Owner, "Remove {0}?", SelectedSegment.Name) != true) return;

				SelectedSegment.Fields.Clear();
				_hl7.Segments.Remove(SelectedSegment);
				Segments.Remove(SelectedSegment);
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand EditSegmentCommand { get { return _editSegmentCmd ?? (_editSegmentCmd = new RelayCommand(e => EditSegment(), o => SelectedSegment != null && !IsReadOnly)); } }

		private void EditSegment() {
			try{
				var dialog = new EditSegmentDialog(SelectedSegment, this, false) {
					Owner = Owner,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};
				dialog.ShowDialog();
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand CloneCodeTableCommand { get { return _cloneCodeTableCmd ?? (_cloneCodeTableCmd = new RelayCommand(e => CloneCodeTable(), o => SelectedCodeTable != null && !IsReadOnly)); } }

		private void CloneCodeTable() {
			try {
				// Unlike segment cloning, the values come from the context's Create and copy Code,
				// Description and Sequence.
				var table = _hl7.CodeTables.Create();
				table.Name = SelectedCodeTable.Name;
				table.Description = SelectedCodeTable.Description;
				table.IsNew = true;
				foreach (var v in SelectedCodeTable.CodeValues) {
					var value = _hl7.CodeValues.Create();
					value.Code = v.Code;
					value.Description = v.Description;
					value.Sequence = v.Sequence;
					table.CodeValues.Add(value);
				}

				var dialog = new EditCodeTableDialog(table, this, true) {
					Owner = Owner,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};
				if (dialog.ShowDialog() != true) return;

				_hl7.CodeTables.Add(table);
				CodeTables.Add(table);
				SelectedCodeTable = table;
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand AddCodeTableCommand { get { return _addCodeTableCmd ?? (_addCodeTableCmd = new RelayCommand(e => AddCodeTable(), o => !IsReadOnly)); } }

		private void AddCodeTable() {
			try {
				var table = _hl7.CodeTables.Create();
				// New tables are USER tables. Cancelling the dialog discards this table, since it
				// was never added to the context.
				table.TableType = TableType.USER;
				table.IsNew = true;

				var dialog = new EditCodeTableDialog(table, this, true) {
					Owner = Owner,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};
				if (dialog.ShowDialog() != true) return;
				// Once the dialog is accepted, a single value with Code "NEW" is added, so the
				// table starts with one row.
				table.CodeValues.Add(new CodeValue { Code = "NEW" });
				_hl7.CodeTables.Add(table);
				CodeTables.Add(table);
				SelectedCodeTable = table;
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand RemoveCodeTableCommand { get { return _removeCodeTableCmd ?? (_removeCodeTableCmd = new RelayCommand(e => RemoveCodeTable(), o => SelectedCodeTable != null && !IsReadOnly)); } }

		private void RemoveCodeTable() {
			try {
				if (MessageDialog.ShowFormat("Remove?", false, MessageDialogStyle.YesNo, Owner, "Remove {0}?", SelectedCodeTable.Name) != true) return;

				// Values are cleared first, then the table is removed from the context and from
				// CodeTables.
				SelectedCodeTable.CodeValues.Clear();
				_hl7.CodeTables.Remove(SelectedCodeTable);
				CodeTables.Remove(SelectedCodeTable);
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand EditCodeTableCommand { get { return _editCodeTableCmd ?? (_editCodeTableCmd = new RelayCommand(e => EditCodeTable(), o => SelectedCodeTable != null && !IsReadOnly)); } }

		private void EditCodeTable() {
			try {
				var dialog = new EditCodeTableDialog(SelectedCodeTable, this, false) {
					Owner = Owner,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};
				dialog.ShowDialog();
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand AddFieldCommand { get { return _addFieldCmd ?? (_addFieldCmd = new RelayCommand(e => AddField(), o => SelectedSegment != null && !IsReadOnly)); } }

		private void AddField() {
			try {
				// The new field goes after the highest existing sequence: fields 1 to 5 give 6,
				// and an empty segment starts at 1.
				var select = SelectedSegment.Fields.OrderBy(f => f.Sequence).LastOrDefault();
				int seq;
				if (select == null)
					seq = 1;
				else {
					seq = select.Sequence + 1;
				}
				var field = _hl7.Fields.Create();
				field.SegmentName = SelectedSegment.Name;
				field.Sequence = (short)seq;
				field.IsNew = true;
				SelectedSegment.Fields.Add(field);
				// Refreshing the segment's FieldsView makes its sorted view place the new field.
				SelectedSegment.FieldsView.Refresh();
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand RemoveFieldCommand { get { return _removeFieldCmd ?? (_removeFieldCmd = new RelayCommand(e => RemoveField(), o => CanRemoveField())); } }

		/// <summary>
		/// The last field by sequence can always be removed, any other only if IsNew. With loaded
		/// fields 1 to 4, only 4 qualifies; a new field at 2 would qualify as well.
		/// </summary>
		private bool CanRemoveField() {
			if (SelectedField == null || IsReadOnly) return false;
			if (SelectedField != SelectedSegment.Fields.OrderBy(f => f.Sequence).LastOrDefault()) return SelectedField.IsNew;
			return true;
		}

		private void RemoveField() {
			try {
				var seq = SelectedField.Sequence;
				// OrderBy buffers the fields before the loop, so lowering later sequences does not
				// disturb the enumeration. Removing 3 from 1 to 5 turns 4 and 5 into 3 and 4.
				foreach (
					var changeSeq in SelectedSegment.Fields.OrderBy(f=>f.Sequence).Where(f => f.Sequence > SelectedField.Sequence)) {
					changeSeq.Sequence -= 1;
				}
				
				SelectedSegment.Fields.Remove(SelectedField);
				SelectedSegment.FieldsView.Refresh();
				// Selects the field now just before the removed position, such as 2 after removing
				// 3, or the first field when none comes before it.
				SelectedField = SelectedSegment.Fields.OrderBy(f => f.Sequence).LastOrDefault(s => s.Sequence < seq) ?? SelectedSegment.Fields.FirstOrDefault();
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand MoveFieldUpCommand { get { return _moveFieldUpCmd ?? (_moveFieldUpCmd = new RelayCommand(e => FieldUp(), o => CanFieldUp())); } }

		/// <summary>
		/// A move is allowed only between two IsNew neighbours, with the selected field above
		/// sequence 1. New fields at 5 and 6 can swap, but 6 cannot move up when 5 was loaded from
		/// the database.
		/// </summary>
		private bool CanFieldUp() {
			if (SelectedField == null) return false;
			var currSeq = SelectedField.Sequence;
			if (currSeq <= 1) return false;
			if (IsReadOnly) return false;
			if (!SelectedField.IsNew) return false;
			var swapSeq = currSeq - 1;
			var move = SelectedSegment.Fields.FirstOrDefault(f => f.Sequence == swapSeq);
			if (move == null) return false;
			return move.IsNew;//because we rotate from the top, any snapshot of a field moved up will remain in-place on commit
		}

		/// <summary>
		/// Swaps sequences with the field directly above: selected 5 and neighbour 4 become 4 and
		/// 5.
		/// </summary>
		private void FieldUp() {
			try{
				var currSeq = SelectedField.Sequence;
				var move = SelectedSegment.Fields.FirstOrDefault(f => f.Sequence == currSeq - 1);
				if (move != null) {
					move.Sequence += 1;//this doesn't work for the hl7 binding - new record problem, means we have to place them in reverse order on save, in addition to making it do a sweep move - if we inherit from IList we could get rid of some of this probably
				}

				SelectedField.Sequence -= 1;
				SelectedSegment.FieldsView.Refresh();
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand MoveFieldDownCommand { get { return _moveFieldDownCmd ?? (_moveFieldDownCmd = new RelayCommand(e => FieldDown(), o => CanFieldDown())); } }

		/// <summary>
		/// Mirror of CanFieldUp. The last field cannot move down, and both it and the field below
		/// must be IsNew.
		/// </summary>
		private bool CanFieldDown() {
			if (SelectedField == null) return false;
			var last = SelectedSegment.Fields.OrderBy(f => f.Sequence).LastOrDefault();
			if (SelectedField == last) return false;
			if (IsReadOnly) return false;
			if (!SelectedField.IsNew) return false;
			var swapSeq = SelectedField.Sequence + 1;
			var move = SelectedSegment.Fields.FirstOrDefault(f => f.Sequence == swapSeq);
			if (move == null) return false;
			return move.IsNew;//because we rotate from the top, any snapshot of a field moved up will remain in-place on commit
		}

		/// <summary>
		/// Swaps with the field directly below: selected 3 and neighbour 4 become 4 and 3.
		/// </summary>
		private void FieldDown() {
			try{
				var currSeq = SelectedField.Sequence;
				var move = SelectedSegment.Fields.FirstOrDefault(f => f.Sequence == currSeq + 1);
				if (move != null) {
					move.Sequence -= 1;
				}

				SelectedField.Sequence += 1;
				SelectedSegment.FieldsView.Refresh();
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand CloneDataTypeCommand { get { return _cloneDataTypeCmd ?? (_cloneDataTypeCmd = new RelayCommand(e => CloneDataType(), o => SelectedDataType != null && !IsReadOnly)); } }

		/// <summary>
		/// Members are new DataTypeMember objects copying the source's ids, sequence, code table
		/// and length settings, each marked IsNew. Nothing reaches the context unless the dialog is
		/// accepted.
		/// </summary>
		private void CloneDataType() {
			try {
				var type = _hl7.DataTypes.Create();
				type.Name = SelectedDataType.Name;
				type.Description = SelectedDataType.Description;
				type.Length = SelectedDataType.Length;
				type.IsNew = true;
				foreach (var d in SelectedDataType.DataMembers) {
					var typeMember = new DataTypeMember {
						DataTypeId = d.DataTypeId,
						Sequence = d.Sequence,
						ParentDataTypeId = d.ParentDataTypeId,
						CodeTableName = d.CodeTableName,
						Description = d.Description,
						ItemNo = d.ItemNo,
						MinLength = d.MinLength,
						MaxLength = d.MaxLength,
						Optionality = d.Optionality,
						IsNew = true
					};
					type.DataMembers.Add(typeMember);
				}

				var dialog = new EditDataTypeDialog(type, this, true) {
					Owner = Owner,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};
				if (dialog.ShowDialog() != true) return;
				
				_hl7.DataTypes.Add(type);
				DataTypes.Add(type);
				SelectedDataType = type;
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand AddDataTypeCommand { get { return _addDataTypeCmd ?? (_addDataTypeCmd = new RelayCommand(e => AddDataType(), o => !IsReadOnly)); } }

		private void AddDataType() {
			try {
				var type = _hl7.DataTypes.Create();
				type.IsNew = true;

				var dialog = new EditDataTypeDialog(type, this, true) {
					Owner = Owner,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};
				if (dialog.ShowDialog() != true) return;

				_hl7.DataTypes.Add(type);
				DataTypes.Add(type);
				SelectedDataType = type;
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand RemoveDataTypeCommand { get { return _removeDataTypeCmd ?? (_removeDataTypeCmd = new RelayCommand(e => RemoveDataType(), o => SelectedDataType != null && !IsReadOnly)); } }

		/// <summary>
		/// Any field or data type member whose DataType is the selected type blocks removal and is
		/// listed instead. Only unused types reach the confirmation prompt.
		/// </summary>
		private void RemoveDataType() {
			try {
				var usages = new List<IDataTypeMember>();
				usages.AddRange(Fields.Where(f => f.DataType == SelectedDataType));
				usages.AddRange(DataMembers.Where(f => f.DataType == SelectedDataType));
				if (usages.Any()) {
					MessageDialog.ShowFormat("Type In Use", true, MessageDialogStyle.Ok, Owner,
						"This type is in use by the following fields/data types:\n\n{0}", usages.Stringify("\n"));
				} else {
					if (MessageDialog.ShowFormat("Remove?", false, MessageDialogStyle.YesNo, Owner, "Remove {0}?", SelectedDataType.Name) != true) return;
					// Members are removed from the context one by one over a ToList snapshot,
					// because removal changes DataMembers. The list itself is cleared afterwards.
					foreach (var d in SelectedDataType.DataMembers.ToList()) _hl7.DataTypeMembers.Remove(d);
					SelectedDataType.DataMembers.Clear();
					_hl7.DataTypes.Remove(SelectedDataType);
					DataTypes.Remove(SelectedDataType);
				}
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand EditDataTypeCommand { get { return _editDataTypeCmd ?? (_editDataTypeCmd = new RelayCommand(e => EditDataType(), o => SelectedDataType != null && !IsReadOnly)); } }

		private void EditDataType() {
			try {
				var dialog = new EditDataTypeDialog(SelectedDataType, this, false) {
					Owner = Owner,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};
				dialog.ShowDialog();
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand AddDataMemberCommand { get { return _addDataMemberCmd ?? (_addDataMemberCmd = new RelayCommand(e => AddDataMember(), o => SelectedDataType != null && !IsReadOnly)); } }

		/// <summary>
		/// Same sequence rule as AddField; the new member is tied to the selected type through
		/// ParentDataType.
		/// </summary>
		private void AddDataMember() {
			try {
				var select = SelectedDataType.DataMembers.OrderBy(f => f.Sequence).LastOrDefault();
				int seq;
				if (select == null)
					seq = 1;
				else {
					seq = select.Sequence + 1;
				}
				var member = _hl7.DataTypeMembers.Create();
				member.ParentDataType = SelectedDataType;
				member.Sequence = (short)seq;
				member.IsNew = true;
				SelectedDataType.DataMembers.Add(member);
				SelectedDataType.DataMembersView.Refresh();
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand RemoveDataMemberCommand { get { return _removeDataMemberCmd ?? (_removeDataMemberCmd = new RelayCommand(e => RemoveDataMember(), o => CanRemoveDataMember())); } }

		/// <summary>
		/// Same rule as CanRemoveField, applied to the selected data type's members.
		/// </summary>
		private bool CanRemoveDataMember() {
			if (SelectedTypeMember == null || IsReadOnly) return false;
			if (SelectedTypeMember != SelectedDataType.DataMembers.OrderBy(f => f.Sequence).LastOrDefault()) return SelectedTypeMember.IsNew;
			return true;
		}

		private void RemoveDataMember() {
			try {
				var seq = SelectedTypeMember.Sequence;
				foreach (
					var changeSeq in SelectedDataType.DataMembers.OrderBy(f => f.Sequence).Where(f => f.Sequence > SelectedTypeMember.Sequence)) {
					changeSeq.Sequence -= 1;
				}
				// Unlike RemoveField, the member is also removed from the context explicitly
				// before leaving its parent's list.
				_hl7.DataTypeMembers.Remove(SelectedTypeMember);
				SelectedDataType.DataMembers.Remove(SelectedTypeMember);
				SelectedDataType.DataMembersView.Refresh();
				SelectedTypeMember = SelectedDataType.DataMembers.OrderBy(f => f.Sequence).LastOrDefault(s => s.Sequence < seq) ?? SelectedDataType.DataMembers.FirstOrDefault();
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand MoveDataMemberUpCommand { get { return _moveDataMemberUpCmd ?? (_moveDataMemberUpCmd = new RelayCommand(e => MemberUp(), o => CanMemberUp())); } }

		/// <summary>
		/// Same rules as CanFieldUp: both members must be IsNew and the selected one must be above
		/// sequence 1.
		/// </summary>
		private bool CanMemberUp() {
			if (SelectedTypeMember == null) return false;
			var currSeq = SelectedTypeMember.Sequence;
			if (currSeq <= 1) return false;
			if (IsReadOnly) return false;
			if (!SelectedTypeMember.IsNew) return false;
			var swapSeq = currSeq - 1;
			var move = SelectedDataType.DataMembers.FirstOrDefault(f => f.Sequence == swapSeq);
			if (move == null) return false;
			return move.IsNew;//because we rotate from the top, any snapshot of a field moved up will remain in-place on commit
		}

		/// <summary>
		/// Swaps sequences with the member directly above, then refreshes the parent's sorted view.
		/// </summary>
		private void MemberUp() {
			try {
				var currSeq = SelectedTypeMember.Sequence;
				var move = SelectedDataType.DataMembers.FirstOrDefault(f => f.Sequence == currSeq - 1);
				if (move != null) {
					move.Sequence += 1;
				}

				SelectedTypeMember.Sequence -= 1;
				SelectedDataType.DataMembersView.Refresh();
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public ICommand MoveDataMemberDownCommand { get { return _moveDataMemberDownCmd ?? (_moveDataMemberDownCmd = new RelayCommand(e => MemberDown(), o => CanMemberDown())); } }

		/// <summary>
		/// Mirror of CanMemberUp for moving toward the end of the list.
		/// </summary>
		private bool CanMemberDown() {
			if (SelectedTypeMember == null) return false;
			var last = SelectedDataType.DataMembers.OrderBy(f => f.Sequence).LastOrDefault();
			if (SelectedTypeMember == last) return false;
			if (IsReadOnly) return false;
			if (!SelectedTypeMember.IsNew) return false;
			var swapSeq = SelectedTypeMember.Sequence + 1;
			var move = SelectedDataType.DataMembers.FirstOrDefault(f => f.Sequence == swapSeq);
			if (move == null) return false;
			return move.IsNew;//because we rotate from the top, any snapshot of a field moved up will remain in-place on commit
		}

		/// <summary>
		/// Swaps sequences with the member directly below.
		/// </summary>
		private void MemberDown() {
			try {
				var currSeq = SelectedTypeMember.Sequence;
				var move = SelectedDataType.DataMembers.FirstOrDefault(f => f.Sequence == currSeq + 1);
				if (move != null) {
					move.Sequence -= 1;
				}

				SelectedTypeMember.Sequence += 1;
				SelectedDataType.DataMembersView.Refresh();
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		/// <summary>
		/// Also requires text on the clipboard, so the command is disabled when the clipboard holds
		/// none.
		/// </summary>
		public ICommand PasteCodeTableCommand { get { return _pasteCodeTableCmd ?? (_pasteCodeTableCmd = new RelayCommand(e => PasteCodeTable(), o => !IsReadOnly && Clipboard.ContainsText() && SelectedCodeTable != null)); } }

		private void PasteCodeTable() {
			// Checked again because the clipboard can change between the canExecute test and
			// execution.
			if (!Clipboard.ContainsText()) return;
			try{
				string text = Clipboard.GetText();
				// Each CRLF-separated line becomes one value, with the first tab column as Code
				// and the second as Description. For example, "A\tAlpha\r\nB\tBeta" adds two
				// values. An empty column stays in its place, so "\tAlpha" yields an empty Code.
				var recs = text.Split(new[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
				foreach (var r in recs) {
					var vals = r.Split(new[] { "\t" }, StringSplitOptions.None);
					if (vals.Length <= 0) continue;
					var cv = new CodeValue { Code = vals[0] };
					if (vals.Length > 1) cv.Description = vals[1];
					SelectedCodeTable.CodeValues.Add(cv);
				}
				SelectedCodeTable.CodeValuesView.Refresh();
			} catch {
				// Any failure while splitting or adding shows this fixed message instead of the
				// exception.
				DisplayErrorDialog("Paste failed. The expected text should be tab-delimited with newline characters for every mapping record.");
			}
		}

		public ICommand CopyCodeTableCommand { get { return _copyCodeTableCmd ?? (_copyCodeTableCmd = new RelayCommand(e => CopyCodeTable(), o => SelectedCodeTable != null)); } }

		/// <summary>
		/// Writes a Code/Description header, then one tab-separated CRLF line per value in Sequence
		/// order, e.g. "Code\tDescription\r\nA\tAlpha\r\n". This is the layout PasteCodeTable
		/// reads.
		/// </summary>
		private void CopyCodeTable() {
			try {
				if (SelectedCodeTable == null) return;
				var sb = new StringBuilder("Code\tDescription\r\n");

				foreach (var split in SelectedCodeTable.CodeValues.OrderBy(c => c.Sequence)) {
					sb.AppendFormat("{0}\t{1}\r\n", split.Code, split.Description);
				}

				Clipboard.SetText(sb.ToString());
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		public string SearchText { get { return _searchText; } set { if(_searchText != value) {
			_searchText = value;
			RaisePropertyChanged();

			// Searches only when the trimmed text has at least 3 characters: " pid " searches
			// "pid", while "pi" clears any earlier results.
			if (!string.IsNullOrWhiteSpace(SearchText) && _searchText.Trim().Length >= 3) Search(SearchText.Trim());
			else if(SearchResults != null && SearchResults.Any()) SearchResults = new List<SchemaSearchResult>();
		}}}

		public List<SchemaSearchResult> SearchResults { get { return _searchResults; } set { if (_searchResults != value) {
			_searchResults = value;
			RaisePropertyChanged();
		}}}

		/// <summary>
		/// Searches the schema for anything matching the values given
		/// </summary>
		/// <param name="text">The text to search for</param>
		private void Search(string text) {
			// Scans snapshot copies of every list in a fixed order: segments, fields, data types,
			// members, code tables, code values. Matching is case-insensitive containment. Fields
			// and members match on Description only, code values on Code or Description.
			try{
				var searched = new List<SchemaSearchResult>();
				foreach (var segment in Segments.ToList()) {
					if (segment.Name.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0 || segment.Description.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0) {
						searched.Add(new SchemaSearchResult(segment));
					}
				}
				foreach (var field in Fields.ToList()) {
					if (field.Description.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0) searched.Add(new SchemaSearchResult(field));
				}
				foreach (var dataType in DataTypes.ToList()) {
					if(dataType.Name.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0 || dataType.Description.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0) searched.Add(new SchemaSearchResult(dataType));
				}
				foreach (var member in DataMembers.ToList()) {
					if (member.Description.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0) searched.Add(new SchemaSearchResult(member));
				}
				foreach (var codeTable in CodeTables.ToList()) {
					if (codeTable.Name.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0 || codeTable.Description.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0) searched.Add(new SchemaSearchResult(codeTable));
				}
				foreach (var value in CodeValues.ToList()) {
					if (value.Code.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0 || value.Description.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0) searched.Add(new SchemaSearchResult(value));
				}
				// Assigned as a new list so the SearchResults setter raises change notification.
				SearchResults = searched;
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}

		/// <summary>
		/// Dispatches on the result's runtime type and switches to the tab for that kind. A field,
		/// member or code value selects its parent first, so it is present in the parent's list
		/// when it becomes selected.
		/// </summary>
		public void SelectResult(SchemaSearchResult result) {
			if (result == null) return;
			try {
				var seg = result.Result as Segment;
				if (seg != null) {
					SelectedTabIndex = 0;
					SelectedSegment = seg;
					return;
				}

				var field = result.Result as Field;
				if (field != null) {
					// Setting SelectedField afterwards also resolves SelectedCodeTable from the
					// field's CodeTableName.
					SelectedSegment = field.Segment;
					SelectedField = field;
					SelectedTabIndex = 0;
					return;
				}

				var type = result.Result as DataType;
				if (type != null) {
					SelectedDataType = type;
					SelectedTabIndex = 1;
					return;
				}

				var member = result.Result as DataTypeMember;
				if (member != null) {
					SelectedDataType = member.ParentDataType;
					SelectedTypeMember = member;
					SelectedTabIndex = 1;
					return;
				}

				var cTable = result.Result as CodeTable;
				if (cTable != null) {
					SelectedCodeTable = cTable;
					SelectedTabIndex = 2;
					return;
				}

				var cValue = result.Result as CodeValue;
				if (cValue != null) {
					// The value's own table is selected before the value, so the value is present
					// in the list being shown.
					SelectedCodeTable = cValue.CodeTable;
					SelectedCodeValue = cValue;
					SelectedTabIndex = 2;
					return;
				}
			} catch (Exception e) {
				DisplayErrorDialog(e);
			}
		}
		#endregion
	} 
}
