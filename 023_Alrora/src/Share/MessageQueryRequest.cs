/*
 * Carries the filter, sort and paging criteria for a message query as a data contract. Most
 * criteria are optional and mirror indexed fields of a stored message, such as queue type, message
 * type, patient, account, exam, correlation key and keywords.
 */
namespace Alrora.Share
{
    using System;
    using System.Runtime.Serialization;
    using core = Alrora.Core;
    using entity = Alrora.Queue.Entity;

    [DataContract]
    public class MessageQueryRequest : core.NotifyBase
    {
        #region Properties

        [DataMember]
        public Guid DeviceKey { get; set; }

        [DataMember]
        public Int64? MessageId { get; set; }

        [DataMember]
        public Int64? MessageDataId { get; set; }

        [DataMember]
        public Int32 Count { get; set; }

        [DataMember]
        public SortOrder SortOrder { get; set; }

        [DataMember]
        public DateTime? StartRange { get; set; }

        [DataMember]
        public DateTime? EndRange { get; set; }

        [DataMember]
        public core.QueueType? QueueType { get; set; }

        /// <summary>
        /// Derived and not serialized: the queue type filter is converted to its stored code
        /// through QueueTypeCode.Convert, and the result is null when no queue type is set.
        /// </summary>
        public string QueueTypeCode
        {
            get
            {
                return QueueType == null ? null : entity.QueueTypeCode.Convert(QueueType.Value);
            }
        }
        [DataMember]
        public String MessageIdentifier { get; set; }

        [DataMember]
        public String MessageType { get; set; }

        [DataMember]
        public Guid? CorrelationKey { get; set; }

        [DataMember]
        public String PatientId { get; set; }

        [DataMember]
        public String AccountNumber { get; set; }

        [DataMember]
        public String ExamId { get; set; }

        [DataMember]
        public String Keywords { get; set; }

        [DataMember]
        public String FreeText { get; set; }

        [DataMember]
        public QueryOptions QueryOptions { get; set; }

        [DataMember]
        public Int64? PagingId { get; set; }

        [DataMember]
        public DateTime? PagingDateTime { get; set; }

        #endregion
    }
}
