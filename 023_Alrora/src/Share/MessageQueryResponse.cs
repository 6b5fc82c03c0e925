/*
 * Returns a page of queue messages for a query, along with a total match count and a paging id and
 * time, all as serialized data members. Messages is created on first read, so callers can add to
 * it or enumerate it without a null check.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alrora.Queue.Entity;

namespace Alrora.Share
{
    [DataContract]
    public class MessageQueryResponse
    {
        private List<Message> m_Messages;

        [DataMember]
        public List<Message> Messages
        {
            // A deserialized instance does not run the constructor, so the field can start out
            // null; the getter creates an empty list then and keeps it for later reads.
            get { return m_Messages ?? (m_Messages = new List<Message>()); }
            set { m_Messages = value; }
        }

        [DataMember]
        public int TotalMatches { get; set; }
        
        [DataMember]
        public long PagingId { get; set; }
        [DataMember]
        public DateTime PagingDateTime { get; set; }
        public MessageQueryResponse()
        {
        }
    }
}
