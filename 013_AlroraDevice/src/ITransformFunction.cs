/*
 * Implements a transform step that runs a user-selected method from compiled custom code. The
 * chosen CustomTransformFunction is persisted serialized in Source and rebuilt lazily from it. It
 * is written back to Source whenever it reports a change that dirties the channel. Evaluate turns
 * the function's ordered parameters into an argument array once, plus a list of per-parameter
 * delegates that refresh the arguments depending on the message context or repeat indexes, then
 * invokes the method by reflection on the configuration's CustomClassInstance. One lock guards
 * those caches, and the property-change handler clears them so edits apply on the next evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Reflection;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share;
using Alrora.Device.TransformBase.Editors;
using System.ComponentModel;
using System.Windows.Data;
using System.Globalization;

namespace Alrora.Device
{
    [DataContract]
    public class CustomCodeFunction : NotifyBase, ITransformFunction
    {
        /// <summary>
        /// One entry per parameter in ParameterIndex order; a non-null entry recomputes that
        /// argument on every Evaluate call, while a null entry leaves the value computed once in
        /// _parameterValues.
        /// </summary>
        private List<Func<IMessageContext, int, int, object>> _invokationChain;
        private Transform _transform;
        private object _popupEditor; // object so the class loads without WPF
        private string _source;
        private List<ParameterWrapper> _parameters;
        private object[] _parameterValues;
        private Exception _validationError;
        private bool _isCondition;
        private CustomTransformFunction _customFunction;
        private RelayCommand _setFunctionCommand;
        private ICollectionView _functionsView;
        /// <summary>
        /// Guards the three argument caches, which Evaluate builds and OnFunctionPropertyChanged
        /// clears.
        /// </summary>
        private readonly object _lockObject = new object();

        public CustomCodeFunction(Transform transform)
        {
            Transform = transform;
        }

        #region ITransformFunction Members

        public Transform Transform
        {
            get { return _transform; }
            set
            {
                if (_transform != value)
                {
                    _transform = value;
                    RaisePropertyChanged("Transform");
                }
            }
        }

        public virtual string Description
        {
            get { return "Allows you to write your own functions."; }
        }

        public bool SetsTargetPath
        {
            // True only when a function is set and reports IsFunction; OnFunctionPropertyChanged
            // re-raises this when a non-dirtying function property changes.
            get { return CustomTransformFunction != null && CustomTransformFunction.IsFunction; }
        }

        public ITransformFunction CreateNew(Transform transform, HL7Path? targetPath)
        {
            return new CustomCodeFunction(transform);
        }

        public object Editor
        {
            get { return new CustomCodeEditor(this); }
        }

        public object PopupEditor
        {
            // Builds a full CustomCodeEditor just to pull its "PopupEditor" resource, then caches
            // it; a missing or non-FrameworkElement resource yields null and is looked up again on
            // the next read.
            get { return _popupEditor ?? (_popupEditor = ((FrameworkElement)Editor).Resources["PopupEditor"] as FrameworkElement); }
        }

        [DataMember]
        public string Source
        {
            get
            {
                return _source;
            }
            set
            {
                if (_source != value)
                {
                    _source = value;
                    RaisePropertyChanged("Source");
                }
            }
        }

        public virtual string Name
        {
            get { return "Custom Function"; }
        }

        public virtual object Icon
        {
            get
            {
                var image = new Image();
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Device;component/Images/CSharpFile.png", UriKind.RelativeOrAbsolute));
                return image;
            }
        }

        public string Type
        {
            get
            {
                return GetType().FullName;
            }
        }

        public object Evaluate(IMessageContext context, int segmentRepeat, int fieldRepeat)
        {
            var function = CustomTransformFunction;

            // The lock and argument caches are only reached once a function exists, so an unset
            // function fails before any cache is built.
            if (function == null)
                throw new Exception("No function set");

            lock (_lockObject)
            {
                if (_parameters == null)
                {
                    // Sorting by ParameterIndex makes array positions match the method signature
                    // handed to MethodInfo.Invoke.
                    _parameters = CustomTransformFunction.Parameters.OrderBy(p => p.ParameterIndex).ToList();
                }

                if (_parameterValues == null)
                {
                    _parameterValues = new object[_parameters.Count];

                    for (int i = 0; i < _parameters.Count; i++)
                    {
                        var parameter = _parameters[i];
                        var str = parameter.ParameterValue as string;
                        // String values go through MassageStringLiteral so quoted C# literals
                        // arrive unquoted; null or empty strings and non-string values are stored
                        // as they are.
                        _parameterValues[i] = !string.IsNullOrEmpty(str) ? MassageStringLiteral(str) : parameter.ParameterValue;
                    }
                }

                if (_invokationChain == null)
                {
                    _invokationChain = new List<Func<IMessageContext, int, int, object>>();

                    foreach (var parameter in _parameters)
                    {
                        var type = parameter.GetParameterType();

                        // Context parameters receive the live message context on each call.
                        if (type == typeof(IMessageContext))
                        {
                            _invokationChain.Add(delegate(IMessageContext ctx, int i, int j) { return ctx; });
                        }
                        else if (parameter.ParameterValue is Tracker<ParameterWrapper>)
                        {
                            // Array parameters rebuild their array on each call from the tracked
                            // wrappers, converting each value to the element type with
                            // Convert.ChangeType; the wrappers first inherit the parameter's
                            // Assembly.
                            _invokationChain.Add(delegate (IMessageContext ctx, int i, int j)
                            {
                                var wrappers = ((Tracker<ParameterWrapper>)parameter.ParameterValue);
                                wrappers.ForEach(p => p.Assembly = parameter.Assembly);

                                var elementType = type.GetElementType();
                                // The length counts only non-placeholder wrappers; a slot whose
                                // wrapper is a placeholder is skipped and keeps the element type's
                                // default value.
                                var array = Array.CreateInstance(elementType, wrappers.Count(p => !p.IsPlaceHolder));

                                for (int x = 0; x < array.Length; x++)
                                {
                                    if (wrappers[x].IsPlaceHolder)
                                        continue;

                                    var val = wrappers[x].ParameterValue;
                                    var str = val as string;

                                    if (str != null)
                                        val = MassageStringLiteral(str);

                                    array.SetValue(Convert.ChangeType(val, elementType), x);
                                }

                                return array;
                            });
                        }
                        else if (type == typeof(HL7Path) && parameter.ParameterValue != null)
                        {
                            _invokationChain.Add(delegate(IMessageContext ctx, int i, int j) 
                            {
                                // HL7Path is a value type, so unboxing yields a copy: a -1 repeat
                                // becomes the current segment or field repeat for this call only,
                                // and the stored path keeps -1. For example SegmentRepeat -1 with
                                // segmentRepeat 2 yields a path with SegmentRepeat 2.
                                var path = (HL7Path)parameter.ParameterValue;

                                if(path.SegmentRepeat == -1)
                                    path.SegmentRepeat = i;

                                if (path.Repeat == -1)
                                    path.Repeat = j;

                                return path;
                            });
                        }
                        else switch (parameter.IsOptional && parameter.ParameterValue == null)
                        {
                            case true:
                                // An optional parameter with no value gets Type.Missing, which
                                // MethodInfo.Invoke replaces with the parameter's declared
                                // default.
                                _invokationChain.Add(delegate (IMessageContext ctx, int i, int j)
                                {
                                    return System.Type.Missing;
                                });
                                break;
                            default:
                                // Null marks a constant argument already stored in
                                // _parameterValues.
                                _invokationChain.Add(null);
                                break;
                        }
                    }
                }

                // Refreshes only the dynamic slots; the same array is reused across calls and
                // mutated in place under the lock.
                for (int i = 0; i < _parameterValues.Length; i++)
                {
                    if (_invokationChain[i] == null)
                        continue;

                    _parameterValues[i] = _invokationChain[i](context, segmentRepeat, fieldRepeat);
                }

                if (CustomTransformFunction.MethodInfo == null)
                    throw new Exception(string.Format("No reflection data was found for method '{0}'. Has a valid method been selected, the function name changed, or the function removed?", CustomTransformFunction.DisplayName));

                var obj = CustomTransformFunction.MethodInfo.Invoke(Transform.Configuration.CustomClassInstance, _parameterValues);
                // Conditions return the method's raw result; other functions return its ToString
                // text, or null for a null result.
                return IsCondition ? obj : obj == null ? null : obj.ToString();
            }
        }

        /// <summary>
        /// Strips C# literal quoting from a parameter string. A verbatim form such as @"C:\x"
        /// returns C:\x with no further processing; a regular quoted form such as "a\tb" loses its
        /// quotes and the inner text goes through StringHelper.StringFromCSharpLiteral, as does
        /// unquoted text.
        /// </summary>
        private string MassageStringLiteral(string str)
        {
            str = str.Trim();

            if (str.StartsWith("@\"") && str.EndsWith("\""))
            {
                if (str.Length > 2)
                {
                    // Skips the leading @" and drops the closing quote: @"abcd" has length 7, so
                    // Substring(2, 4) gives abcd.
                    return str.Trim().Substring(2, str.Length - 3);
                }
            }
            else if (str.StartsWith("\"") && str.EndsWith("\""))
            {
                if (str.Length > 1)
                {
                    str = str.Substring(1, str.Length - 2);
                }
            }

            return StringHelper.StringFromCSharpLiteral(str);
        }

        public Exception ValidationError
        {
            get { return _validationError; }
            set
            {
                if (_validationError != value)
                {
                    _validationError = value;
                    RaisePropertyChanged("ValidationError");
                }
            }
        }

        [DataMember]
        public bool IsCondition
        {
            get { return _isCondition; }
            set
            {
                if (_isCondition != value)
                {
                    _isCondition = value;
                    RaisePropertyChanged("IsCondition");
                }
            }
        }

        #endregion

        /// <summary>
        /// Drops the cached function so the next read of CustomTransformFunction deserializes it
        /// again from Source.
        /// </summary>
        public void RecreateFunction()
        {
            _customFunction = null;
            RaisePropertyChanged("CustomTransformFunction");
        }

        public CustomTransformFunction CustomTransformFunction
        {
            get
            {
                // A null Source gives an empty function bound to the first custom function's
                // assembly, or to none if there are no custom functions; otherwise Source is
                // deserialized. The handler attached here is what writes later edits back to
                // Source.
                if (_customFunction == null)
                {
                    var assembly = Transform.Configuration.CustomFunctions.Any() ? Transform.Configuration.CustomFunctions.First().Assembly : null;

                    _customFunction = Source == null
                        ? new CustomTransformFunction(null, assembly)
                        : Serialization.Deserialize<CustomTransformFunction>(Source);
                    _customFunction.PropertyChanged += OnFunctionPropertyChanged;
                }

                return _customFunction;
            }
        }

        public ICommand SetFunctionCommand
        {
            get
            {
                // The command parameter is cast with as, so anything other than a
                // CustomTransformFunction reaches SetFunction as null and is ignored.
                return _setFunctionCommand ?? ( _setFunctionCommand = new RelayCommand(e => SetFunction(e as CustomTransformFunction), e => true) ); 
            }
        }

        public void SetFunction(CustomTransformFunction function)
        {
            if (function == null)
                return;

            // Copies into the existing instance instead of replacing it, so the
            // OnFunctionPropertyChanged subscription stays attached.
            CustomTransformFunction.UpdateFrom(function);

            RaisePropertyChanged(false, "CustomTransformFunction");
        }

        public void RefreshFunctions(Assembly assembly)
        {
            CustomTransformFunction.Assembly = assembly;
            // Clearing the view makes FunctionsView rebuild from the configuration on its next
            // read.
            _functionsView = null;
            RaisePropertyChanged(false, "FunctionsView");
        }

        private void OnFunctionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var args = e as EldetorPropertyChangedEventArgs;
            // Changes flagged as not dirtying the channel only refresh SetsTargetPath; every other
            // change falls through and persists the function.
            if (args != null && !args.MakesChannelDirty)
            {
                RaisePropertyChanged(false, "SetsTargetPath");
                return;
            }

            // After Source is rewritten the caches are dropped, unless Transform is null, so
            // Evaluate rebuilds parameters, values and delegates from the edited function.
            Source = Serialization.Serialize(_customFunction, false);

            if (Transform == null)
                return;

            lock (_lockObject)
            {
                _parameters = null;
                _parameterValues = null;
                _invokationChain = null;
            }
        }

        public ICollectionView FunctionsView
        {
            get
            {
                // Cached until RefreshFunctions clears it. Condition mode prefers
                // BooleanFunctionCategories and otherwise shows CustomFunctions filtered to
                // Boolean return types; other mode prefers FunctionCategories and otherwise shows
                // all CustomFunctions. Category lists sort by Category, plain lists by
                // DisplayName.
                if (_functionsView == null)
                {
                    if (IsCondition)
                    {
                        if (Transform.Configuration.BooleanFunctionCategories.Any())
                        {
                            _functionsView = new ListCollectionView(Transform.Configuration.BooleanFunctionCategories);
                            _functionsView.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
                        }
                        else
                        {
                            _functionsView = new ListCollectionView(Transform.Configuration.CustomFunctions);
                            _functionsView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
                            _functionsView.Filter = IsCondtionFunction;
                        }
                    }
                    else
                    {
                        if (Transform.Configuration.FunctionCategories.Any())
                        {
                            _functionsView = new ListCollectionView(Transform.Configuration.FunctionCategories);
                            _functionsView.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
                        }
                        else
                        {
                            _functionsView = new ListCollectionView(Transform.Configuration.CustomFunctions);
                            _functionsView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
                        }
                    }
                }

                return _functionsView;
            }
        }

        private static bool IsCondtionFunction(object e)
        {
            // Compares the return type by name, so only functions whose ReturnType is exactly
            // "Boolean" pass.
            return ((CustomTransformFunction) e).ReturnType == "Boolean";
        }
    }

    /// <summary>
    /// Binding converter built from two delegates: Convert casts the bound value to T and formats
    /// it, ConvertBack passes the value's ToString text to the parser. The targetType, parameter
    /// and culture arguments are ignored.
    /// </summary>
    public class NumToStringConverter<T> : IValueConverter
    {
        private readonly Func<T, string> _toString;
        private readonly Func<string, T> _toNum;

        public NumToStringConverter(Func<T, string> toString, Func<string, T> toNum)
        {
            _toString = toString;
            _toNum = toNum;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _toString((T) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _toNum(value.ToString());
        }
    }
}
