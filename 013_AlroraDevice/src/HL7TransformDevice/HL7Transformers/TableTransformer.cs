/*
 * Maps one HL7 field value through a lookup table held in the parent's catalog of tables, and
 * keeps the editor-facing state for that mapping. A configuration string of the form path,key is
 * parsed into TableMappingWithPath, whose setter looks up or creates the table, selects it and
 * attaches change handlers. Path and table changes rewrite the parent's TransformString and the
 * evaluator's TABLE(...) expression, while entry changes clear a cached replacement dictionary.
 * Transform rebuilds that dictionary on demand and resolves the source field of the message
 * against it. Validation flags raise change notifications and mirror errors into the device view
 * model when one exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share.Expression;
using System.Windows.Media;

namespace Alrora.Device.HL7TransformDevice.HL7Transformers
{
    public class TableTransformer : IHL7Transformer, INotifyPropertyChanged
    {
        #region PrivateMembers
        #region CommandMemebers
        private RelayCommand _addCommand;
        private RelayCommand _removeCommand;
        private RelayCommand _resetDescriptionCommand;
        #endregion
        private readonly HL7Transformer _parent;
        /// <summary>
        /// Cached lookup from input value to output value; null means stale, and CreateReplacements
        /// rebuilds it on the next Transform.
        /// </summary>
        private Dictionary<string, string> _replacements;
        /// <summary>
        /// Result for values not in the table; null makes Transform return null for such values.
        /// </summary>
        private string _unmatchedText;
        /// <summary>
        /// Holds the TABLE(...) expression text produced by GetExpressionFromTable.
        /// </summary>
        private readonly ExpressionEvaluator _evaluator;
        private bool _tableMappingErrors;
        private bool _conditionErrors;
        private string _conditionErrorMessage;
        private string _errorMessage;
        private HL7TableMappingWithPath _tableMappingWithPath;
        private object _editor; // object (and the window below), so the transformer loads on hosts without WPF
        private object _editorWindow;
        private HL7TableMapping _selectedTable;
        #endregion

        #region Constructors
        public TableTransformer(string configuration, HL7Transformer transformerBase)
        {
            _evaluator = new ExpressionEvaluator();

            // _parent must be set before InitializeFromString, because the TableMappingWithPath
            // setter reads the parent's table catalog and AddTable adds to it.
            _parent = transformerBase;
            InitializeFromString(configuration);
            // The source path follows the transformer's own path only while it still equals the
            // previous one: with both at A, moving the path to B moves the source to B, while a
            // source path set to C stays C.
            _parent.PropertyChanged += (x, y) => { if (y.PropertyName == "Path" && _parent.PreviousPath == TableMappingWithPath.SourcePath) { TableMappingWithPath.SourcePath = _parent.Path; } };
            if (TableMappingWithPath.TableMapping != null)
            {
                TableMappingWithPath.TableMapping.ValidateMappings();
            }
            // Any add or remove of mapping rows drops the cache so the next Transform rebuilds it.
            TableMappingWithPath.TableMapping.Mappings.CollectionChanged += (x, y) => { _replacements = null; };
        }

        /// <summary>
        /// Builds the cache only when it is null, so repeated Transform calls reuse it until a
        /// change handler clears it.
        /// </summary>
        private void CreateReplacements()
        {
            if (_replacements == null)
            {
                try
                {
                    // IsCaseSensitive picks the key comparison: with it off, an input 'abc'
                    // matches an entry 'ABC'.
                    _replacements = new Dictionary<string, string>(
                        TableMappingWithPath.TableMapping.IsCaseSensitive
                            ? StringComparer.Ordinal
                            : StringComparer.InvariantCultureIgnoreCase);
                    foreach (var mapping in TableMappingWithPath.TableMapping.Mappings)
                    {
                        // Rows missing either side are skipped; two rows with the same input under
                        // the chosen comparer make Add throw, which ends in the catch below.
                        if (mapping.InValue != null && mapping.OutValue != null)
                            _replacements.Add(mapping.InValue, mapping.OutValue);
                    }

                    // The empty input maps to EmptyInValue; a row whose input is already the empty
                    // string collides with this entry and throws.
                    _replacements.Add("", TableMappingWithPath.TableMapping.EmptyInValue);

                    //Don't currently support tables with empty unmatched in values. We need some extra information in the structure
                    //to know when behavior should be passthrough
                    _unmatchedText = null;
                    // "No Change" leaves _unmatchedText null, "Empty" maps misses to the empty
                    // string, and any other text is used as the output itself.
                    if (TableMappingWithPath.TableMapping.UnmatchedInValue != "No Change")
                        _unmatchedText = TableMappingWithPath.TableMapping.UnmatchedInValue == "Empty" ? "" : TableMappingWithPath.TableMapping.UnmatchedInValue;

                }
                catch (Exception e)
                {
                    // Resetting to null keeps a half-filled dictionary from being used and makes
                    // the next call try again.
                    _replacements = null;
                    throw new Exception(
                        string.Format("Failed to initialize the replacements dictionary for '{0}'", TableMappingWithPath.TableMapping.Name),
                        e);
                }
            }
        }
        #endregion

        #region PublicMethods
        /// <summary>
        /// Looks up the source field of the message and returns its table output, the unmatched
        /// text, or null.
        /// </summary>
        public string Transform(IMessageContext context, IPathResolver resolver, IMessageChannelDevice messageChannelDevice)
        {
            CreateReplacements();
            var valuePath = TableMappingWithPath.SourcePath;

            // A repeat of -1 is filled from the resolver's current segment or field repeat, so the
            // lookup follows the repeat being processed.
            if (valuePath.SegmentRepeat == -1 || valuePath.Repeat == -1)
            {
                // The resolver must be an HL7PathResolver here; any other type makes the cast
                // throw.
                var hl7PathResolver = (HL7PathResolver)resolver;
                if (valuePath.SegmentRepeat == -1)
                    valuePath.SegmentRepeat = hl7PathResolver.SegmentRepeat;
                if (valuePath.Repeat == -1)
                    valuePath.Repeat = hl7PathResolver.FieldRepeat;
            }
            // context.Message must be an HL7Message; a null field value is returned as null
            // without a table lookup.
            var value = ((HL7Message)context.Message)[valuePath];
            if (value == null)
                return null;

            string newValue;
            if (_replacements.TryGetValue(value, out newValue))
                return newValue;

            // On a miss TryGetValue leaves newValue null, so with "No Change" the result is null;
            // with UnmatchedInValue "Empty" an input 'C' absent from the table returns the empty
            // string.
            return _unmatchedText == null ? newValue : _unmatchedText;
        }

        public string Expression 
        { 
            get { return _evaluator.Expression; } 
            set { _evaluator.Expression = value; }
        }

        public ExpressionEvaluator TableEvaluator
        {
            get { return _evaluator; }
        }

        /// <summary>
        /// Renders the table as TABLE(path,entries): with EmptyInValue 'X', UnmatchedInValue "No
        /// Change" and one row M to Male, the entries are ''-&gt;'X',M-&gt;'Male'.
        /// </summary>
        private string GetExpressionFromTable()
        {
            if (TableMappingWithPath.TableMapping == null) return "";
            var inValues = new StringBuilder();
            if (!string.IsNullOrEmpty(TableMappingWithPath.TableMapping.EmptyInValue))
                inValues.Append(string.Format("''->'{0}',", TableMappingWithPath.TableMapping.EmptyInValue));

            //Don't currently support tables with empty unmatched in values. We need some extra information in the structure
            //to know when behavior should be passthrough
            if (TableMappingWithPath.TableMapping.UnmatchedInValue != "No Change")
                inValues.Append(string.Format("?->'{0}',", TableMappingWithPath.TableMapping.UnmatchedInValue));

            foreach (var mapping in TableMappingWithPath.TableMapping.Mappings)
            {
                // Rows with a null or empty input are left out; inputs use InValueForExpression
                // while outputs are quoted as stored.
                if (!string.IsNullOrEmpty(mapping.InValue))
                    inValues.Append(string.Format("{0}->'{1}',", mapping.InValueForExpression, mapping.OutValue));
            }
            // Each entry ends with a comma, so the last one is removed; with nothing appended a
            // single ''->'' entry is written instead.
            if (inValues.Length > 0)
                inValues.Remove(inValues.Length - 1, 1);
            else
                inValues.Append("''->''"); //If no mappings at all then need default case

            return string.Format("TABLE({0},{1})", TableMappingWithPath.SourcePath, inValues);
        }

        /// <summary>
        /// Writes the same path,key form that InitializeFromString parses back.
        /// </summary>
        private void SetTransformString()
        {
            _parent.TransformString = string.Format("{0},{1}", TableMappingWithPath.SourcePath, TableMappingWithPath.TableMappingKey);
        }

        private void InitializeFromString(string configuration)
        {
            try
            {
                // With no configuration the source path starts from the transformer's own path and
                // no key is given, so the setter skips the catalog lookup.
                if (string.IsNullOrEmpty(configuration))
                {
                    TableMappingWithPath = new HL7TableMappingWithPath() { SourcePath = TransformerBase.Path };
                }
                else
                {
                    // The first item is the path and the second the table key, with further items
                    // ignored; a missing key or one that is not a Guid throws and is wrapped
                    // below.
                    var items = configuration.Split(char.Parse(","));
                    TableMappingWithPath = new HL7TableMappingWithPath()
                   {
                       SourcePath = new HL7Path(items[0].Trim()),
                       TableMappingKey = Guid.Parse(items[1].Trim()),
                   };
                }               
            }
            catch (Exception e)
            {
                // Errors from the property setter, such as the catalog lookup, are wrapped here
                // too, with the configuration text in the message.
                throw new Exception(string.Format("Parsing expression {0} failed with exception {1}",
                    configuration, e.GetExceptionChain()));
            }
        }
        #endregion
        #region Properties

        #region IHL7Transformer Interface
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Command that will add a table
        /// </summary>
        public ICommand AddTableCommand => _addCommand ?? (_addCommand = new RelayCommand(e => AddTable(), e => true));

        /// <summary>
        /// Command that will remove the selected table
        /// </summary>
        public ICommand RemoveTableCommand => _removeCommand ?? (_removeCommand = new RelayCommand(e => RemoveTable(), e => SelectedTable != null && SelectedTable.Name != "<New Table>"));

        /// <summary>
        /// Repsent whether the transformer has validation errors - used to display validations on the transform menu bar
        /// </summary>
        public bool HasValidationErrors
        {
            get { return _tableMappingErrors; }
            // Unchanged values return early; ErrorString is notified along with the flag so bound
            // views refresh the message.
            set
            {
                if (_tableMappingErrors == value) return;
                _tableMappingErrors = value;
                OnPropertyChanged("HasValidationErrors");
                OnPropertyChanged("ErrorString");

                //We also need to update the Device Context View so the Transform menu
                //item can show errors and the device tree can show warnings.
                try
                {
                    // Without a parent view model there is nothing to update; failures while
                    // updating the device list are swallowed so they do not escape the setter.
                    if (_parent == null || _parent.BaseViewModel == null)
                        return;

                    UpdateDeviceValidationErrors(); // own method: WPF ValidationError, so the setter runs without WPF
                }
                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Starts with the expression message; the condition message is appended only when not
        /// blank, and AppendLine then ends the text with a line break.
        /// </summary>
        public string ErrorString
        {
            get
            {
                var inValues = new StringBuilder(string.Format("Expression: {0}", ErrorMessage));
                if (!string.IsNullOrWhiteSpace(ConditionErrorMessage)) 
                    inValues.AppendLine(string.Format("Condition: {0}", ConditionErrorMessage));
                return inValues.ToString();
            }
        }

        public bool HasConditionErrors
        {
            get { return _conditionErrors; }
            set
            {
                // Same change guard and ErrorString notice as HasValidationErrors, without the
                // device update.
                if (_conditionErrors == value) return;
                _conditionErrors = value;
                OnPropertyChanged("HasConditionErrors");
                OnPropertyChanged("ErrorString");
            }
        }

        public string ConditionErrorMessage
        {
            get { return _conditionErrorMessage; }
            set
            {
                if (_conditionErrorMessage != value)
                {
                    _conditionErrorMessage = value;
                    OnPropertyChanged("ConditionErrorMessage");
                }
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if(_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }
        #endregion
        #region ITableTransform Interface

        /// <summary>
        /// Current table mappings for this transformer
        /// </summary>
        public HL7TableMappingWithPath TableMappingWithPath
        {
            get { return _tableMappingWithPath; }
            // Assigning a new object looks up its table in the parent's catalog by key and selects
            // it, or creates a new table when none is set, then attaches a change handler.
            set
            {
                if (_tableMappingWithPath == value) return;
                _tableMappingWithPath = value;
                // An empty key skips the lookup; a key not found in the catalog leaves
                // TableMapping null.
                if (_tableMappingWithPath.TableMappingKey != Guid.Empty)
                {
                    _tableMappingWithPath.TableMapping = _parent.GlobalTablesAndFunctionsCatalog.TableMappings.FirstOrDefault(e => e.Key == TableMappingWithPath.TableMappingKey);
                    if (TableMappingWithPath.TableMapping != null)
                    {
                        // Selecting the table rewrites the transform string and the evaluator
                        // expression through the SelectedTable setter.
                        SelectedTable = TableMappingWithPath.TableMapping;
                        if (TableMappingWithPath.TableMapping.Mappings == null)
                            TableMappingWithPath.TableMapping.Mappings = new Tracker<HL7TableMappingItem>();
                    }

                }
                // With no table at this point a new one with an empty row collection is made, so
                // the constructor can use TableMapping.Mappings afterwards.
                if (TableMappingWithPath.TableMapping == null)
                    AddTable();
                // Reacts to changes reported by the mapping wrapper: path and case changes rewrite
                // the output strings, validation changes update the error state, and entry changes
                // clear the cache.
                TableMappingWithPath.PropertyChanged += (x, y) =>
                {
                    var sourcePathChanged = y.PropertyName == "SourcePath";
                    var doCaseSensitiveReplacement = y.PropertyName == "IsCaseSensitive";
                    // Both the transform string and the TABLE expression contain the source path,
                    // so both are rebuilt.
                    if (sourcePathChanged || doCaseSensitiveReplacement)
                    {
                        SetTransformString();
                        _evaluator.Expression = GetExpressionFromTable();
                        return;
                    }
                    if (y.PropertyName == "HasValidationErrors")
                    {
                        // The table's validation state is mirrored into the message and the flag,
                        // and the flag's setter then updates the device's validation list.
                        ErrorMessage = TableMappingWithPath.TableMapping.HasValidationErrors ? "Table validation errors exist (empty/duplicate)" : string.Empty;
                        HasValidationErrors = TableMappingWithPath.TableMapping.HasValidationErrors;
                        return;
                    }
                    // Changes to entries or to the empty and unmatched outputs clear the cache so
                    // Transform rebuilds it.
                    if (y.PropertyName == "InValue" ||
                        y.PropertyName == "OutValue" ||
                        y.PropertyName == "UnmatchedInValue" ||
                        y.PropertyName == "EmptyInValue")
                    {
                        _replacements = null;
                    }

                };
                OnPropertyChanged("TableMappingWithPath");

            }
        }


        /// <summary>
        /// Return instance of the editor UserControl for this transform
        /// </summary>
        public object Editor => (FrameworkElement)(_editor ?? (_editor = new TableEditor(this)));

        /// <summary>
        /// Return instance of the editorWindow window for this transform
        /// </summary>
        public object PopupEditor
        {
            // Plain storage for a window created elsewhere; nothing here creates or closes it.
            get { return _editorWindow; }
            set { _editorWindow = value; }
        }
        #endregion
        /// <summary>
        /// NoInlining keeps this body, with its WPF types, out of the HasValidationErrors setter's
        /// own code.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateDeviceValidationErrors()
        {
            if (_tableMappingErrors)
            {
                // Index is shown one-based: the transformer at index 0 is reported as 'Transform
                // 1: ...'.
                _parent.BaseViewModel.DeviceUIParameters.ValidationErrors.Add(
                    new ValidationError(new ExceptionValidationRule(), this)
                    {
                        ErrorContent = string.Format("Transform {0}: {1}",
                            TransformerBase.Index + 1, ErrorString)
                    });
            }
            else
            {
                // Clearing the flag removes the entries bound to this transformer.
                _parent.BaseViewModel.DeviceUIParameters.ValidationErrors.Remove(
                    e => e.BindingInError == this);
            }
        }

        public HL7Transformer TransformerBase => _parent;
        /// <summary>
        /// Copies the selected table's description into the transformer's description; the command
        /// is always enabled.
        /// </summary>
        public ICommand ResetDescriptionCommand => _resetDescriptionCommand ?? (_resetDescriptionCommand = new RelayCommand(e => TransformerBase.Description = _selectedTable.Description, e => true));




        /// <summary>
        /// Currently displayed mapping table
        /// </summary>
        public HL7TableMapping SelectedTable
        {
            get { return _selectedTable; }
            // Selecting a table makes it the active table of the mapping, drops the cache,
            // rewrites the transform string and rebuilds the expression.
            set
            {
                if (_selectedTable == value) return;
                _selectedTable = value;
                OnPropertyChanged("SelectedTable");

                // A null selection is announced but leaves the active table and its handlers as
                // they were.
                if (_selectedTable == null) return;
                TableMappingWithPath.TableMapping = value;
                _replacements = null;
                // Row additions and removals in the selected table clear the cache.
                if (_selectedTable.Mappings != null)
                    _selectedTable.Mappings.CollectionChanged += (x, y) => { _replacements = null; };
                SetTransformString();
                _selectedTable.InsertBlankRecord();
                // Any later property change of the table rebuilds the expression; failures there
                // are ignored, while the call below lets them surface.
                _selectedTable.PropertyChanged += (x, y) =>
                {
                    try
                    {
                        _evaluator.Expression = GetExpressionFromTable();
                    }
                    catch
                    {
                        //Invalid expression saved, will not displayed so ignore here
                    }
                };
                _evaluator.Expression = GetExpressionFromTable();

            }
        }

        /// <summary>
        /// Creates a new table mapping in the transformer and sets it as the active table mapping
        /// </summary>
        public void AddTable()
        {
            // Before creating a table, removes catalog tables that hold exactly one row, no
            // unmatched output other than "No Change" and no empty-input output; walking backwards
            // keeps the indices still to visit valid after a removal.
            for (var i = _parent.GlobalTablesAndFunctionsCatalog.TableMappings.Count - 1; i >= 0; i--)
            {
                var mapping = _parent.GlobalTablesAndFunctionsCatalog.TableMappings[i];
                if (mapping.Mappings.Count == 1)
                {
                    if (string.IsNullOrEmpty(mapping.UnmatchedInValue) || mapping.UnmatchedInValue == "No Change")
                    {
                        if (string.IsNullOrEmpty(mapping.EmptyInValue))
                        {
                            _parent.GlobalTablesAndFunctionsCatalog.TableMappings.Remove(mapping);
                        }
                    }
                }
            }
            // The placeholder name "<New Table>" also keeps RemoveTableCommand disabled for this
            // table.
            TableMappingWithPath.TableMapping = new HL7TableMapping
            {
                Key = Guid.NewGuid(),
                Mappings = new Tracker<HL7TableMappingItem>(),
                Name = "<New Table>",
                Description = "<New Table Description>"
            };
            // The table is added to the catalog and its key stored, so SetTransformString writes a
            // key the catalog can resolve later.
            _parent.GlobalTablesAndFunctionsCatalog.TableMappings.Add(TableMappingWithPath.TableMapping);
            TableMappingWithPath.TableMappingKey = TableMappingWithPath.TableMapping.Key;
            OnPropertyChanged("TableMappingWithPath");
            SetTransformString();
            TableMappingWithPath.TableMapping.InsertBlankRecord();
            // Selecting last attaches the change handlers and builds the expression.
            SelectedTable = TableMappingWithPath.TableMapping;
        }
        /// <summary>
        /// Asks for confirmation, deletes the selected table and moves each table transformer that
        /// used it to the first remaining table.
        /// </summary>
        public void RemoveTable()
        {
            var removable = SelectedTable;
            if (removable == null) return;
            var result = MessageDialog.ShowFormat("Remove Table?", false, MessageDialogStyle.YesNo,
                 "Remove table '{0}'? Any transforms using this table will cease to function.", removable.Name);
            // Any dialog result other than true, including null, cancels.
            if (result != true) return;
            //If we have a transform with the table to remove, fix it so that it goes to the remaining 
            //selected table
            var toUpdate = TransformerBase.BaseViewModel.DeviceConfiguration.HL7Transformers.Where(e => e.TransformType == TransformType.Table && ((TableTransformer)e.Transformer).SelectedTable == removable).ToList();
            // Clearing the rows raises the collection handlers, so subscribed transformers drop
            // their caches.
            removable.Mappings.Clear();
            TransformerBase.BaseViewModel.DeviceConfiguration.TableMappings.Remove(removable);
            // With no tables left the new selection is null, and the SelectedTable setter then
            // keeps the old active table.
            var newSelection = TransformerBase.BaseViewModel.DeviceConfiguration.TableMappings.FirstOrDefault();
            SelectedTable = newSelection;
            // The list was built before the removal, so it still holds the transformers that
            // pointed at the removed table.
            foreach (var transform in toUpdate)
            {
                ((TableTransformer)transform.Transformer).SelectedTable = newSelection;
            }
          
            SetTransformString();
        }

        #endregion
        #region IEditableObjectsCollection Interface
        /// <summary>
        /// Add an item to the mappings of the selected table
        /// </summary>
        public void AddTableMappingItem()
        {
            // Needs a selected table; the new row raises CollectionChanged, which clears the
            // cache.
            SelectedTable.Mappings.Add(new HL7TableMappingItem());
        }

        /// <summary>
        /// Remove an item from the mappings of the selected table
        /// </summary>
        public void RemoveTableMappingItem(HL7TableMappingItem item)
        {
            // Needs a selected table; removing a row also clears the cache through
            // CollectionChanged.
            SelectedTable.Mappings.Remove(item);
        }
        #endregion

        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying the handler to a local keeps a concurrent unsubscribe from turning it null
            // between the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
