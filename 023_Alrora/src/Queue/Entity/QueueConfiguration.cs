/*
 * Stores a named queue configuration as an opaque byte payload with creation and modification
 * times, a row-version byte array and an optional integer. Each setter compares the new value with
 * the stored one and raises PropertyChanged with the property's name only when they differ, so
 * listeners see genuine changes. All six properties are data members. The data contract keeps
 * references, so one instance shared in a graph is serialized once.
 */
using Alrora.Core;
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using Alrora.Share;

namespace Alrora.Queue.Entity
{
    [Serializable]
    [DataContract(IsReference = true)]
    public class QueueConfiguration : INotifyPropertyChanged
    {
        #region ConfigurationBytes
        /// <value>ConfigurationBytes</value>
        /// <returns>byte[]</returns>
                
        private byte[] _configurationBytes ;
        
        /// <summary>
        /// Compared by reference: a new array with identical content counts as a change, while
        /// edits made inside the current array do not.
        /// </summary>
        [DataMember]
        public byte[] ConfigurationBytes
        {
            get { return _configurationBytes; }
            set
            {
                if (value != _configurationBytes)
                {
                    _configurationBytes = value;
                    OnPropertyChanged("ConfigurationBytes");
                }
            }
        }
        #endregion ConfigurationBytes
        #region CreatedDateTime
        /// <value>CreatedDateTime</value>
        /// <returns>DateTime</returns>
                
        private DateTime _createdDateTime ;
        
        [DataMember]
        public DateTime CreatedDateTime
        {
            get { return _createdDateTime; }
            set
            {
                if (value != _createdDateTime)
                {
                    _createdDateTime = value;
                    OnPropertyChanged("CreatedDateTime");
                }
            }
        }
        #endregion CreatedDateTime
        #region ModifiedDateTime
        /// <value>ModifiedDateTime</value>
        /// <returns>DateTime</returns>
                
        private DateTime _modifiedDateTime ;
        
        /// <summary>
        /// No setter in this class touches this stamp, so it changes only when assigned directly.
        /// </summary>
        [DataMember]
        public DateTime ModifiedDateTime
        {
            get { return _modifiedDateTime; }
            set
            {
                if (value != _modifiedDateTime)
                {
                    _modifiedDateTime = value;
                    OnPropertyChanged("ModifiedDateTime");
                }
            }
        }
        #endregion ModifiedDateTime

        #region Name
        /// <value>Name</value>
        /// <returns>string</returns>
                
        private string _name ;
        
        /// <summary>
        /// String inequality compares characters, so assigning an equal string from another source
        /// raises no event; null and the empty string count as different.
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        #endregion Name
        #region Rowversion
        /// <value>Rowversion</value>
        /// <returns>Byte[]</returns>
                
        private byte[] _rowversion ;
        
        /// <summary>
        /// Held as a raw byte array and compared by reference, so assigning the same version again
        /// as a new array still raises a change notification.
        /// </summary>
        [DataMember]
        public byte[] Rowversion
        {
            get { return _rowversion; }
            set
            {
                if (value != _rowversion)
                {
                    _rowversion = value;
                    OnPropertyChanged("Rowversion");
                }
            }
        }
        #endregion Rowversion
        #region UserInt
        /// <value>UserInt</value>
        /// <returns>Int</returns>
                
        private Nullable<int> _userInt ;
        
        /// <summary>
        /// The lifted comparison treats two nulls as equal and null as different from 0, so
        /// changing 0 to null raises the event while null to null does not.
        /// </summary>
        [DataMember]
        public Nullable<int> UserInt
        {
            get { return _userInt; }
            set
            {
                if (value != _userInt)
                {
                    _userInt = value;
                    OnPropertyChanged("UserInt");
                }
            }
        }
        #endregion UserInt
        
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the delegate first keeps the null check and the call on the same subscriber list
        /// even if handlers are removed concurrently.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged   
    }
}
