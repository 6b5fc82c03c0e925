/*
 * Describes a message query for one device as a serializable request. The device key is fixed at
 * construction. The other members are optional settings: a result count, message and correlation
 * identifiers, a time range, a queue type, a paging id and a sort direction. Each property only
 * reads or writes its backing field, with no validation.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Core.WebApi
{
    [DataContract()]
    public class QueryMessagesRequest
    {
        /// <summary>
        /// Ten is only the starting value; the setter accepts any int, including zero or negative
        /// values.
        /// </summary>
        private int _top = 10;
        private Guid _deviceKey;
        private long? _messageId = null;
        private long? _messageDataId = null;
        private Guid? _correlationKey = null;
        /// <summary>
        /// Both range bounds stay at DateTime.MinValue until a caller sets them.
        /// </summary>
        private DateTime _startRange = default(DateTime);
        private DateTime _endRange = default(DateTime);
        private QueueType? _queueType;
        private long? _pagingId = null;
        private bool _ascendingSort;

        /// <summary>
        /// The device key can only be given here because its setter is private; it is not checked,
        /// so Guid.Empty is accepted.
        /// </summary>
        public QueryMessagesRequest(Guid deviceKey)
        {
            this.DeviceKey = deviceKey;
        }
        
        [DataMember()]
        public int Top
        {
            get { return _top; }
            set { _top = value; }
        }
        [DataMember()]
        public Guid DeviceKey
        {
            get { return _deviceKey; }
            private set { _deviceKey = value; }
        }
        [DataMember()]
        public long? MessageId
        {
            get { return _messageId; }
            set { _messageId = value; }
        }

        [DataMember()]
        public long? MessageDataId
        {
            get { return _messageDataId; }
            set { _messageDataId = value; }
        }

        [DataMember()]
        public Guid? CorrelationKey
        {
            get { return _correlationKey; }
            set { _correlationKey = value; }
        }

        [DataMember()]
        public DateTime StartRange
        {
            get { return _startRange; }
            set { _startRange = value; }
        }

        [DataMember()]
        public DateTime EndRange
        {
            get { return _endRange; }
            set { _endRange = value; }
        }

        [DataMember()]
        public QueueType? QueueType
        {
            get { return _queueType; }
            set { _queueType = value; }
        }

        [DataMember()]
        public long? PagingId
        {
            get { return _pagingId; }
            set { _pagingId = value; }
        }

        [DataMember()]
        public bool AscendingSort
        {
            get { return _ascendingSort; }
            set { _ascendingSort = value; }
        }
    }
}
