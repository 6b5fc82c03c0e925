using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Device.TransformBase.Editors;
using Alrora.Share;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Alrora.Device
{
    public class MapTableFunction : NotifyBase, ITransformFunction
    {
        public MapTableFunction(Transform transform)
        {
            Transform = transform;
        }

        private Transform transform;
        public Transform Transform
        {
            get { return transform; }
            set
            {
                if (transform != value)
                {
                    transform = value;
                    RaisePropertyChanged("Transform");
                }
            }
        }

        public string Description
        {
            get
            {
                return "Use a table transformer to map existing HL7 path values to new ones.";
            }
        }

        public bool SetsTargetPath
        {
            get { return true; }
        }

        public ITransformFunction CreateNew(Transform transform, HL7Path? targetPath)
        {
            // Reading MapTableConfig here creates a default configuration, since the new function
            // has no Source yet; each assignment below that changes a value then passes through
            // the configuration's change handler, which writes the settings into Source.
            MapTableFunction retVal = new MapTableFunction(transform);

            // For convenience, default it to the first map table.
            MapTable defaultTable = transform.Configuration.MapTables.FirstOrDefault();
            if (defaultTable != null)
                retVal.MapTableConfig.TableId = defaultTable.TableId;
            if (targetPath != null)
                retVal.MapTableConfig.SourcePath = targetPath.Value;

            return retVal;
        }


        public object Editor
        {
            get { return new MapTableEditor(this); }
        }


        private object popupEditor; // object so the class loads without WPF
        public object PopupEditor
        {
            // Built from the PopupEditor resource of a freshly created editor and cached; the as
            // cast leaves it null for a missing or differently typed resource, in which case the
            // lookup runs again on the next read.
            get { return popupEditor ?? (popupEditor = ((FrameworkElement)Editor).Resources["PopupEditor"] as FrameworkElement); }
        }

        private string source;
        [DataMember]
        public string Source
        {
            get
            {
                return source;
            }

            set
            {
                if (source != value)
                {
                    source = value;
                    RaisePropertyChanged("Source");
                }
            }
        }

        public string Name
        {
            get { return "Table Mapping"; }
        }


        public object Icon
        {
            get
            {
                var image = new Image();
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Device;component/Images/MapTable.png",
                    UriKind.RelativeOrAbsolute));
                return image;
            }
        }

        public new string Type
        {
            get { return GetType().FullName; }
        }

        private MapTable mapTable;

        public object Evaluate(IMessageContext context, int segmentRepeat, int fieldRepeat)
        {
            // The table is looked up again only when nothing is cached or the configured TableId
            // has changed; an ID with no matching table throws instead of returning a value.
            if (mapTable == null || mapTable.TableId != MapTableConfig.TableId)
            {
                mapTable = Transform.Configuration.MapTables.FirstOrDefault(e => e.TableId == MapTableConfig.TableId);
                if (mapTable == null)
                    throw new Exception(String.Format("No table with ID '{0}' was found.", MapTableConfig.TableId));
            }

            // HL7Path is a value type, so setting the repeats changes only this local copy and
            // never the stored SourcePath; for example segmentRepeat 2 and fieldRepeat 1 read that
            // occurrence without altering the configuration.
            HL7Path path = MapTableConfig.SourcePath;
            path.SegmentRepeat = segmentRepeat;
            path.Repeat = fieldRepeat;
            string value = context.GetAsHL7Message()[path];
            
            // In condition mode the table's condition result is returned instead of the mapped
            // value; both calls receive the case-sensitivity setting.
            if(IsCondition)
                return mapTable.EvaluateCondition(value, MapTableConfig.IsCaseSensitive);
            
            return mapTable.Evaluate(value, MapTableConfig.IsCaseSensitive);
        }


        private Exception validationError;
        public Exception ValidationError
        {
            get
            {
                return validationError;
            }

            set
            {
                if (validationError != value)
                {
                    validationError = value;
                    RaisePropertyChanged("ValidationError");
                }
            }
        }


        private bool isCondition;
        [DataMember]
        public bool IsCondition
        {
            get
            {
                return isCondition;
            }

            set
            {
                if (isCondition != value)
                {
                    isCondition = value;
                    RaisePropertyChanged("IsCondition");
                }
            }
        }

        private MapTableConfiguration mapTableConfig;
        public MapTableConfiguration MapTableConfig
        {
            get
            {
                if (mapTableConfig == null)
                {
                    // The field is assigned before UpdateMapTableName runs because that method
                    // reads MapTableConfig and would otherwise re-enter this branch; a null Source
                    // gives a configuration with default values.
                    mapTableConfig = Source == null ? new MapTableConfiguration() :
                        Share.Serialization.Deserialize<MapTableConfiguration>(Source); 
                    UpdateMapTableName();
                    mapTableConfig.PropertyChanged += OnMapTableConfigPropertyChanged;
                }

                return mapTableConfig;
            }
        }

        private MapTable observedMapTable;

        /// <summary>
        /// Update the display name of the map table being used.
        /// </summary>
        private void UpdateMapTableName()
        {
            // When no table matches the selected ID the name becomes ? and no table is observed;
            // otherwise the transform description is refreshed from the table and the table is
            // observed so later edits to it reach OnMapTablePropertyChanged.
            MapTable mapTable = Transform.Configuration.MapTables.FirstOrDefault(e => e.TableId == MapTableConfig.TableId);
            MapTableName = mapTable != null ? mapTable.MappingTableName : "?";

            if (mapTable == null)
            {
                MapTableName = "?";
                return;
            }

            OnMapTablePropertyChanged(mapTable);
            ObserveMapTable(mapTable);
        }

        /// <summary>
        /// Hook on the to properties changed events for the given map table.
        /// </summary>
        private void ObserveMapTable(MapTable mapTable)
        {
            // Moves the subscription from the previously observed table to the given one, so edits
            // to a table that is no longer selected stop updating the description; the caller
            // passes only a found table.
            if (observedMapTable != null)
            {
                if (observedMapTable != mapTable)
                    observedMapTable.PropertyChanged -= UpdateMapTableName;
            }
            observedMapTable = mapTable;
            observedMapTable.PropertyChanged += UpdateMapTableName;
        }

        /// <summary>
        /// Called when a property on the selected map table changes.
        /// </summary>
        private void UpdateMapTableName(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // This overload refreshes only the transform description from the observed table; it
            // does not recompute MapTableName.
            OnMapTablePropertyChanged(observedMapTable);
        }
        
        /// <summary>
        /// When anything changes update the serialized string and the transformation description.
        /// </summary>
        private void OnMapTableConfigPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Serializing on every change keeps the persisted Source in step with the
            // configuration, and a TableId change also switches the displayed name and observed
            // table.
            Source = Alrora.Share.Serialization.Serialize(mapTableConfig);
            UpdateMapTableName();
        }

        /// <summary>
        /// If the map table description has changed and the transform description have not been modified, 
        /// then update the transform description with the new map table description.
        /// </summary>
        private void OnMapTablePropertyChanged(MapTable mapTable)
        {
            // A condition-mode function never writes the transform description; otherwise only a
            // blank description or one wrapped in braces is replaced, so user-written text
            // survives.
            if (IsCondition)
                return;

            if (string.IsNullOrWhiteSpace(Transform.Description) ||
                   (Transform.Description.StartsWith("{") && Transform.Description.EndsWith("}")))
                     Transform.Description = mapTable.GetDescription();
        }

        private string mapTableName;
        public string MapTableName
        {
            get
            {
                return mapTableName;
            }

            set
            {
                if (mapTableName != value)
                {
                    mapTableName = value;
                    RaisePropertyChanged(false, "MapTableName");
                }
            }
        }

        public void RefreshMapTableName()
        {
            // Raises the name notification even though the stored value is unchanged.
            RaisePropertyChanged("MapTableName");
        }

        private RelayCommand setMapTableCommand;
        public ICommand SetMapTableCommand
        {
            get
            {
                // Created once and always executable.
                return setMapTableCommand ?? (setMapTableCommand = new RelayCommand(OnSetMapTable, (e) => { return true; }));
            }
        }

        private void OnSetMapTable(object e)
        {
            // Parameters that are not MapTable objects are ignored; a valid selection only sets
            // TableId, and the configuration's change handler then reserializes Source and updates
            // the name and observed table.
            MapTable selectedMapTable = e as MapTable;
            if (selectedMapTable == null)
                return;

            MapTableConfig.TableId = selectedMapTable.TableId;
        }
    }

    [DataContract]
    public class MapTableConfiguration : NotifyBase
    {
        private Guid tableId;

        [DataMember]
        public Guid TableId
        {
            get
            {
                return tableId;
            }

            set
            {
                if (tableId != value)
                {
                    tableId = value;
                    RaisePropertyChanged(false, "TableId");
                }
            }
        }

        private HL7Path sourcePath;
        [DataMember]
        public HL7Path SourcePath
        {
            get
            {
                return sourcePath;
            }

            set
            {
                if (sourcePath != value)
                {
                    sourcePath = value;
                    RaisePropertyChanged(false, "SourcePath");
                }
            }
        }

        private bool isCaseSensitive;
        [DataMember]
        public bool IsCaseSensitive
        {
            get
            {
                return isCaseSensitive;
            }

            set
            {
                if (isCaseSensitive != value)
                {
                    isCaseSensitive = value;
                    RaisePropertyChanged(false, "IsCaseSensitive");
                }
            }
        }
    }
}
