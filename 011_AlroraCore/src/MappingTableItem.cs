/*
 * Holds one mapping entry that pairs an input string with an output string, plus a description.
 * Each setter stores a new value and calls RaisePropertyChanged only when the value actually
 * differs. Only InValue, OutValue and Description are marked as DataMembers for serialization.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace Alrora.Core
{
    [DataContract]
    public class MappingTableItem : NotifyBase
    {
        private string inValue;
        private string outValue;
        private string description;

        [DataMember]
        public string InValue
        {
            get { return this.inValue; }
            set
            {
                // String != compares by value, so reassigning an equal string raises no
                // notification, while null and "" still count as different.
                if (this.inValue != value)
                {
                    this.inValue = value;
                    this.RaisePropertyChanged("InValue");
                }
            }
        }

        [DataMember]
        public string OutValue
        {
            get { return this.outValue; }
            set
            {
                if (this.outValue != value)
                {
                    this.outValue = value;
                    this.RaisePropertyChanged("OutValue");
                }
            }
        }

        [DataMember]
        public string Description
        {
            get { return this.description; }
            set
            {
                if (this.description != value)
                {
                    this.description = value;
                    this.RaisePropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// True if both InValue and OutValue are null or empty
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Description is ignored here, so an item holding only a description still reports
                // as empty.
                if (string.IsNullOrEmpty(this.InValue) &&
                    string.IsNullOrEmpty(this.OutValue))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Without a DataMember attribute this error text is left out of DataContract
        /// serialization.
        /// </summary>
        private string _validationError;
        public string ValidationError
        {
            get { return this._validationError; }
            set
            {
                if (this._validationError != value)
                {
                    this._validationError = value;
                    this.RaisePropertyChanged("ValidationError");
                }
            }
        }
    }
}
