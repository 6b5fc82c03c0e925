using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share.Expression;
using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Alrora.Device
{
    [DataContract]
    public class HL7ExpressionFunction : NotifyBase, ITransformFunction
    {
        public HL7ExpressionFunction(Transform transform)
        {
            Transform = transform;
        }

        private Transform transform;
        /// <summary>
        /// The new transform is subscribed to so that a TargetPath change refreshes its
        /// description; nothing happens when the same transform is assigned again.
        /// </summary>
        public Transform Transform
        {
            get { return transform; }
            set
            {
                if (transform != value)
                {
                    transform = value;
                    RaisePropertyChanged("Transform");
                    if (transform != null)
                        transform.PropertyChanged += OnTransformPropertyChanged;
                }
            }
        }

        private ExpressionEvaluator expressionEvaluator;
        /// <summary>
        /// Created lazily on first access; Source and DefaultExpression are read only at that
        /// moment, so assigning them afterwards does not rebuild the evaluator.
        /// </summary>
        public ExpressionEvaluator ExpressionEvaluator
        {
            get
            {
                if (expressionEvaluator == null)
                {
                    expressionEvaluator = new ExpressionEvaluator(Source)
                    {
                        DefaultExpression = DefaultExpression
                    };

                    expressionEvaluator.PropertyChanged += ExpressionPropertyChanged;
                }

                return expressionEvaluator;
            }
        }

        [DataMember]
        public string DefaultExpression { get; set; }

        public string Description
        {
            get
            {
                return "Use an expression to modify value of the HL7 path (specified in the Path column). Expressions can be used for fixed values, simple string concatenations, and simple math.";
            }
        }

        public bool SetsTargetPath
        {
            // An expression that calls AppendSegment adds a segment instead of writing the target
            // path. The match ignores case, so "appendsegment" also counts, and a null Source
            // counts as setting the target path.
            get { return Source == null || Source.IndexOf("AppendSegment", StringComparison.InvariantCultureIgnoreCase) == -1; }
        }

        public ITransformFunction CreateNew(Transform transform, HL7Path? targetPath)
        {
            return new HL7ExpressionFunction(transform);
        }


        private object expressionEditor; // an ExpressionViewerControl; object so the class loads without WPF
        /// <summary>
        /// Each read builds a new ExpressionViewerControl on the shared evaluator and moves the
        /// text-changed handler from the previous control to it, so only the latest control feeds
        /// Source.
        /// </summary>
        public object Editor
        {
            get
            {
                if (expressionEditor != null)
                    ((ExpressionViewerControl)expressionEditor).ExpressionTextChanged -= OnEditorExpressionTextChanged;
                var newEditor = new ExpressionViewerControl()
                {
                    ExpressionEvaluator = ExpressionEvaluator
                };

                newEditor.ExpressionTextChanged += OnEditorExpressionTextChanged;
                expressionEditor = newEditor;
                return expressionEditor;
            }
        }

        private void OnEditorExpressionTextChanged(object sender, ExpressionTextChangedEventArgs e)
        {
            // SetsTargetPath depends on whether the text contains AppendSegment, so storing new
            // text also raises that notification.
            Source = e.NewText;
            RaisePropertyChanged("SetsTargetPath", false, false); 
        }

        public object PopupEditor
        {
            get { return null; }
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
            get { return "Expression"; }
        }

        public object Icon
        {
            get
            {
                Image image = new Image();
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Device;component/Images/ExpressionTransform.png",
                    UriKind.RelativeOrAbsolute));
                return image;
            }
        }

        public new string Type
        {
            get { return GetType().FullName; }
        }


        /// <summary>
        /// The cast uses as, so a context whose message is not an HL7Message leaves the resolver
        /// with a null Resolver instead of failing here; the segment and field repeats travel with
        /// the resolver into the expression.
        /// </summary>
        public object Evaluate(IMessageContext context, int segmentRepeat, int fieldRepeat)
        {
            HL7Message message = context.Message as HL7Message;
            var resolver = new HL7PathResolver()
            {
                Resolver = message,
                SegmentRepeat = segmentRepeat,
                FieldRepeat = fieldRepeat
            };

            return ExpressionEvaluator.Evaluate(resolver);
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

        private void OnTransformPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TargetPath")
                UpdateTransformDescription();
        }

        /// <summary>
        /// Rewrites the description only when it is blank or wrapped in braces, the form this
        /// method writes itself, so text the user typed is kept. The field text comes from the HL7
        /// version 2.6 table for the target segment and field: a field described as X yields {X},
        /// and an unknown field yields an empty string.
        /// </summary>
        private void UpdateTransformDescription()
        {
            if (string.IsNullOrWhiteSpace(Transform.Description) ||
                (Transform.Description.StartsWith("{") && Transform.Description.EndsWith("}")))
            {
                HL7FieldInfo fieldInfo = HL7TransformV2Vm.HL7StandardInfo.GetField("2.6", Transform.TargetPath.Segment,
                    Transform.TargetPath.Field);
                Transform.Description = fieldInfo == null ? String.Empty : String.Format("{{{0}}}", fieldInfo.Description);
            }
        }

        private void ExpressionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Writes the backing field directly, so an expression change coming from the evaluator
            // updates Source without raising a Source notification.
            if (e.PropertyName == "Expression")
                source = expressionEvaluator.Expression;
            if (e.PropertyName == "ValidationError")
                ValidationError = expressionEvaluator.ValidationError;
        }
    }
}
