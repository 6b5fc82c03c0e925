using System;
using System.Linq;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Device.HL7TransformDevice
{
    /// <summary>
    /// A named lookup table shared by the table transformers of a device: In values map to Out
    /// values; EmptyInValue is used for an empty input and UnmatchedInValue ("No Change",
    /// "Empty" or a text) for an input that is not in the table.
    /// </summary>
    [DataContract(IsReference = true)]
    public class HL7TableMapping : NotifyBase
    {
        private Guid _key;
        private string _name;
        private string _description;
        private bool _isCaseSensitive;
        private string _emptyInValue = string.Empty;
        private string _unmatchedInValue = "No Change";
        private Tracker<HL7TableMappingItem> _mappings;
        private bool _hasValidationErrors;

        [DataMember]
        public Guid Key
        {
            get { return _key; }
            set { if (_key != value) { _key = value; RaisePropertyChanged("Key"); } }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { if (_name != value) { _name = value; RaisePropertyChanged("Name"); } }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set { if (_description != value) { _description = value; RaisePropertyChanged("Description"); } }
        }

        [DataMember]
        public bool IsCaseSensitive
        {
            get { return _isCaseSensitive; }
            set { if (_isCaseSensitive != value) { _isCaseSensitive = value; RaisePropertyChanged("IsCaseSensitive"); } }
        }

        [DataMember]
        public string EmptyInValue
        {
            get { return _emptyInValue; }
            set { if (_emptyInValue != value) { _emptyInValue = value; RaisePropertyChanged("EmptyInValue"); } }
        }

        [DataMember]
        public string UnmatchedInValue
        {
            get { return _unmatchedInValue; }
            set { if (_unmatchedInValue != value) { _unmatchedInValue = value; RaisePropertyChanged("UnmatchedInValue"); } }
        }

        [DataMember]
        public Tracker<HL7TableMappingItem> Mappings
        {
            get { return _mappings; }
            set
            {
                _mappings = value;
                if (_mappings != null)
                {
                    _mappings.MemberPropertyChanged += (s, e) => { ValidateMappings(); RaisePropertyChanged(e.PropertyName, true); };
                    _mappings.CollectionChanged += (s, e) => { ValidateMappings(); RaisePropertyChanged("Mappings"); };
                }
                RaisePropertyChanged("Mappings");
            }
        }

        /// <summary>True while a row has no In value or repeats another row's In value.</summary>
        public bool HasValidationErrors
        {
            get { return _hasValidationErrors; }
            private set { if (_hasValidationErrors != value) { _hasValidationErrors = value; RaisePropertyChanged("HasValidationErrors", true, false); } }
        }

        public void ValidateMappings()
        {
            if (Mappings == null) { HasValidationErrors = false; return; }
            var comparer = IsCaseSensitive ? StringComparer.Ordinal : StringComparer.InvariantCultureIgnoreCase;
            var rows = Mappings.Where(m => !m.IsEmpty).ToList();
            HasValidationErrors = rows.Any(m => string.IsNullOrEmpty(m.InValue))
                || rows.GroupBy(m => m.InValue ?? string.Empty, comparer).Any(g => g.Count() > 1);
        }

        /// <summary>Adds an empty row for the user to fill in.</summary>
        public void InsertBlankRecord()
        {
            if (Mappings == null) Mappings = new Tracker<HL7TableMappingItem>();
            Mappings.Add(new HL7TableMappingItem());
        }

        public void OrderMappings()
        {
            if (Mappings == null) return;
            var ordered = Mappings.OrderBy(m => m.IsEmpty).ThenBy(m => m.InValue, StringComparer.InvariantCultureIgnoreCase).ToList();
            Mappings.Clear();
            ordered.ForEach(Mappings.Add);
        }

        /// <summary>Tells listeners that the rows changed, so the channel is saved.</summary>
        public void MakeMappingsDirty()
        {
            RaisePropertyChanged("Mappings", true, true);
        }
    }

    /// <summary>One row of a table mapping.</summary>
    [DataContract(IsReference = true)]
    public class HL7TableMappingItem : NotifyBase
    {
        private string _inValue;
        private string _outValue;
        private string _description;

        [DataMember]
        public string InValue
        {
            get { return _inValue; }
            set { if (_inValue != value) { _inValue = value; RaisePropertyChanged("InValue"); } }
        }

        [DataMember]
        public string OutValue
        {
            get { return _outValue; }
            set { if (_outValue != value) { _outValue = value; RaisePropertyChanged("OutValue"); } }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set { if (_description != value) { _description = value; RaisePropertyChanged("Description"); } }
        }

        /// <summary>The In value as a quoted expression literal.</summary>
        public string InValueForExpression
        {
            get { return "'" + (InValue ?? string.Empty).Replace("'", "''") + "'"; }
        }

        /// <summary>The In value as the table editor sorts it (empty rows last).</summary>
        public string InValueForSort
        {
            get { return IsEmpty ? "\uffff" : InValue ?? string.Empty; }
        }

        public string OutValueForSort
        {
            get { return IsEmpty ? "\uffff" : OutValue ?? string.Empty; }
        }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(InValue) && string.IsNullOrEmpty(OutValue) && string.IsNullOrEmpty(Description); }
        }
    }
}
