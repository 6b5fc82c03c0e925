/*
 * Holds one transform entry: an index, an enabled flag, a target HL7 path, a description and two
 * pluggable functions, one for the condition and one for the transform. Each function is persisted
 * only as a type name plus a serialized string. The live-object getters rebuild the function from
 * that pair on first read, give it a back-reference to this entry, and forward its change
 * notifications. SetConditionType, reached through ChangeConditionTypeCommand, swaps the condition
 * function and re-serializes it at once. SaveFunctions writes both live functions back to their
 * strings. SetConfiguration attaches the owning configuration and re-links custom code functions
 * to it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Alrora.Core;
using Alrora.Core.HL7;
using System.Runtime.Serialization;
using System.Windows.Input;

namespace Alrora.Device 
{
    [DataContract]
    public class Transform : NotifyBase
    {
        [DataMember]
        public int Index
        {
            get { return _Index; }
            set
            {
                // The equality check means assigning the current value raises no notification; the
                // other notifying properties below follow the same pattern.
                if (_Index != value)
                {
                    _Index = value;
                    RaisePropertyChanged("Index");
                }
            }
        }
        private int _Index;

        [DataMember]
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                if (_IsEnabled != value)
                {
                    _IsEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }
        private bool _IsEnabled;

        [DataMember]
        public HL7Path TargetPath
        {
            get { return _TargetPath; }
            set
            {
                if (_TargetPath != value)
                {
                    _TargetPath = value;
                    RaisePropertyChanged("TargetPath");
                }
            }
        }
        private HL7Path _TargetPath;

        [DataMember]
        public string ConditionFunctionType
        {
            get { return _ConditionFunctionType; }
            // This setter raises no notification. The value is read by Type.GetType, so it must
            // name a type that call can resolve, and it pairs with SerializedConditionFunction.
            set { _ConditionFunctionType = value; }
        }
        private string _ConditionFunctionType;

        [DataMember]
        public string SerializedConditionFunction
        {
            get { return _SerializedConditionFunction; }
            set { _SerializedConditionFunction = value; }
        }
        private string _SerializedConditionFunction;

        public ITransformFunction ConditionFunction
        {
            get
            {
                // The function is built lazily and cached. ConditionFunctionType must be set
                // before this is read, because Type.GetType throws on null. An unresolvable name
                // returns null and leaves the cache empty, so the next read tries again.
                if(_ConditionFunction == null)
                {
                    Type targetType = Type.GetType(this.ConditionFunctionType);

                    if (targetType == null)
                        return null;

                    this._ConditionFunction = (ITransformFunction)Alrora.Share.Serialization.Deserialize(targetType, this.SerializedConditionFunction);
                    // The back-reference is set on the deserialized object because only the
                    // serialized string was stored, and that string does not carry this entry.
                    this._ConditionFunction.Transform = this;

                    (this._ConditionFunction as NotifyBase).PropertyChanged += new PropertyChangedEventHandler(Function_PropertyChanged);
                }
                

                return this._ConditionFunction;
            }
            set
            {
                // Assigning here does not touch SerializedConditionFunction or
                // ConditionFunctionType; SetConditionType or SaveFunctions must update them.
                this._ConditionFunction = value;

                if (value != null)
                    (this._ConditionFunction as NotifyBase).PropertyChanged += new PropertyChangedEventHandler(Function_PropertyChanged);

                // Unlike the TransformFunction setter, this one raises a notification, so bindings
                // to the condition refresh when it is replaced.
                this.RaisePropertyChanged("ConditionFunction");
            }
        }
        private ITransformFunction _ConditionFunction;
        
        public ICommand ChangeConditionTypeCommand
        {
            get
            {
                // The command is enabled only for a non-null parameter that differs from the
                // current code. For example, with a MapTableFunction condition the current code is
                // "1", so parameter "1" is disabled and "0" is enabled.
                if (_ChangeConditionTypeCommand == null)
                    _ChangeConditionTypeCommand = new RelayCommand(new Action<object>(SetConditionType), new Predicate<object>(t => t != null && this.SelectedConditionType != (t.ToString())));

                return _ChangeConditionTypeCommand;
            }
        }
        private RelayCommand _ChangeConditionTypeCommand;

        /// <summary>
        /// Maps the current condition function to the command codes "0", "1" and "2". It returns an
        /// empty string when there is no function or it is of another type. Reading it may trigger
        /// the lazy deserialization in ConditionFunction.
        /// </summary>
        private string SelectedConditionType
        {
            get
            {
                if (this.ConditionFunction is HL7ExpressionFunction)
                    return "0";

                if (this.ConditionFunction is MapTableFunction)
                    return "1";

                if (this.ConditionFunction is CustomCodeFunction)
                    return "2";

                return string.Empty;
            }            
        }


        /// <summary>
        /// A null, blank or already-selected code changes nothing. Otherwise a fresh function is
        /// built for this entry. Map and custom code functions are flagged as conditions, and an
        /// expression starts with the default "ALWAYS".
        /// </summary>
        private void SetConditionType(object condType)
        {
            if (condType == null)
                return;

            string condTypeString = condType.ToString();

            if (string.IsNullOrWhiteSpace(condTypeString))
                return;

            if (this.SelectedConditionType == condTypeString)
                return;

            if (condTypeString == "0")// Expression
            {
                this.ConditionFunction = new HL7ExpressionFunction(this) { DefaultExpression = "ALWAYS" };
            }
            else if(condTypeString == "1")// Map
            {
                MapTableFunction mtf = new MapTableFunction(this);
                mtf.IsCondition = true;

                this.ConditionFunction = mtf;
            }
            else if (condTypeString == "2")  // Custom Code
            {
                CustomCodeFunction ccf = new CustomCodeFunction(this);
                ccf.IsCondition = true;

                this.ConditionFunction = ccf;
            }
            else
            {
                // Any other non-blank code, such as "3", throws; the stored fields are left as
                // they were.
                throw new Exception("Unknown condition type");
            }
            // ConditionFunction now returns the instance just assigned, because the cache is
            // non-null. The stored string and type name therefore match it without needing
            // SaveFunctions.
            this.SerializedConditionFunction = Alrora.Share.Serialization.Serialize(this.ConditionFunction, false);
            this.ConditionFunctionType = this.ConditionFunction.Type;
        }



        [DataMember]
        public string TransformFunctionType
        {
            get { return _TransformFunctionType; }
            set { _TransformFunctionType = value; }
        }
        private string _TransformFunctionType;

        [DataMember]
        public string SerializedTransformFunction
        {
            get { return _SerializedTransformFunction; }
            set { _SerializedTransformFunction = value; }
        }
        private string _SerializedTransformFunction;

        public ITransformFunction TransformFunction
        {
            get
            {
                if (_TransformFunction == null)
                {
                    // This follows the same lazy rebuild as ConditionFunction: a null type name
                    // throws, and an unresolvable one returns null without caching.
                    Type targetType = Type.GetType(this.TransformFunctionType);

                    if (targetType == null)
                        return null;

                    this._TransformFunction = (ITransformFunction)Alrora.Share.Serialization.Deserialize(targetType, this.SerializedTransformFunction);
                    this._TransformFunction.Transform = this;

                    (this._TransformFunction as NotifyBase).PropertyChanged += new PropertyChangedEventHandler(_TransformFunction_PropertyChanged);
                }
                
                return this._TransformFunction;
            }
            set 
            {
                // Unlike ConditionFunction, this setter raises no notification and, like it,
                // leaves the serialized fields unchanged.
                this._TransformFunction = value;

                if (value != null) 
                    (this._TransformFunction as NotifyBase).PropertyChanged += new PropertyChangedEventHandler(_TransformFunction_PropertyChanged);
            }
        }
        private ITransformFunction _TransformFunction;
        
        [DataMember]
        public string Description
        {
            get { return _Description; }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    RaisePropertyChanged("Description");
                }
            }
        }
        private string _Description;



        /// <summary>
        /// This is not a data member, so it is not serialized. Its notification uses the overload
        /// whose first argument is false.
        /// </summary>
        public Exception DesignValidationError
        {
            get { return _DesignValidationError; }
            set
            {
                if (_DesignValidationError != value)
                {
                    _DesignValidationError = value;
                    RaisePropertyChanged(false, "DesignValidationError");
                }
            }
        }
        private Exception _DesignValidationError;

        public Exception RunValidationError
        {
            get { return _RunValidationError; }
            set
            {
                if (_RunValidationError != value)
                {
                    _RunValidationError = value;
                    RaisePropertyChanged(false, "RunValidationError");
                }
            }
        }
        private Exception _RunValidationError;

        
        public bool IsSteppedInto
        {
            get { return _IsSteppedInto; }
            set 
            {
                if (_IsSteppedInto != value)
                {
                    _IsSteppedInto = value;
                    RaisePropertyChanged(false, "IsSteppedInto");
                }
            }
        }
        private bool _IsSteppedInto;


        /// <summary>
        /// This is not a data member. TransformBaseConfiguration assigns it when this entry is
        /// added to its Transforms collection.
        /// </summary>
        public TransformBaseConfiguration Configuration
        {
            get { return _Configuration; }
            set { _Configuration = value; }
        }
        private TransformBaseConfiguration _Configuration;

        /// <summary>
        /// For each function that is a CustomCodeFunction, the function is recreated and then
        /// matched by DisplayName against the first entry in config.CustomFunctions. If nothing
        /// matches, the recreated function is left without reflection data. The config must be
        /// non-null whenever either function is custom code, because its CustomFunctions is read.
        /// </summary>
        public void SetConfiguration(TransformBaseConfiguration config)
        {
            Configuration = config;

            if(TransformFunction is CustomCodeFunction)
            {
                CustomCodeFunction ccf = TransformFunction as CustomCodeFunction;

                ccf.RecreateFunction();

                CustomTransformFunction ctf = Configuration.CustomFunctions.FirstOrDefault(t => t.DisplayName == ccf.CustomTransformFunction.DisplayName);

                if(ctf != null)
                    ccf.CustomTransformFunction.SetReflectionData(ctf);
            }

            if (ConditionFunction is CustomCodeFunction)
            {
                CustomCodeFunction ccf = ConditionFunction as CustomCodeFunction;

                ccf.RecreateFunction();

                CustomTransformFunction ctf = Configuration.CustomFunctions.FirstOrDefault(t => t.DisplayName == ccf.CustomTransformFunction.DisplayName);

                if (ctf != null)
                    ccf.CustomTransformFunction.SetReflectionData(ctf);
            }
        }

        public void SaveFunctions()
        {
            // Both functions must be available, since their Type is read. The transform string is
            // held in a local and stored last, after both type names and the condition string.
            string serializedFunction = Alrora.Share.Serialization.Serialize(TransformFunction, false);
            TransformFunctionType = TransformFunction.Type;
            SerializedConditionFunction = Alrora.Share.Serialization.Serialize(ConditionFunction, false);
            ConditionFunctionType = ConditionFunction.Type;
            SerializedTransformFunction = serializedFunction;
        }

        /// <summary>
        /// Plain PropertyChangedEventArgs always pass through. EldetorPropertyChangedEventArgs pass
        /// only when MakesChannelDirty is set, and are re-raised under the same property name.
        /// </summary>
        void Function_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EldetorPropertyChangedEventArgs args = e as EldetorPropertyChangedEventArgs;

            if (args != null && !args.MakesChannelDirty)
                return;

            RaisePropertyChanged(e.PropertyName, true);
        }

        /// <summary>
        /// This applies the same filter as Function_PropertyChanged but is subscribed only to the
        /// transform function.
        /// </summary>
        void _TransformFunction_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EldetorPropertyChangedEventArgs args = e as EldetorPropertyChangedEventArgs;

            if (args != null && !args.MakesChannelDirty)
                return;

            RaisePropertyChanged(e.PropertyName, true);
        }
    }
}
