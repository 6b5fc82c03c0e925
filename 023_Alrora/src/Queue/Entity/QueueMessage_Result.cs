/*
 * Carries one row of a message query result: nullable message and message-data identifiers and a
 * nullable creation time, each setter raising PropertyChanged only when the value differs. The
 * class declares no interfaces, so listeners attach to its public PropertyChanged event directly.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Alrora.Queue.Entity
{
    public class QueueMessage_Result
    {
        
        #region MessageId
        /// <value>MessageId</value>
        /// <returns>Long</returns>
                
        private Nullable<long> _messageId ;
        
        /// <summary>
        /// Nullable so a result row can carry no identifier; the comparison treats null to null as
        /// no change and null to any number as a change.
        /// </summary>
        [DataMember]
        public Nullable<long> MessageId
        {
            get { return _messageId; }
            set
            {
                if (value != _messageId)
                {
                    _messageId = value;
                    OnPropertyChanged("MessageId");
                }
            }
        }
        #endregion MessageId
        #region MessageDataId
        /// <value>MessageDataId</value>
        /// <returns>Long</returns>
                
        private Nullable<long> _messageDataId ;
        
        [DataMember]
        public Nullable<long> MessageDataId
        {
            get { return _messageDataId; }
            set
            {
                if (value != _messageDataId)
                {
                    _messageDataId = value;
                    OnPropertyChanged("MessageDataId");
                }
            }
        }
        #endregion MessageDataId
        #region CreatedDateTime
        /// <value>CreatedDateTime</value>
        /// <returns>DateTime</returns>
                
        private Nullable<DateTime> _createdDateTime ;
        
        /// <summary>
        /// Lifted DateTime comparison: two nulls are equal, and two values are equal only when
        /// their ticks match, so a time differing by one tick raises the event.
        /// </summary>
        [DataMember]
        public Nullable<DateTime> CreatedDateTime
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
        
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reads the event into a local once, so a concurrent unsubscribe cannot turn the delegate
        /// null between the check and the call.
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
