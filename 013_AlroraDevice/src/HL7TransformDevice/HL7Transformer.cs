using System;
using System.Runtime.Serialization;
using System.Windows;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Device.HL7TransformDevice.HL7Transformers;

namespace Alrora.Device.HL7TransformDevice
{
    /// <summary>
    /// One step of the HL7 Transform device: the target path, the kind of transform and its
    /// configuration text (TransformString). The step's transformer is built from these on first
    /// use; its result is written to the path, for every repeat when the path has -1 repeats.
    /// </summary>
    [DataContract(IsReference = true)]
    public class HL7Transformer : NotifyBase
    {
        private int _index;
        private bool _isEnabled = true;
        private HL7Path _path;
        private HL7Path _previousPath;
        private string _transformString;
        private TransformType _transformType;
        private string _description;
        private string _errorString;
        private IHL7Transformer _transformer;
        private object _outputMessage;
        // Kept as int (the Visibility value) so the class loads on hosts without WPF.
        private int _noMatchVisibility = (int)Visibility.Collapsed;
        private int _filteredVisibility = (int)Visibility.Collapsed;

        public HL7Transformer()
        {
        }

        public HL7Transformer(HL7TransformDeviceViewModel viewModel)
        {
            SetViewModel(viewModel);
        }

        [DataMember]
        public int Index
        {
            get { return _index; }
            set { if (_index != value) { _index = value; RaisePropertyChanged("Index"); } }
        }

        [DataMember]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { if (_isEnabled != value) { _isEnabled = value; RaisePropertyChanged("IsEnabled"); } }
        }

        /// <summary>The path the result is written to.</summary>
        [DataMember]
        public HL7Path Path
        {
            get { return _path; }
            set
            {
                if (_path != value)
                {
                    _previousPath = _path;
                    _path = value;
                    RaisePropertyChanged("Path");
                }
            }
        }

        /// <summary>The path before the last change of Path.</summary>
        public HL7Path PreviousPath
        {
            get { return _previousPath; }
        }

        /// <summary>The configuration of the transformer, in the form its kind reads.</summary>
        [DataMember]
        public string TransformString
        {
            get { return _transformString; }
            set { if (_transformString != value) { _transformString = value; RaisePropertyChanged("TransformString"); } }
        }

        [DataMember]
        public TransformType TransformType
        {
            get { return _transformType; }
            set
            {
                if (_transformType != value)
                {
                    _transformType = value;
                    _transformer = null;
                    RaisePropertyChanged("TransformType");
                }
            }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set { if (_description != value) { _description = value; RaisePropertyChanged("Description"); } }
        }

        /// <summary>False when the result is placed by the expression itself (AppendSegment).</summary>
        public bool SetsPathValue { get; set; } = true;

        public Guid DeviceKey { get; set; }

        public HL7TransformDeviceViewModel BaseViewModel { get; private set; }

        /// <summary>The device configuration holding the shared tables and functions.</summary>
        public HL7TransformDeviceConfiguration GlobalTablesAndFunctionsCatalog { get; private set; }

        public IHL7Transformer Transformer
        {
            get
            {
                if (_transformer == null)
                {
                    _transformer = CreateTransformer();
                    var notify = _transformer as System.ComponentModel.INotifyPropertyChanged;
                    if (notify != null) notify.PropertyChanged += (s, e) => RaisePropertyChanged(e.PropertyName, true, false);
                }
                return _transformer;
            }
        }

        public string ErrorString
        {
            get { return _errorString; }
            set { if (_errorString != value) { _errorString = value; RaisePropertyChanged("ErrorString", true, false); } }
        }

        public object OutputMessage
        {
            get { return _outputMessage; }
            set { _outputMessage = value; RaisePropertyChanged("OutputMessage", true, false); }
        }

        public object NoMatchVisibility // a Visibility; object so the class loads without WPF
        {
            get { return (Visibility)_noMatchVisibility; }
            set { if (_noMatchVisibility != (int)(Visibility)value) { _noMatchVisibility = (int)(Visibility)value; RaisePropertyChanged("NoMatchVisibility", true, false); } }
        }

        public object FilteredVisibility // a Visibility; object so the class loads without WPF
        {
            get { return (Visibility)_filteredVisibility; }
            set { if (_filteredVisibility != (int)(Visibility)value) { _filteredVisibility = (int)(Visibility)value; RaisePropertyChanged("FilteredVisibility", true, false); } }
        }

        public void SetViewModel(HL7TransformDeviceViewModel viewModel)
        {
            BaseViewModel = viewModel;
            if (viewModel != null)
            {
                GlobalTablesAndFunctionsCatalog = viewModel.DeviceConfiguration;
            }
        }

        public void SetGlobalTablesAndFunctionsCatalog(HL7TransformDeviceConfiguration configuration)
        {
            GlobalTablesAndFunctionsCatalog = configuration;
        }

        private IHL7Transformer CreateTransformer()
        {
            switch (TransformType)
            {
                case TransformType.Table:
                    return new TableTransformer(TransformString, this);
                case TransformType.Code:
                    return new HL7CodeTransformer(TransformString, this);
                case TransformType.Filter:
                case TransformType.SegmentFilter:
                    return new FilterTransformer(TransformString, this);
                default:
                    return new ExpressionTransformer(TransformString, this);
            }
        }

        /// <summary>
        /// Runs the step on the message. Returns false when the target path matched nothing.
        /// </summary>
        public bool RunTransform(IMessageContext context, IMessageChannelDevice messageChannelDevice)
        {
            var message = (HL7Message)context.Message;
            var resolver = new HL7PathResolver { Resolver = message };
            var transformer = Transformer;

            if (transformer is FilterTransformer)
            {
                return ((FilterTransformer)transformer).Filter(context, resolver, messageChannelDevice);
            }

            var path = Path;
            bool allSegmentRepeats = path.SegmentRepeat == -1;
            bool allFieldRepeats = path.Repeat == -1;
            int segmentCount = allSegmentRepeats ? message.Segments.GetCount(path.Segment) : 1;
            bool matched = false;

            for (int segmentRepeat = 1; segmentRepeat <= segmentCount; segmentRepeat++)
            {
                var target = path;
                if (allSegmentRepeats) target.SegmentRepeat = segmentRepeat;
                resolver.SegmentRepeat = segmentRepeat;

                int fieldCount = 1;
                if (allFieldRepeats)
                {
                    var countPath = target;
                    countPath.Repeat = 1;
                    fieldCount = Math.Max(1, message.Segments.GetFieldRepeatCount(countPath));
                }

                for (int fieldRepeat = 1; fieldRepeat <= fieldCount; fieldRepeat++)
                {
                    if (allFieldRepeats) target.Repeat = fieldRepeat;
                    resolver.FieldRepeat = fieldRepeat;

                    var value = transformer.Transform(context, resolver, messageChannelDevice);
                    if (SetsPathValue && value != null)
                    {
                        message[target] = value;
                    }
                    matched = true;
                }
            }
            return matched;
        }
    }
}
