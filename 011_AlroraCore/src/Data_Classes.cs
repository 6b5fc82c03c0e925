/*
 * Holds two serializable, change-notifying records for a database schema: ContextItem for one
 * table, view or procedure, and ColumnItem for one of its columns. Both derive from NotifyBase,
 * and their DataMember properties are what a data contract serializer writes. NameWithNamespace,
 * Warning and TypeName carry no DataMember, so they are not serialized. Only the IsChecked setters
 * and Warning raise change notifications; the other setters just assign, so bindings are not told
 * of later changes to them.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Alrora.Core
{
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
                // The equality check skips the notification when the value is unchanged, so
                // setting the same checkbox state again fires no handlers.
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
                // Namespace "Model" and Name "Orders" give "Model.Orders"; string concatenation
                // treats a null part as empty, so a null Namespace gives ".Orders".
                return Namespace + "." + Name;
            }
        }

        private string _Warning;

        /// <summary>
        /// The store item's full name as the model generator gives it, e.g. "Model.Store.Orders".
        /// </summary>
        [DataMember]
        public string RawName { get; set; }

        [DataMember]
        public bool IsView { get; set; }

        [DataMember]
        public bool IsStoredProcedure { get; set; }

        [DataMember]
        public bool? IsComposable { get; set; }

        [DataMember]
        public EdmFunctionWrapper EdmFunction { get; set; }

        /// <summary>
        /// Warnings of the model generator about this item, one per line; empty, never null.
        /// </summary>
        public string Warning
        {
            // Null maps to empty on read, so a new item reports "" even though its field is null.
            get { return _Warning ?? string.Empty; }
            set
            {
                if (_Warning == value) return;
                _Warning = value;
                this.RaisePropertyChanged(false, "Warning");
            }
        }

        /// <summary>
        /// "Procedure", "View" or "Table".
        /// </summary>
        public string TypeName
        {
            get
            {
                // The procedure test runs first, so an item marked both as stored procedure and as
                // view reports "Procedure". Either the flag or the ItemType is enough: IsView
                // false with ItemType View gives "View", and neither gives "Table".
                if (IsStoredProcedure || ItemType == SchemaItemType.Func) return "Procedure";
                return IsView || ItemType == SchemaItemType.View ? "View" : "Table";
            }
        }
    }

    /// <summary>
    /// One column of a schema item, ordered by Position; only IsChecked notifies listeners.
    /// </summary>
    [DataContract]
    public class ColumnItem : NotifyBase
    {
        private bool _IsChecked;
        private string _Name;
        private int _Position;
        private bool _IsNullable;
        private string _DataType;
        /// <summary>
        /// Nullable, so an absent length stays distinct from a length of 0.
        /// </summary>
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
