/*
 * Holds one message and its metadata in plain in-memory fields, as an implementation of the
 * message context interface. The constructor sets both the untouched original message and the
 * current Message, which callers may replace later. Events written through any WriteEvent overload
 * collect in one processing event collection, and Reset empties it. CommitAsync finishes at once,
 * and Reprocess only counts calls in Retries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alrora.Core.HL7;
using Alrora.Core.Interface;

namespace Alrora.Core
{
	public class TestMessageContext : IMessageContext
	{
		/// <summary>
		/// This is set once in the constructor and keeps the constructor argument even after
		/// Message is replaced, so GetOriginalMessage can be compared with later edits.
		/// </summary>
		private readonly object _originalMessage;
		private readonly Keywords _keywords = new Keywords();
		/// <summary>
		/// This is exposed through UserContext as a non-generic IDictionary. Adding a key that is
		/// not a string through that view throws ArgumentException.
		/// </summary>
		private readonly Dictionary<string, object> _userContext = new Dictionary<string, object>();
		private readonly ProcessingEventCollection _processingEvents = new ProcessingEventCollection();
		private long _messageId;
		private string _messageType;
		private DateTime? _messageDateTime;
		private DateTime? _createdDateTime;
		private string _messageIdentifier;
		private string _accountNumber;
		private string _patientId;
		private string _examId;
		private Guid? _correlationKey;
		private QueueType _queueType;
		private bool _currentDeviceModifiedMessage;
		private bool _stopProcessing;
		private object _message;
		
		/// <summary>
		/// The original and the current message start as the same reference. A null message is
		/// accepted: GetMessage then returns null and ToString returns an empty string.
		/// </summary>
		public TestMessageContext(object message)
		{
			_originalMessage = message;
			Message = message;
		}
		
		public long MessageId
		{
			get { return _messageId; }
			set { _messageId = value; }
		}

		public string MessageType
		{
			get { return _messageType; }
			set { _messageType = value; }
		}

		public DateTime? MessageDateTime
		{
			get { return _messageDateTime; }
			set { _messageDateTime = value; }
		}

		public DateTime? CreatedDateTime
		{
			get { return _createdDateTime; }
			set { _createdDateTime = value; }
		}

		public Keywords Keywords
		{
			get { return _keywords; }
		}

		public string MessageIdentifier
		{
			get { return _messageIdentifier; }
			set { _messageIdentifier = value; }
		}

		public string AccountNumber
		{
			get { return _accountNumber;}
			set { _accountNumber = value; }
		}

		public string PatientId
		{
			get { return _patientId; }
			set { _patientId = value; }
		}

		public string ExamId
		{
			get { return _examId; }
			set { _examId = value; }
		}

		public Guid? CorrelationKey
		{
			get { return _correlationKey; }
			set { _correlationKey = value; }
		}

		public QueueType QueueType
		{
			get { return _queueType; }
			set { _queueType = value; }
		}

		public bool CurrentDeviceModifiedMessage
		{
			get { return _currentDeviceModifiedMessage; }
			set { _currentDeviceModifiedMessage = value; }
		}

		public bool StopProcessing
		{
			get { return _stopProcessing; }
			set { _stopProcessing = value; }
		}

		public IDictionary UserContext
		{
			get { return _userContext; }
		}

		public ProcessingEventCollection ProcessingEvents
		{
			get { return _processingEvents; }
		}

		public object Message
		{
			get { return _message;}
			set { _message = value; }
		}

		/// <summary>
		/// Because this uses 'as', a message of another type, or no message at all, yields null
		/// instead of throwing.
		/// </summary>
		public T GetMessage<T>() where T : class
		{
			return Message as T;
		}

		public object GetOriginalMessage()
		{
			return _originalMessage;
		}

		private bool _messageWasModified;
		public bool MessageWasModified
		{
			get { return _messageWasModified; }
			set { _messageWasModified = value; }
		}

		/// <summary>
		/// Only the processing events are cleared. The message, the flags, Retries and UserContext
		/// keep their values.
		/// </summary>
		public void Reset()
		{
			_processingEvents.Clear();
		}

		/// <summary>
		/// Each call adds one to Retries, so two calls starting from zero leave Retries at 2. The
		/// waitTime value is not read, so no delay takes place.
		/// </summary>
		public void Reprocess(TimeSpan waitTime)
		{
			Retries++;
		}

		public int Retries
		{
			get { return _retries;}
			set { _retries = value; }
		}

		public void FilterMessage(bool markAsError, string message)
		{
		}

		/// <summary>
		/// Nothing is stored, so there is nothing to commit.
		/// </summary>
		public System.Threading.Tasks.Task CommitAsync()
		{
			return System.Threading.Tasks.Task.FromResult(true);
		}

		public bool DelayCommit { get; set; }

		/// <summary>
		/// All three overloads add to the same collection that ProcessingEvents exposes, so Reset
		/// removes whatever they wrote.
		/// </summary>
		public void WriteEvent(EventSeverity severity, string format, params object[] args)
		{
			_processingEvents.AddEvent(severity, format, args);
		}

		public void WriteEvent(EventSeverity severity, IPath path, string format, params object[] args)
		{
			_processingEvents.AddEvent(severity, path, format, args);
		}

		public void WriteEvent(EventSeverity severity, Exception ex)
		{
			_processingEvents.AddEvent(severity, ex);
		}

		private bool _clientMessageContext;
		public bool IsClientMessageContext
		{
			get { return _clientMessageContext; }
			set { _clientMessageContext = value; }
		}

		public IMessageAttachmentCollection Attachments
		{
			get { return _attachments;}
			private set { _attachments = value; }
		}

		public Uri SourceUri
		{
			get { return _sourceUri;}
			set { _sourceUri = value; }
		}

		private int _retries;
		private IMessageAttachmentCollection _attachments;
		private Uri _sourceUri;
			
		/// <summary>
		/// For an XmlDocument message this returns its OuterXml, for example "&lt;a/&gt;" for a
		/// document holding only that element. For any other message it returns that message's
		/// ToString. With no message it returns an empty string. The loop body returns on its first
		/// pass, so it never repeats.
		/// </summary>
		public override string ToString()
		{
			object message = Message;

			while (message != null)
			{
				var doc = Message as System.Xml.XmlDocument;
				if (doc != null)
				{
					return doc.OuterXml;
				}

				return Message.ToString();
			}

			return string.Empty;
		}
	}
}
