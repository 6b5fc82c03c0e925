using System;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Device.HL7TransformDevice
{
    /// <summary>
    /// A named custom function of the HL7 Transform device; CustomClass is the compiled object
    /// that holds it (not saved).
    /// </summary>
    [DataContract(IsReference = true)]
    public class CustomFunction : NotifyBase
    {
        private Guid _functionKey;
        private string _name;
        private string _code;

        [DataMember]
        public Guid FunctionKey
        {
            get { return _functionKey; }
            set { if (_functionKey != value) { _functionKey = value; RaisePropertyChanged("FunctionKey"); } }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { if (_name != value) { _name = value; RaisePropertyChanged("Name"); } }
        }

        [DataMember]
        public string Code
        {
            get { return _code; }
            set { if (_code != value) { _code = value; RaisePropertyChanged("Code"); } }
        }

        public object CustomClass { get; set; }
    }
}
