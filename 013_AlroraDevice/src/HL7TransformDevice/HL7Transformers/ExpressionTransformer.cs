/*
 * Wraps an expression as an HL7 transformer: the configuration string becomes the expression, and
 * Transform evaluates it against the message's path resolver and returns the result as text. The
 * evaluator is created lazily, and its change events push the expression back into the owning
 * HL7Transformer and refresh the error state. The error flag and message raise property
 * notifications and, when the owner has a view model, keep one device-level validation entry for
 * this transformer in step.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share.Expression;


namespace Alrora.Device.HL7TransformDevice.HL7Transformers
{
    public class ExpressionTransformer : IHL7Transformer, INotifyPropertyChanged
    {
        /// <summary>
        /// Owning transformer; receives TransformString and SetsPathValue and supplies the view
        /// model and Index.
        /// </summary>
        private readonly HL7Transformer _transformerBase;
        private bool _hasValidationErrors;
        private string _errorMessage;
        private ExpressionEvaluator _expressionEvaluator;
        private bool _hasConditionErrors;
        private string _conditionErrorMessage;
        /// <summary>
        /// Created on first read of Editor.
        /// </summary>
        private object _editor; // object, so the transformer loads on hosts without WPF

        public ExpressionTransformer(string configuration, HL7Transformer transformerBase)
        {
            _transformerBase = transformerBase;
            SetConfiguration(configuration);
        }

        #region IHL7Transformer Members

        /// <summary>
        /// Fails fast on an empty expression; a null evaluation result becomes an empty string
        /// rather than null.
        /// </summary>
        public string Transform(IMessageContext context, IPathResolver resolver, IMessageChannelDevice messageChannelDevice)
        {
            if (ExpressionEvaluator.IsEmpty) throw new InvalidOperationException("No Expression set");

            var result = ExpressionEvaluator.Evaluate(resolver);
            if (result != null) return result.ToString();

            return String.Empty;
        }

        #endregion

        /// <summary>
        /// An empty or null configuration gets a placeholder literal expression so the evaluator is
        /// never left empty. Any exception raises the error flag but leaves ErrorMessage as it was.
        /// </summary>
        private void SetConfiguration(string configuration)
        {
            try
            {
                if (string.IsNullOrEmpty(configuration))
                    ExpressionEvaluator.Expression = "'Change_Me'";
                else
                    ExpressionEvaluator.Expression = configuration;

                ErrorMessage = ExpressionEvaluator.ValidationError != null ? ExpressionEvaluator.ValidationError.Message : string.Empty;
                HasValidationErrors = ExpressionEvaluator.ValidationError != null;
            }
            catch
            {
                HasValidationErrors = true;
            }
        }

        #region Public Properties

        /// <summary>
        /// Combines both messages on two lines, e.g. "Expression: bad token\nCondition: " when only
        /// the expression fails.
        /// </summary>
        public string ErrorString
        {
            get { return string.Format("Expression: {0}\nCondition: {1}", ErrorMessage, ConditionErrorMessage); }
        }

        /// <summary>
        /// Only a real change of the flag notifies listeners and touches the device error list.
        /// </summary>
        public bool HasValidationErrors
        {
            get { return _hasValidationErrors; }
            set
            {
                if (_hasValidationErrors != value)
                {
                    _hasValidationErrors = value;

                    OnPropertyChanged("HasValidationErrors");
                    OnPropertyChanged("ErrorString");

                    // Without a view model there is no device error list to keep in sync, so only
                    // the property notifications above are raised.
                    // The device error list (WPF ValidationError) is kept in a method of its own, so
                    // this setter also runs on hosts without WPF.
                    if (_transformerBase.BaseViewModel == null) return;
                    UpdateDeviceValidationErrors(value);
                }
            }
        }

        /// <summary>
        /// NoInlining stops the JIT from folding this method into the HasValidationErrors setter,
        /// so the WPF validation types are only loaded when a view model exists.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateDeviceValidationErrors(bool value)
        {
            var validationError = _transformerBase.BaseViewModel.DeviceUIParameters.ValidationErrors.FirstOrDefault(IsThisError);
            var validationMessage = string.Format("Transformer {0}: {1}", TransformerBase.Index + 1, ErrorMessage);
            if (value)
            {
                if (validationError == null)
                    _transformerBase.BaseViewModel.DeviceUIParameters.ValidationErrors.Add(new ValidationError(new ExceptionValidationRule(), this)
                    {
                        ErrorContent = validationMessage
                    });
                else
                    validationError.ErrorContent = validationMessage;
            }
            else if (validationError != null)
                _transformerBase.BaseViewModel.DeviceUIParameters.ValidationErrors.Remove(validationError);
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");

                    // While the flag stays raised, the device-level entry follows the new message.
                    if (_hasValidationErrors && _transformerBase.BaseViewModel != null)
                        UpdateDeviceValidationErrors(true);
                }
            }
        }

        /// <summary>
        /// Writes are discarded; the expression is changed through ExpressionEvaluator.
        /// </summary>
        public string Expression
        {
            get { return ExpressionEvaluator.Expression; }
            set { }
        }

        /// <summary>
        /// First access creates the evaluator and subscribes to its change events, so every later
        /// expression change flows through ExpressionEvaluatorPropertyChanged.
        /// </summary>
        public ExpressionEvaluator ExpressionEvaluator
        {
            get
            {
                if (_expressionEvaluator == null)
                {
                    _expressionEvaluator = new ExpressionEvaluator();
                    _expressionEvaluator.PropertyChanged += ExpressionEvaluatorPropertyChanged;
                }

                return _expressionEvaluator;
            }
        }

        public bool HasConditionErrors
        {
            get { return _hasConditionErrors; }
            set
            {
                if (_hasConditionErrors != value)
                {
                    _hasConditionErrors = value;
                    OnPropertyChanged("HasConditionErrors");
                    // ErrorString includes the condition flag's state, so it is announced as
                    // changed too.
                    OnPropertyChanged("ErrorString");
                }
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

        public object Editor
        {
            // The getter's cast means the editor has to be a FrameworkElement; it is built once
            // and then reused.
            get { return (FrameworkElement)(_editor ?? (_editor = new ExpressionEditor(this))); }
        }

        public object PopupEditor
        {
            get { return null; }
            set { }
        }

        public HL7Transformer TransformerBase
        {
            get { return _transformerBase; }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call can't leave it null.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }

        #endregion

        #region validation magic

        /// <summary>
        /// Entries are created with this transformer as BindingInError, so reference equality finds
        /// this transformer's entry in the list that all transformers of the device share.
        /// </summary>
        private bool IsThisError(ValidationError e)
        {
            return e.BindingInError == this;
        }

        #endregion

        #region EditorMagic

        private void SetErrorMessage()
        {
            if (ExpressionEvaluator.ValidationError == null)
            {
                ErrorMessage = string.Empty;
            }
            else
            {
                ErrorMessage = ExpressionEvaluator.ValidationError.Message;
            }
            HasValidationErrors = ExpressionEvaluator.ValidationError != null;
        }

        /// <summary>
        /// Runs on any evaluator property change, not just on expression changes.
        /// </summary>
        private void ExpressionEvaluatorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var tempTransformString = Expression;
            _transformerBase.TransformString = tempTransformString;
            SetErrorMessage();
            // Leading whitespace and case are ignored, so "  appendsegment(x)" sets SetsPathValue
            // to false. "x + AppendSegment(y)" does not match at position 0 and leaves it true.
            if (_expressionEvaluator.Expression.Trim().IndexOf("AppendSegment(", StringComparison.InvariantCultureIgnoreCase) == 0)
                _transformerBase.SetsPathValue = false;
            else
                _transformerBase.SetsPathValue = true;
        }

        #endregion
    }
}
