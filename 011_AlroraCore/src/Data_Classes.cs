using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Alrora.Core
{
    /// <summary>
    /// Only members marked DataMember are serialised, so NameWithNamespace is rebuilt from its
    /// parts after reading.
    /// </summary>
    [DataContract]
    public class ContextItem : NotifyBase
    {
        private bool _IsChecked;
        private string _Name;
        private string _Namespace;
        private SchemaItemType _ItemType;

        [DataMember]
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                // Setting the same value raises nothing, so bound check boxes see only real
                // changes.
                if (_IsChecked != value)
                {
                    _IsChecked = value;
                    this.RaisePropertyChanged("IsChecked");
                }
            }
        }

        [DataMember]
        public string Name
        {
            get { return _Name; }
            // Unlike IsChecked, this and the other plain properties raise no change notification.
            set { _Name = value; }
        }

        [DataMember]
        public string Namespace
        {
            get { return _Namespace; }
            set { _Namespace = value; }
        }

        [DataMember]
        public SchemaItemType ItemType
        {
            get { return _ItemType; }
            set { _ItemType = value; }
        }

        public string NameWithNamespace
        {
            get
            {
                // Namespace "Sales" and Name "Order" give "Sales.Order"; a null Namespace gives
                // ".Order".
                return Namespace + "." + Name;
            }
        }
    }

    [DataContract]
    public class ColumnItem : NotifyBase
    {
        private bool _IsChecked;
        private string _Name;
        private int _Position;
        private bool _IsNullable;
        private string _DataType;
        private int? _MaxLength;

        [DataMember]
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                if (_IsChecked != value)
                {
                    _IsChecked = value;
                    this.RaisePropertyChanged("IsChecked");
                }
            }
        }

        [DataMember]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        [DataMember]
        public int Position
        {
            get { return _Position; }
            set { _Position = value; }
        }

        [DataMember]
        public bool IsNullable
        {
            get { return _IsNullable; }
            set { _IsNullable = value; }
        }

        [DataMember]
        public string DataType
        {
            get { return _DataType; }
            set { _DataType = value; }
        }

        [DataMember]
        public int? MaxLength
        {
            get { return _MaxLength; }
            set { _MaxLength = value; }
        }
    }
}
