using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share.Expression;

namespace Alrora.Device.HL7TransformDevice.HL7Transformers
{
    /// <summary>
    /// A condition step: as a Filter it filters the whole message when the condition is true; as a
    /// SegmentFilter it removes each repeat of the step's segment for which the condition is true.
    /// </summary>
    public class FilterTransformer : IHL7Transformer, INotifyPropertyChanged
    {
        private readonly HL7Transformer _transformerBase;
        private readonly ExpressionEvaluator _evaluator = new ExpressionEvaluator { IsCondition = true };
        private bool _hasValidationErrors;
        private string _errorMessage;
        private bool _hasConditionErrors;
        private string _conditionErrorMessage;
        private object _editor; // object, so the transformer loads on hosts without WPF

        public FilterTransformer(string configuration, HL7Transformer transformerBase)
        {
            _transformerBase = transformerBase;
            _evaluator.Expression = string.IsNullOrEmpty(configuration) ? "NEVER" : configuration;
            _evaluator.PropertyChanged += (s, e) =>
            {
                _transformerBase.TransformString = _evaluator.Expression;
                ErrorMessage = _evaluator.ValidationError != null ? _evaluator.ValidationError.Message : string.Empty;
                HasValidationErrors = _evaluator.ValidationError != null;
            };
            _transformerBase.SetsPathValue = false;
        }

        public string Expression
        {
            get { return _evaluator.Expression; }
            set { _evaluator.Expression = value; }
        }

        public string Transform(IMessageContext context, IPathResolver resolver, IMessageChannelDevice messageChannelDevice)
        {
            return null;
        }

        /// <summary>Applies the filter; true when the message (or a segment) was filtered.</summary>
        public bool Filter(IMessageContext context, HL7PathResolver resolver, IMessageChannelDevice messageChannelDevice)
        {
            if (_transformerBase.TransformType == TransformType.SegmentFilter)
            {
                var message = (HL7Message)context.Message;
                var segmentName = _transformerBase.Path.Segment;
                bool removed = false;
                var segments = message.Segments.Where(s => s.SegmentName == segmentName).ToList();
                for (int repeat = segments.Count; repeat >= 1; repeat--)
                {
                    resolver.SegmentRepeat = repeat;
                    if ((bool)_evaluator.Evaluate(resolver))
                    {
                        message.Segments.Remove(segments[repeat - 1]);
                        removed = true;
                    }
                }
                return removed;
            }

            if ((bool)_evaluator.Evaluate(resolver))
            {
                context.FilterMessage(false, string.Format("Filtered by condition {0}", Expression));
                return true;
            }
            return false;
        }

        public object Editor
        {
            get
            {
                if (_editor == null)
                {
                    var box = new TextBox();
                    box.SetBinding(TextBox.TextProperty, new Binding("Expression") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    _editor = box;
                }
                return (FrameworkElement)_editor;
            }
        }

        public object PopupEditor { get; set; }

        public bool HasValidationErrors
        {
            get { return _hasValidationErrors; }
            set { if (_hasValidationErrors != value) { _hasValidationErrors = value; OnPropertyChanged("HasValidationErrors"); OnPropertyChanged("ErrorString"); } }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { if (_errorMessage != value) { _errorMessage = value; OnPropertyChanged("ErrorMessage"); } }
        }

        public bool HasConditionErrors
        {
            get { return _hasConditionErrors; }
            set { if (_hasConditionErrors != value) { _hasConditionErrors = value; OnPropertyChanged("HasConditionErrors"); } }
        }

        public string ConditionErrorMessage
        {
            get { return _conditionErrorMessage; }
            set { if (_conditionErrorMessage != value) { _conditionErrorMessage = value; OnPropertyChanged("ConditionErrorMessage"); } }
        }

        public string ErrorString
        {
            get { return string.Format("Filter: {0}", ErrorMessage); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
