using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Alrora.Core;
using LumenWorks.Framework.IO.Csv;

namespace Alrora.Device.MessageReader
{
    /// <summary>
    /// One column of a delimited or fixed width record, in Sequence order; Width is used by the
    /// fixed width reader.
    /// </summary>
    [DataContract(IsReference = true)]
    public class DelimitedField : NotifyBase
    {
        private string _fieldName;
        private int _sequence;
        private int _width;

        [DataMember]
        public string FieldName
        {
            get { return _fieldName; }
            set { if (_fieldName != value) { _fieldName = value; RaisePropertyChanged("FieldName"); } }
        }

        [DataMember]
        public int Sequence
        {
            get { return _sequence; }
            set { if (_sequence != value) { _sequence = value; RaisePropertyChanged("Sequence"); } }
        }

        [DataMember]
        public int Width
        {
            get { return _width; }
            set { if (_width != value) { _width = value; RaisePropertyChanged("Width"); } }
        }
    }

    /// <summary>
    /// Record layout of the delimited and fixed width readers.
    /// </summary>
    [DataContract(IsReference = true)]
    public class DelimitedConfiguration : NotifyBase
    {
        private string _delimiter = ",";
        private char _quote = '"';
        private bool _firstRowIsHeader;
        private MissingFieldAction _missingFieldAction = MissingFieldAction.ReplaceByEmpty;
        private ValueTrimmingOptions _valueTrimmingOptions = ValueTrimmingOptions.UnquotedOnly;
        private ObservableCollection<DelimitedField> _fields;

        [DataMember]
        public ObservableCollection<DelimitedField> Fields
        {
            get { return _fields ?? (_fields = new ObservableCollection<DelimitedField>()); }
            set { _fields = value; RaisePropertyChanged("Fields"); }
        }

        [DataMember]
        public string Delimiter
        {
            get { return _delimiter; }
            set { if (_delimiter != value) { _delimiter = value; RaisePropertyChanged("Delimiter"); } }
        }

        [DataMember]
        public char Quote
        {
            get { return _quote; }
            set { if (_quote != value) { _quote = value; RaisePropertyChanged("Quote"); } }
        }

        /// <summary>The first row holds the column names and is not posted.</summary>
        [DataMember]
        public bool FirstRowIsHeader
        {
            get { return _firstRowIsHeader; }
            set { if (_firstRowIsHeader != value) { _firstRowIsHeader = value; RaisePropertyChanged("FirstRowIsHeader"); } }
        }

        [DataMember]
        public MissingFieldAction MissingFieldAction
        {
            get { return _missingFieldAction; }
            set { if (_missingFieldAction != value) { _missingFieldAction = value; RaisePropertyChanged("MissingFieldAction"); } }
        }

        [DataMember]
        public ValueTrimmingOptions ValueTrimmingOptions
        {
            get { return _valueTrimmingOptions; }
            set { if (_valueTrimmingOptions != value) { _valueTrimmingOptions = value; RaisePropertyChanged("ValueTrimmingOptions"); } }
        }
    }
}
