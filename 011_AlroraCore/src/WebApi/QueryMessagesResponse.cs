using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Core.WebApi
{
	/// <summary>
	/// Response to a QueryMessages request
	/// </summary>
	[DataContract]
	public class QueryMessagesResponse
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="messages"></param>
		public QueryMessagesResponse( List<Message> messages )
		{
			// The list is stored by reference as given and may be null. Each message carries its
			// queue placement (queue type and id), correlation and source details, and the
			// patient, account and exam identifiers assigned outside this system. It also holds
			// the message and attachment sizes as 32-bit integers and its timestamps.
			// MessageDateTime is optional and decides which messages the channel processes first.
			// Setting Messages is private, so after construction only serialization can replace
			// the list.
			this.Messages = messages;
		}

		/// <summary>
		/// Matching messages
		/// </summary>
		[DataMember]
		public List<Message> Messages { get; private set;}

		/// <summary>
		/// Serializable message class for the WCF Data Contract
		/// </summary>
		public class Message
		{
			/// <summary>
			/// Message ID
			/// </summary>
			[DataMember]
			public long MessageId { get; set; }
			/// <summary>
			/// Device key
			/// </summary>
			[DataMember]
			public Guid DeviceKey { get; set; }
			/// <summary>
			/// MessageData ID
			/// </summary>
			[DataMember]
			public long MessageDataId { get; set; }
			/// <summary>
			/// Queue type
			/// </summary>
			[DataMember]
			public QueueType QueueType { get; set; }
			/// <summary>
			/// Correlation
			/// </summary>
			[DataMember]
			public Guid? CorrelationKey { get; set; }
			/// <summary>
			/// Source URI
			/// </summary>
			[DataMember]
			public string SourceUri { get; set; }
			/// <summary>
			/// Type of messages
			/// </summary>
			[DataMember]
			public string MessageType { get; set; }
			/// <summary>
			/// Message identityifer
			/// </summary>
			[DataMember]
			public string MessageIdentifier { get; set; }
			/// <summary>
			/// Necessary to let the channel know which messages to process first
			/// </summary>
			[DataMember]
			public DateTime? MessageDateTime { get; set; }
			/// <summary>
			/// Externally assigned patient ID
			/// </summary>
			[DataMember]
			public string PatientId { get; set; }
			/// <summary>
			/// Externally assigned account number
			/// </summary>
			[DataMember]
			public string AccountNumber { get; set; }
			/// <summary>
			/// Externally assigned exam ID
			/// </summary>
			[DataMember]
			public string ExamId { get; set; }
			/// <summary>
			/// Data keywords
			/// </summary>
			[DataMember]
			public string Keywords { get; set; }
			/// <summary>
			/// Size of message
			/// </summary>
			[DataMember]
			public int MessageSize { get; set; }
			/// <summary>
			/// SIze of attachment
			/// </summary>
			[DataMember]
			public int AttachmentSize { get; set; }
			/// <summary>
			/// Created date
			/// </summary>
			[DataMember]
			public DateTime CreatedDateTime { get; set; }
			/// <summary>
			/// Modifed date
			/// </summary>
			[DataMember]
			public DateTime ModifiedDateTime { get; set; }
		}
	}
}
