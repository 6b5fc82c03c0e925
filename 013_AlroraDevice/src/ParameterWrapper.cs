using System;
using System.Reflection;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Device
{
    /// <summary>
    /// One parameter of a custom transform function: its declared type and the value the user gave
    /// it. The type is stored by assembly-qualified name and resolved against the function's
    /// compiled assembly.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ParameterWrapper : NotifyBase
    {
        private object _parameterValue;

        [DataMember]
        public int ParameterIndex { get; set; }

        [DataMember]
        public string ParameterName { get; set; }

        [DataMember]
        public string ParameterType { get; set; }

        [DataMember]
        public bool IsLastParameter { get; set; }

        [DataMember]
        public bool IsOptional { get; set; }

        /// <summary>An empty row kept for entering the next array element.</summary>
        [DataMember]
        public bool IsPlaceHolder { get; set; }

        [DataMember]
        public object ParameterValue
        {
            get { return _parameterValue; }
            set { _parameterValue = value; RaisePropertyChanged("ParameterValue"); }
        }

        /// <summary>The compiled custom code assembly the parameter type may come from.</summary>
        public Assembly Assembly { get; set; }

        public Type GetParameterType()
        {
            var type = Type.GetType(ParameterType, false);
            if (type == null && Assembly != null)
            {
                var name = ParameterType.Split(',')[0];
                type = Assembly.GetType(name, false);
            }
            return type ?? typeof(object);
        }

        /// <summary>The value a new parameter of the type starts with.</summary>
        public object GetDefaultValue(Type type)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return new Tracker<ParameterWrapper>();
            if (type.IsValueType) return Activator.CreateInstance(type);
            return null;
        }
    }
}
