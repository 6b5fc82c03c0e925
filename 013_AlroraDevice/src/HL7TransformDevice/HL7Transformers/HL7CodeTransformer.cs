using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Alrora.Core;
using Alrora.Core.HL7;

namespace Alrora.Device.HL7TransformDevice.HL7Transformers
{
    /// <summary>
    /// A step that calls one of the device's custom functions (TransformString holds its key); the
    /// function is a method of the compiled custom class named like the function, taking the
    /// message context and returning the new value.
    /// </summary>
    public class HL7CodeTransformer : IHL7Transformer, INotifyPropertyChanged
    {
        private readonly HL7Transformer _transformerBase;
        private bool _hasValidationErrors;
        private string _errorMessage;
        private bool _hasConditionErrors;
        private string _conditionErrorMessage;
        private object _editor; // object, so the transformer loads on hosts without WPF

        public HL7CodeTransformer(string configuration, HL7Transformer transformerBase)
        {
            _transformerBase = transformerBase;
            Guid key;
            if (Guid.TryParse(configuration, out key) && transformerBase.GlobalTablesAndFunctionsCatalog != null)
            {
                TransformFunction = transformerBase.GlobalTablesAndFunctionsCatalog.CustomFunctions.FirstOrDefault(f => f.FunctionKey == key);
            }
            if (TransformFunction == null)
            {
                TransformFunction = new CustomFunction { FunctionKey = Guid.NewGuid(), Name = "NewFunction" };
                transformerBase.GlobalTablesAndFunctionsCatalog?.CustomFunctions.Add(TransformFunction);
                transformerBase.TransformString = TransformFunction.FunctionKey.ToString();
            }
        }

        public CustomFunction TransformFunction { get; private set; }

        public string Expression
        {
            get { return TransformFunction.Name; }
            set { TransformFunction.Name = value; }
        }

        public string Transform(IMessageContext context, IPathResolver resolver, IMessageChannelDevice messageChannelDevice)
        {
            var customClass = TransformFunction.CustomClass;
            if (customClass == null)
            {
                throw new InvalidOperationException(string.Format("The custom function '{0}' has not been compiled.", TransformFunction.Name));
            }
            var method = customClass.GetType().GetMethod(TransformFunction.Name, new[] { typeof(IMessageContext) });
            if (method == null)
            {
                throw new MissingMethodException(customClass.GetType().Name, TransformFunction.Name);
            }
            var result = method.Invoke(customClass, new object[] { context });
            return result == null ? null : result.ToString();
        }

        public object Editor
        {
            get { return (FrameworkElement)(_editor ?? (_editor = new TextBlock { Text = TransformFunction.Name })); }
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
            get { return string.Format("Function: {0}", ErrorMessage); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
