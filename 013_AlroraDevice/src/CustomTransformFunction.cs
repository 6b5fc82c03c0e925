/*
 * Describes the public methods of a BaseCustomFunctions subclass as bindable entries with
 * parameter wrappers, categories, descriptions and WPF signature controls. GetFunctions reflects
 * over an instance's runtime type, drops accessors, object members, parameterless virtual
 * Start/Stop and attribute-excluded methods, and builds one wrapper per remaining method. The
 * constructor turns each reflected parameter into a ParameterWrapper holding a default value and
 * reads the category and description attributes. SetReflectionData and UpdateFrom bring an
 * existing wrapper in line with another one, matching parameters by name so values survive.
 * Setters raise change notifications, and any change to Parameters or its members is reported as a
 * "Parameters" change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using Alrora.Core;
using System.Reflection;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using Alrora.Share;
using System.Threading;

namespace Alrora.Device
{
    /// <summary>
    /// Only DisplayName and Parameters carry DataMember, so MethodInfo, ParameterInfo, Assembly and
    /// ReturnType are not serialized and have to be filled in again through SetReflectionData or
    /// UpdateFrom.
    /// </summary>
    [DataContract]
    public class CustomTransformFunction : NotifyBase
    {
        #region Constructor

        /// <summary>
        /// Assembly is assigned before the extract calls because ExtractFunctionMetaData copies it
        /// into each wrapper, and ParameterInfo must be set before that call. With a null info only
        /// Assembly is set and Parameters stays empty.
        /// </summary>
        public CustomTransformFunction(MethodInfo info, Assembly assembly)
        {
            Assembly = assembly;
            if (info != null)
            {
                MethodInfo = info;
                DisplayName = info.Name;
                ReturnType = info.ReturnType.Name;
                ParameterInfo = info.GetParameters().ToList();
                ExtractFunctionMetaData();
                ExtractCategoryMetaData();
                ExtractDescriptionMetaData();           
            }
        }

        #endregion

        #region GetFunctions

        public static List<CustomTransformFunction> GetFunctions(BaseCustomFunctions baseCustomFunctions,
            CancellationTokenSource cancellationToken)
        {
            // Null input and cancellation both yield null rather than an empty list, so callers
            // must check for null.
            if (baseCustomFunctions == null) return null;

            if(cancellationToken != null)
                if (cancellationToken.IsCancellationRequested) return null;

            List<CustomTransformFunction> functions = new List<CustomTransformFunction>();
            
            var info = baseCustomFunctions.GetType().GetMethods();
            
            // GetMethods returns public instance and static methods, inherited ones included. The
            // prefix checks also drop ordinary methods whose names begin with get_ or set_.
            foreach (var methodInfo in info.Where(m => !m.IsSpecialName && !m.Name.StartsWith("set_") && !m.Name.StartsWith("get_")))
            {
                // Cancellation is checked once per method; a partly built list is discarded and
                // null returned.
                if (cancellationToken != null && cancellationToken.IsCancellationRequested)
                {
                    return null;
                }
                if ((methodInfo.Name == "GetHashCode") || (methodInfo.Name == "ToString") || (methodInfo.Name == "Equals") || (methodInfo.Name == "GetType")) continue;
                // Start or Stop is skipped only when it is both virtual and parameterless, so an
                // overload taking arguments is still listed.
                if (((methodInfo.Name == "Start") || (methodInfo.Name == "Stop")) && (methodInfo.IsVirtual && (methodInfo.GetParameters().Length == 0))) continue;
                

                if(methodInfo.GetCustomAttributes<EventSubscriptionAttribute>().Any() || methodInfo.GetCustomAttribute<Core.HiddenAttribute>() != null) continue;
                // The assembly comes from the runtime type of the instance; CreateInstance later
                // uses it to create the object.
                functions.Add(new CustomTransformFunction(methodInfo, baseCustomFunctions.GetType().Assembly));

            }
           
            return functions;
        }


        #endregion 

        #region Private Methods


        private void ExtractFunctionMetaData()
        {
            // For (int a, string b), a gets index 0 with IsLastParameter false and b gets index 1
            // with IsLastParameter true; each ParameterValue starts from GetDefaultValue of the
            // parameter type.
            for(var i = 0; i < ParameterInfo.Count; i++)
            {
               var type = ParameterInfo[i].ParameterType;
                var wrapper = new ParameterWrapper
                {
                    ParameterIndex = i,
                    ParameterName = ParameterInfo[i].Name,
                    ParameterType = type.AssemblyQualifiedName,
                    IsLastParameter = i == ParameterInfo.Count -1,
                    Assembly = Assembly,
                    IsOptional =  ParameterInfo[i].IsOptional
                };
                wrapper.ParameterValue = wrapper.GetDefaultValue(type);
                Parameters.Add(wrapper);
            }
        }

        private void ExtractCategoryMetaData()
        {
            if(MethodInfo == null) return;

            // Categories from every FunctionCategory attribute are appended without removing
            // duplicates; this runs only from the constructor.
            foreach (var attribute in MethodInfo.GetCustomAttributes(typeof (FunctionCategoryAttribute)))
            {
                var atr = attribute as FunctionCategoryAttribute;
                if(atr == null) continue;
                Categories.AddRange(atr.Categories);
            }                      
        }

        private void ExtractDescriptionMetaData()
        {
            if (MethodInfo == null) return;

            // When several FunctionDescription attributes exist, the last one read wins.
            foreach (var attribute in MethodInfo.GetCustomAttributes(typeof (FunctionDescription)))
            {
                var atr = attribute as FunctionDescription;
                if (atr == null) continue;
                _description = atr.Description;
            }

            foreach (
                var attribute in MethodInfo.GetCustomAttributes(typeof (ParameterDescription)))
            {
                var atr = attribute as ParameterDescription;
                if (atr == null) continue;
                
                // The first description per parameter name is kept, so repeated calls from
                // UpdateFrom or FullSignatureControl add no duplicates, but a changed text for a
                // name already present is not picked up.
                if(ParameterDescriptions.All(param => param.Item1 != atr.ParamName))
                         ParameterDescriptions.Add(new Tuple<string, string>(atr.ParamName,atr.ParamDescription));       

            }

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Parameters are reconciled before ParameterInfo is replaced, because the reconcile step
        /// returns early while the current ParameterInfo is null. Assembly is assigned near the
        /// end, and its setter pushes the new assembly into every parameter wrapper.
        /// </summary>
        public void SetReflectionData(CustomTransformFunction function)
        {
            UpdateParameterInfoWithNewData(function.ParameterInfo);
            ParameterInfo = function.ParameterInfo;
            MethodInfo = function.MethodInfo;
            Assembly = function.Assembly;
            ReturnType = function.ReturnType;
        }

        private void UpdateParameterInfoWithNewData(List<ParameterInfo> parameterInfos)
        {
            if(ParameterInfo == null) return;
            var shouldRaiseUpdate = false;
            // The ToList snapshot allows Remove inside the loop; wrappers are matched to the new
            // parameters by name only.
            foreach (var existingParam in Parameters.ToList())
            {
                var item = existingParam;
                var match = parameterInfos.FirstOrDefault(p => p.Name == item.ParameterName);
                if (match == null)
                {
                    Parameters.Remove(item);
                    shouldRaiseUpdate = true;
                }
                else if (match.Position != item.ParameterIndex ||
                         match.ParameterType.AssemblyQualifiedName != item.ParameterType)
                {
                    // A moved or retyped parameter triggers the recompute even when the set of
                    // names is unchanged.
                    shouldRaiseUpdate = true;
                }

            }

            foreach (var param in parameterInfos)
            {
                var item = param;
                var match = Parameters.FirstOrDefault(p => p.ParameterName == item.Name);
                if (match == null)
                {
                    // New wrappers get no index, assembly or value here; the recompute loop below
                    // fills index, type, last flag and assembly, while ParameterValue stays unset.
                    Parameters.Add(new ParameterWrapper ( )
                    {
                        ParameterName = item.Name,
                        ParameterType = item.ParameterType.AssemblyQualifiedName,
                        IsOptional = item.IsOptional
                    });
                    shouldRaiseUpdate = true;
                }
                
            }

            // Indexes and types are recomputed only when the set of names, a position or a type
            // changed. With old (a, b) and new
            // (b, c), a is removed, c is added, then b gets index 0 and c gets index 1 with
            // IsLastParameter true.
            if (!shouldRaiseUpdate) return ;

            foreach (var param in Parameters)
            {
                var item = param;
                var match = parameterInfos.FirstOrDefault ( p => p.Name == item.ParameterName );
                if ( match != null )
                {
                    item.ParameterIndex = match.Position;
                    item.ParameterType = match.ParameterType.AssemblyQualifiedName;
                    item.IsLastParameter = match.Position == parameterInfos.Count - 1;
                    item.Assembly = Assembly;  
                }
            }

        }

        /// <summary>
        /// UpdateFrom copies the other function's parameters, then restores values from the old
        /// list by name. With old a=5 and new (a, b), a keeps 5 and b keeps the value copied from
        /// function.
        /// </summary>
        public void UpdateFrom ( CustomTransformFunction function )
        {
            DisplayName = function.DisplayName;
            ReturnType = function.ReturnType;
            ParameterInfo = function.ParameterInfo;
            MethodInfo = function.MethodInfo;
            var parameters = Parameters.ToList();
            Parameters.Clear();
            // The serialize and deserialize round trip gives this object its own wrapper instances
            // instead of sharing them with function.
            Parameters.AddRange ( Serialization.Deserialize<Tracker<ParameterWrapper>>( Serialization.Serialize(function.Parameters, false)));
            if ( parameters.Any() )
            {
                foreach ( var parameter in Parameters )
                {
                    var item = parameter;
                    var match = ( parameters.FirstOrDefault ( p => p.ParameterName == item.ParameterName ) );
                    if ( match != null )
                        parameter.ParameterValue = match.ParameterValue;
                }
            }

            Assembly = function.Assembly;

            // The Assembly setter pushes to parameters only when the reference changes, so this
            // explicit pass covers the case where it stayed the same.
            Parameters.ForEach(UpdateTransformFunctionParameter);

            ExtractDescriptionMetaData();
        }

        #endregion

        #region Properties

        [DataMember]
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    RaisePropertyChanged("DisplayName");
                    // The signature text includes the name, so bindings to SignatureControl are
                    // told to rebuild it.
                    RaisePropertyChanged(false, "SignatureControl");
                }
            }
        }

        [DataMember]
        public Tracker<ParameterWrapper> Parameters
        {
            get
            {
                // The collection is created lazily, and the handlers are attached once at
                // creation, so the getter never returns null.
                if (_parameters == null)
                {
                    _parameters = new Tracker<ParameterWrapper>();
                    _parameters.CollectionChanged += _parameters_CollectionChanged;
                    _parameters.MemberPropertyChanged += _parameters_MemberPropertyChanged;
                }
                return _parameters;
            }

        }


        public ICollectionView ParametersView
        {
            get
            {
                if (_parameterCollectionView == null)
                {
                    _parameterCollectionView = new ListCollectionView(Parameters);

                    var excludedType = typeof (IMessageContext).AssemblyQualifiedName;
                    // Parameters of type IMessageContext are hidden from the view by comparing
                    // assembly-qualified names; the view is built once over the Parameters
                    // collection.
                    _parameterCollectionView.Filter =
                        o => ((ParameterWrapper) o).ParameterType != (excludedType);
                }
                return _parameterCollectionView;
            }
        }


        public bool IsFunction
        {
            // ReturnType holds Type.Name, so a void method gives "Void"; null or empty also counts
            // as not a function.
            get { return !string.IsNullOrEmpty(ReturnType) && ReturnType != "Void"; }
        }


        public string ReturnType
        {
            get { return _returnType; }
            set
            {
                if (_returnType != value)
                {
                    _returnType = value;
                    RaisePropertyChanged(false, "ReturnType");
                    RaisePropertyChanged(false, "IsFunction");
                    RaisePropertyChanged(false, "SignatureControl");
                }
            }
        }

        public List<ParameterInfo> ParameterInfo
        {
            get { return _parameterInfo; }
            set
            {
                if (_parameterInfo != value)
                {
                    _parameterInfo = value;
                    RaisePropertyChanged(false, "ParameterInfo");
                    RaisePropertyChanged(false, "SignatureControl");
                }
            }
        }

        /// <summary>
        /// Produces text such as "Int32 Add(Int32 a, Int32 b)" from ParameterInfo rather than
        /// Parameters, so it follows the reflection data; type names are unqualified.
        /// </summary>
        private TextBlock CreateSignatureTextBlock ( )
        {
            var tb = new TextBlock ( ) { FontFamily = new FontFamily ( "Consolas" ) };
            tb.Inlines.Add ( new Run ( ReturnType + " " ) { Foreground = Brushes.Blue } );
            tb.Inlines.Add ( new Run ( DisplayName ) );
            tb.Inlines.Add ( new Run ( "(" ) );
            if ( ParameterInfo != null && ParameterInfo.Any ( ) )
            {
                for ( int i = 0 ; i < ParameterInfo.Count ( ) ; i++ )
                {
                    tb.Inlines.Add ( new Run ( ParameterInfo[ i ].ParameterType.Name + " " ) { Foreground = Brushes.Blue } );
                    tb.Inlines.Add ( new Run ( ParameterInfo[ i ].Name + ( i == ParameterInfo.Count - 1 ? "" : ", " ) ) );
                }
            }

            tb.Inlines.Add(new Run(")"));
            return tb;
        }

        public object SignatureControl
        {
            get
            {
                // A new TextBlock is built on every read, with the full signature attached as its
                // tooltip.
                var tb = CreateSignatureTextBlock();
                tb.ToolTip = FullSignatureControl;
                return tb;
            }
        }


        public object FullSignatureControl
        {
            get
            {
                var tb = CreateSignatureTextBlock();
                // Description is read lazily here when still blank, for instances whose reflection
                // data arrived after construction.
                if ( string.IsNullOrWhiteSpace ( Description ) )
                    ExtractDescriptionMetaData ( );
                if ( !string.IsNullOrEmpty ( Description ) )
                {
                    tb.Inlines.Add ( new LineBreak ( ) );
                    tb.Inlines.Add ( new LineBreak ( ) );
                    tb.Inlines.Add ( new Run ( Description ) );
                }
                // Each parameter description adds a line of the form "name: text".
                foreach ( var param in ParameterDescriptions )
                {
                    tb.Inlines.Add ( new LineBreak ( ) );
                    tb.Inlines.AddRange ( new Inline[ ]
                            {
                            new Run{Text= param.Item1, Foreground = Brushes.DarkGreen },
                            new Run(": "),
                            new Run (param.Item2)
                        } );
                }
                return tb;
            }
        }

        public Assembly Assembly
        {
            get { return _assembly; }
            set
            {
                // A change of assembly is copied into every parameter wrapper.
                if (!ReferenceEquals(_assembly, value))
                {
                    _assembly = value;
                    RaisePropertyChanged("Assembly");
                    if (Parameters != null)
                        Parameters.ForEach(UpdateTransformFunctionParameter);

                }

            }
        }


        public MethodInfo MethodInfo
        {
            get { return _methodInfo; }
            set
            {
                if (_methodInfo != value)
                {
                    _methodInfo = value;
                    RaisePropertyChanged(false, "MethodInfo");
                }
            }
        }

        public List<string> Categories
        {
            get { return _categories ?? (_categories = new List<string>()); }
        }

        public List<Tuple<string,string>> ParameterDescriptions
        {
            get { return _parameterDescriptions ?? (_parameterDescriptions = new List<Tuple<string, string>>()); }
        }

        public string Description
        {
            get { return _description; }
        }
        #endregion

        public BaseCustomFunctions CreateInstance()
        {
            // Creation is by a fixed full type name, so the result is null when the assembly has
            // no such type or it does not derive from BaseCustomFunctions.
            if (Assembly == null) throw new Exception("Assembly not found. Compilation may have failed.");
            return Assembly.CreateInstance ( "Alrora.Device.CustomFunctions" ) as BaseCustomFunctions;
        }

        #region Event Callbacks

        private void UpdateTransformFunctionParameter(ParameterWrapper parameter)
        {
            parameter.Assembly = Assembly;
        }

        /// <summary>
        /// Both collection changes and member property changes surface to bindings as a single
        /// "Parameters" change.
        /// </summary>
        private void _parameters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Parameters");
        }

        private void _parameters_MemberPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Parameters");
        }

        #endregion 


        #region Private Fields

        private string _displayName;
        private Tracker<ParameterWrapper> _parameters;
        private ICollectionView _parameterCollectionView;
        private string _returnType;
        private List<ParameterInfo> _parameterInfo;
        private Assembly _assembly;
        private MethodInfo _methodInfo;
        private List<string> _categories;
        private List<Tuple<string,string>> _parameterDescriptions;
        private string _description;

        #endregion
    }
}
