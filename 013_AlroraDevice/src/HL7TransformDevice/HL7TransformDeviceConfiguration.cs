/*
 * Holds the editable settings: the transformers, table mappings, custom functions and a global run
 * condition. Each collection and the condition are created on first access, and this class
 * subscribes to their change events to re-raise them through RaisePropertyChanged. Because of
 * this, any edit inside a collection reaches listeners on the configuration itself.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Data;
using Alrora.Core;
using Alrora.Device.HL7TransformDevice.HL7Transformers;
using Alrora.Share.Expression;

namespace Alrora.Device.HL7TransformDevice
{
    [DataContract(IsReference = true)]
    public class HL7TransformDeviceConfiguration : NotifyBase
    {
        private ObservableCollectionOfINotifyPropertyChanged<HL7Transformer> _hl7Transformers;

        [DataMember]
        public ObservableCollectionOfINotifyPropertyChanged<HL7Transformer> HL7Transformers
        {
            get
            {
                // Lazy creation means the property is never null, even after deserialization,
                // which does not run constructors.
                if (_hl7Transformers == null)
                {
                    _hl7Transformers = new ObservableCollectionOfINotifyPropertyChanged<HL7Transformer>();
                    _hl7Transformers.PropertyChanged += HL7CodeTransformers_PropertyChanged;
                    
                }
                return _hl7Transformers;
            }
        }


   

        private void HL7CodeTransformers_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes that are marked as not making the channel dirty are dropped before they are
            // forwarded.
            if (e is EldetorPropertyChangedEventArgs)
                if (((EldetorPropertyChangedEventArgs)e).MakesChannelDirty == false) return;

            // Changes to the output viewer are also not forwarded.
            if (e.PropertyName == "OutputMessageViewer") return;
    
            RaisePropertyChanged(e.PropertyName, true);
        }

        private ObservableCollectionOfINotifyPropertyChanged<HL7TableMapping> _codeTableMappings;

        [DataMember]
        public ObservableCollectionOfINotifyPropertyChanged<HL7TableMapping> TableMappings
        {
            get
            {
                if (_codeTableMappings == null)
                {
                    _codeTableMappings = new ObservableCollectionOfINotifyPropertyChanged<HL7TableMapping>();
                    _codeTableMappings.PropertyChanged += CodeTableMappings_PropertyChanged;
                }
                return _codeTableMappings;
            }
        }

        /// <summary>
        /// Not a data member, so it is never serialized; it is built once from TableMappings and
        /// cached.
        /// </summary>
        private ICollectionView _tableMappingsView = null; 
        public ICollectionView TableMappingsView 
        { 
            get 
            {
                if (_tableMappingsView == null)
                {
                    _tableMappingsView = CollectionViewSource.GetDefaultView(TableMappings);
                    // Sorting the view by Name sorts only the display; the underlying collection
                    // order does not change.
                    _tableMappingsView.SortDescriptions.Add(new SortDescription("Name",ListSortDirection.Ascending));

                }
                return _tableMappingsView;
            }
        }

        private void CodeTableMappings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
            // Unlike transformer changes, table mapping changes are always forwarded, and the
            // dirty flag is passed on when the event carries one.
            if (e is EldetorPropertyChangedEventArgs codeTablePropertyChanged)
                RaisePropertyChanged(e.PropertyName, true, codeTablePropertyChanged.MakesChannelDirty);
            else 
                RaisePropertyChanged(e.PropertyName, true);
        }


        private ObservableCollectionOfINotifyPropertyChanged<CustomFunction> _customFunctions;

        [DataMember]
        public ObservableCollectionOfINotifyPropertyChanged<CustomFunction> CustomFunctions
        {
            get
            {
                if (_customFunctions == null)
                {
                    _customFunctions = new ObservableCollectionOfINotifyPropertyChanged<CustomFunction>();
                    _customFunctions.PropertyChanged += CustomFunctions_PropertyChanged;
                }
                return _customFunctions;
            }
        }

        private void CustomFunctions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName, true);
        }

        private ExpressionEvaluator _runCondition;

        [DataMember]
        public ExpressionEvaluator RunCondition
        {
            get
            {
                if (_runCondition == null)
                {
                    // A new condition defaults to the expression "ALWAYS" and is treated as a
                    // condition.
                    _runCondition = new ExpressionEvaluator { DefaultExpression = "ALWAYS",IsCondition = true};
                    _runCondition.PropertyChanged += _runCondition_PropertyChanged;
                }
                return _runCondition;
            }
            private set
            {
                // The handler is moved from the old evaluator to the new one, so only the current
                // evaluator raises RunCondition changes.
                if (_runCondition != null) _runCondition.PropertyChanged -= _runCondition_PropertyChanged;
                _runCondition = value;
                if (_runCondition != null) _runCondition.PropertyChanged += _runCondition_PropertyChanged;
            }
        }

        private void _runCondition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every inner change of the evaluator is reported as a change of RunCondition as a
            // whole.
            RaisePropertyChanged("RunCondition");
        }
    }


}
