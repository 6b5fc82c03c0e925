/*
 * Holds one message as it moves through a chain of devices: the payload object, a persisted
 * Message entity, indexed fields such as patient, account and exam identifiers, keywords, and a
 * per-device history of processing events. The payload comes either from a constructor or from the
 * entity's stored serialized data, which the Message getter deserializes lazily through the
 * channel's message factory. SaveMessageTo serializes the payload back into an entity.
 * UpdateMessageContextFromEntity and UpdateMessageEntityFromContext copy the indexed fields
 * between context and entity, and PopulateKeywordsFrom fills them from an HL7 payload.
 * AddProcessingResult chooses the history entry that WriteEvent, FilterMessage, Reset and
 * ProcessingEvents act on, and both constructors create the first entry.
 */
namespace Alrora.Share
{
    using System;
    using System.Threading.Tasks;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Xml;
    using Alrora.Core;
    using Alrora.Core.HL7;
    using Alrora.Core.Interface;
    using Alrora.Queue.Entity;

    public class MessageContext : IMessageContext
    {
        #region Private Members

        private Core.Keywords _Keywords;
        private Object _Message;
        /// <summary>
        /// Payload as first received or first deserialized. It starts as the same reference as
        /// _Message, and later assignments to Message leave it unchanged, so OriginalMessage keeps
        /// returning it.
        /// </summary>
        private Object _orgMessage;
        private HybridDictionary _UserContext;
        private readonly Message _entity;
        private readonly IMessageChannel _channel;
        /// <summary>
        /// One entry per device, in the order AddProcessingResult created them; the newest entry is
        /// also held in _DeviceHistory.
        /// </summary>
        private readonly List<DeviceHistory> _history = new List<DeviceHistory>();
        private String _messageType;
        private DateTime? _messageDateTime;
        private DateTime? _createDateTime;
        private string _messageIdentifier;
        private string _accountNumber;
        private string _patientId;
        private string _examId;
        private Guid? _CorrelationKey;
        private Uri _SourceUri;
        private QueueType _QueueType;
        private DeviceHistory _DeviceHistory;
        private bool _MessageWasModifed;
        private bool _StopProcessing;
        private bool _Canceled;
        private bool _IsClientMessageContext = false;
        private Func<Task> _CommitTask;
        private bool _DelayCommit;
        private bool _LastDeviceReached;
        #endregion

        #region Ctor

        public MessageContext(IMessageChannel channel, Message messageEntity)
        {
            // A null channel is replaced with a new MessageChannel, so the MessageFactory calls in
            // Message, GetMessage and SaveMessageTo always have a channel to call.
            _channel = channel ?? new MessageChannel();
            _entity = messageEntity;
            // Creates the initial history entry with an empty device key, so DeviceHistory is set
            // before any event is written; the first real device key claims this entry instead of
            // adding another.
            AddProcessingResult(Guid.Empty);
            // Only the indexed fields are copied here; the payload is deserialized later, on first
            // access to Message.
            UpdateMessageContextFromEntity(messageEntity);
        }

        public MessageContext(IMessageChannel channel, Object message, bool parseKeywords = true)
        {
            _channel = channel ?? new MessageChannel();
            _entity = new Message();

            // Assigning through the property extracts HL7 keywords, while writing the field
            // directly skips that extraction.
            if (parseKeywords)
            {
                this.Message = message;
            }
            else
            {
                _Message = message;
            }

            _orgMessage = message;

            AddProcessingResult(Guid.Empty);
        }

        #endregion

        #region Serialization

        public override String ToString()
        {
            if (Message == null) return String.Empty;

            // An XmlDocument is returned as its markup.
            var x = Message as XmlDocument;
            if (x != null)
            {
                return x.OuterXml;
            }

            var returnValue = Message.ToString();
            // A ToString result equal to the type's full name means Object's default was not
            // overridden, so the payload is serialized instead. For example, an object of type
            // Foo.Bar with no override yields "Foo.Bar" and is serialized.
            return returnValue == Message.GetType().FullName ? Serialization.Serialize(Message, true) : returnValue;
        }

        #endregion

        #region Properiies

        public Int64 MessageId
        {
            get
            {
                return MessageEntity == null ? 0 : MessageEntity.MessageId;
            }
        }

        public String MessageType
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
            get { return _createDateTime; }
            set { _createDateTime = value; }
        }
        public Keywords Keywords
        {
            // Created on first access; HasKeywords tests the field directly so that checking does
            // not create a collection.
            get { return _Keywords ?? (_Keywords = new Keywords()); }
        }

        public string MessageIdentifier
        {
            get { return _messageIdentifier; }
            set { _messageIdentifier = value; }
        }

        public string AccountNumber
        {
            get { return _accountNumber; }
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
            get { return _CorrelationKey; }
            set { _CorrelationKey = value; }
        }

        public Uri SourceUri
        {
            get { return _SourceUri; }
            set { _SourceUri = value; }
        }

        public QueueType QueueType
        {
            get { return _QueueType; }
            internal set { _QueueType = value; }
        }


        public IMessageChannel MessageChannel
        {
            get { return _channel; }
        }

        /// <summary>
        /// Reads and writes the flag on the current device's history entry, so a new entry from
        /// AddProcessingResult carries its own flag rather than the previous device's.
        /// </summary>
        public bool CurrentDeviceModifiedMessage
        {
            get
            {
                return DeviceHistory.DeviceModifiedMessage;
            }
            set
            {
                DeviceHistory.DeviceModifiedMessage = value;
            }
        }

        public ProcessingEventCollection ProcessingEvents
        {
            get { return this.DeviceHistory.Events; }
        }

        public DeviceHistory DeviceHistory
        {
            get { return _DeviceHistory; }
            private set { _DeviceHistory = value; }
        }

        public List<DeviceHistory> ExecutionHistory
        {
            get { return _history; }
        }

        public bool HasKeywords
        {
            get { return _Keywords != null; }
        }

        /// <summary>
        /// Looks across every device entry, unlike LastErrorEvent.
        /// </summary>
        public Boolean HasErrors
        {
            get { return _history.Any(a => a != null && a.Events.HasErrors); }
        }

        public String LastError
        {
            get
            {
                var errorEvent = LastErrorEvent;
                return errorEvent == null ? null : errorEvent.ToString();
            }
        }

        /// <summary>
        /// Only the newest history entry is inspected. With two entries where only the first has an
        /// error, HasErrors is true but this is null.
        /// </summary>
        public ProcessingEvent LastErrorEvent
        {
            get
            {
                if (_history == null) return null;
                var lastIndex = _history.Count - 1;
                if (lastIndex < 0) return null;
                var d = _history[lastIndex];
                return d == null ? null : d.Events.FirstError;
            }
        }

        public IDictionary UserContext
        {
            get
            {
                // exception to the rule to not initialize
                return _UserContext ?? (_UserContext = new HybridDictionary(true));
            }
        }

        public Object OriginalMessage
        {
            get
            {
                return _orgMessage ?? Message;
            }
        }

        public Object Message
        {
            get
            {
                
                // When no payload is cached, the stored data is deserialized using the plugin type
                // name recorded on the entity, and the result becomes both the current and the
                // original payload. With no data bytes, null is returned and nothing is cached, so
                // a later call tries again.
                if (_Message == null)
                {
                    if (MessageEntity.MessageDataBytes == null)
                    {
                        return null;
                    }

                    _orgMessage = _Message = MessageChannel.MessageFactory.Deserialize(
                        MessageEntity.MessagePluginFullName,
                        MessageEntity.OriginalSerializedMessage);
                }

                return _Message;
            }
            set
            {
                // Once a payload exists it can be replaced but not cleared. Keywords are extracted
                // only while the keyword collection is empty, so keywords that came from the
                // entity or an earlier payload are kept when the payload is replaced.
                if (_Message != null && value == null)
                    throw new ArgumentException(@"Updating payload to null is not allowed. Create a new MessageContext instead.");
                _Message = value;
                if (_Keywords == null || _Keywords.Count == 0)
                {
                    if (_Message != null) PopulateKeywordsFrom(_Message);
                }
            }
        }

        public T GetMessage<T>() where T : class
        {
            var type = typeof(T);
            // Deserializes again from the stored data when the cached payload is not a T,
            // replacing the cached payload and discarding unsaved changes to it.
            if (_Message == null || !(_Message is T))
            {
                _Message = MessageChannel.MessageFactory.Deserialize(type, MessageEntity.OriginalSerializedMessage);
            }
            return _Message as T;
        }

        public void SaveMessage(DataFormatType compressionType = DataFormatType.Uncompressed)
        {
            SaveMessageTo(MessageEntity, compressionType);
        }

        public void SaveMessageTo(Message message, DataFormatType compressionType = DataFormatType.Uncompressed)
        {
            // Returns without writing when the entity is null or already holds data bytes, so this
            // method writes an entity's payload only once and does not save later edits into it.
            if (message == null || message.MessageDataBytes != null)
            {
                return;
            }
            // The factory receives the type by ref and may change it; the resulting type's full
            // name is stored so the Message getter deserializes with the same plugin.
            Type messageType = Message.GetType();
            message.OriginalSerializedMessage = MessageChannel.MessageFactory.Serialize(Message, ref messageType);

            Compression.Compress(message, message.OriginalSerializedMessage, compressionType);

            message.MessagePluginFullName = messageType.FullName;
        }

        public Object GetOriginalMessage()
        {
            // Builds a new object from the stored data on each call instead of returning the
            // cached payload, so edits made through Message do not show here. Returns null when
            // the entity holds no data.
            if (MessageEntity.MessageData == null || MessageEntity.MessageDataBytes == null)
            {
                return null;
            }

            return MessageChannel.MessageFactory.Deserialize(
                MessageEntity.MessagePluginFullName,
                MessageEntity.OriginalSerializedMessage);
        }

        public Boolean MessageWasModified
        {
            get { return this._MessageWasModifed; }
            set { this._MessageWasModifed = value; }
        }

        public Message MessageEntity
        {
            get { return _entity; }
        }

        /// <summary>
        /// Copies the indexed fields from the entity into the context. Keywords and SourceUri are
        /// applied only when non-empty, so existing values survive a blank entity.
        /// </summary>
        public void UpdateMessageContextFromEntity(Message entity)
        {
            this.CorrelationKey = entity.CorrelationKey;
            MessageDateTime = entity.MessageDateTime;
            CreatedDateTime = entity.CreatedDateTime;
            MessageIdentifier = entity.MessageIdentifier;
            MessageType = entity.MessageType;
            PatientId = entity.PatientId;
            AccountNumber = entity.AccountNumber;
            ExamId = entity.ExamId;

            if (!String.IsNullOrEmpty(entity.Keywords))
                Keywords.Set(entity.Keywords);
            if (!String.IsNullOrEmpty(entity.SourceUri))
            {
                // A SourceUri that fails to parse is ignored, and the previous value stays.
                try { SourceUri = new Uri(entity.SourceUri, UriKind.RelativeOrAbsolute); }
                catch { }
            }
        }

        /// <summary>
        /// Reverse of UpdateMessageContextFromEntity, except that CorrelationKey and
        /// CreatedDateTime are not written and the entity's SourceUri is left as it was when the
        /// context has none.
        /// </summary>
        public void UpdateMessageEntityFromContext(Message entity)
        {
            if (entity == null) return;
            entity.MessageDateTime = MessageDateTime;
            entity.MessageIdentifier = MessageIdentifier;
            entity.MessageType = MessageType;
            entity.PatientId = PatientId;
            entity.AccountNumber = AccountNumber;
            entity.ExamId = ExamId;
            // The entity's Keywords becomes null when no keyword collection was ever created.
            entity.Keywords = HasKeywords ? Keywords.Get("|") : null;

            if (SourceUri != null)
                entity.SourceUri = SourceUri.ToString();
        }

        /// <summary>
        /// Reuses the current entry when it has no device yet or already belongs to deviceKey;
        /// otherwise appends a new Processed entry stamped with UTC time. Example: after
        /// construction there is one entry with an empty key. AddProcessingResult(A) assigns A to
        /// it (count 1), a repeat call with A returns the same entry, and AddProcessingResult(B)
        /// appends a second entry (count 2) that becomes DeviceHistory.
        /// </summary>
        public DeviceHistory AddProcessingResult(Guid deviceKey)
        {
            if (DeviceHistory != null)
            {
                if (DeviceHistory.DeviceKey == Guid.Empty || DeviceHistory.DeviceKey == deviceKey)
                {
                    DeviceHistory.DeviceKey = deviceKey;
                    return DeviceHistory;
                }
            }

            var pr = new DeviceHistory
            {
                DeviceKey = deviceKey,
                DateTime = DateTime.UtcNow,
                Status = QueueType.Processed,
            };
            DeviceHistory = pr;
            _history.Add(DeviceHistory);
            return DeviceHistory;
        }

        public void Reset()
        {
            // Clears only the current device's events; earlier entries keep theirs, so HasErrors
            // can still be true afterwards.
            DeviceHistory.Events.Clear();
        }

        public bool StopProcessing
        {
            get { return this._StopProcessing; }
            set { this._StopProcessing = value; }
        }

        public bool Canceled
        {
            get { return this._Canceled; }
            set { this._Canceled = value; }
        }

        public void FilterMessage(bool markAsError, string message)
        {
            // The error case sets QueueType to Error and logs at Error severity; otherwise it sets
            // Filtered and logs a Warning. For a client context no event is written, but QueueType
            // and StopProcessing are still set.
            QueueType = markAsError ? QueueType.Error : QueueType.Filtered;
            WriteEvent(markAsError ? EventSeverity.Error : EventSeverity.Warning, message);
            StopProcessing = true;
        }

        public void WriteEvent(EventSeverity severity, String message)
        {
            // Client contexts record nothing through this overload or the formatted one; the path
            // and exception overloads below write regardless.
            if (IsClientMessageContext) return;
            DeviceHistory.Events.AddEvent(severity, null, message, null);
        }

        public void WriteEvent(EventSeverity severity, String format, params Object[] args)
        {
            if (IsClientMessageContext) return;
            DeviceHistory.Events.AddEvent(severity, null, format, args);
        }

        public void WriteEvent(EventSeverity severity, Alrora.Core.HL7.IPath path, String format, params Object[] args)
        {
            DeviceHistory.Events.AddEvent(severity, path, format, args);
        }

        public void WriteEvent(EventSeverity severity, Exception ex)
        {
            DeviceHistory.Events.AddEvent(severity, ex);
        }
        public IMessageAttachmentCollection Attachments
        {
            get { return _entity.Attachments; }
        }

        #endregion

        /// <summary>
        /// Builds a context without cloning the payload and returns only its populated entity.
        /// </summary>
        public static Message CreateFrom(MessageChannel channel, Object message)
        {
            var ctx = CreateFrom(channel, message, false);

            return ctx.MessageEntity;
        }

        public static MessageContext CreateFrom(MessageChannel channel, Object message, bool cloneMessage)
        {
            // Cloning uses ICloneable when available and otherwise round-trips through
            // serialization, so the context holds a different instance from the caller's object.
            if (cloneMessage)
            {
                var canClone = message as ICloneable;
                message = canClone != null ? canClone.Clone() : Serialization.Deserialize(message.GetType(), Serialization.Serialize(message, false));
            }

            // The constructor extracts HL7 keywords, those fields are copied onto the new entity,
            // and SaveMessage then serializes the payload into it.
            var ctx = new MessageContext(channel, message);
            ctx.UpdateMessageEntityFromContext(ctx.MessageEntity);
            ctx.SaveMessage();

            return ctx;
        }

        public void PopulateKeywordsFrom(Object message)
        {
            // Only HL7 payloads are read; any other type leaves the fields unchanged. An exception
            // thrown while reading segments ends extraction silently and keeps whatever was
            // already set.
            var hl7Message = message as HL7Message;
            if (hl7Message == null) return;
            try
            {
                if (hl7Message.MSH != null)
                {
                    MessageIdentifier = hl7Message.MSH.MessageControlID_10.Value;
                }

                MessageType = hl7Message.MessageType;
                var md = hl7Message.MessageDateTime;
                if (md != null)
                    MessageDateTime = md.Value.DateTime;


                var pid = hl7Message.Segments.FirstOrDefault<PID>();
                if (pid != null)
                {
                    PatientId = pid.PatientID_02.IDNumber_01.Value;

                    // PatientId falls back from PatientID_02 to the first PatientIdentifierList_03
                    // ID, then to the first AlternatePatientID_PID_04 ID. Each ID not chosen is
                    // added as a keyword. Example: PatientID_02 is empty and list 03 starts with
                    // "123", so PatientId becomes "123" and the alternate ID becomes a keyword.
                    if (String.IsNullOrWhiteSpace(PatientId))
                    {
                        PatientId = pid.PatientIdentifierList_03.First.IDNumber_01.Value;
                    }
                    else Keywords.Add(pid.PatientIdentifierList_03.First.IDNumber_01.Value);

                    if (String.IsNullOrWhiteSpace(PatientId))
                    {
                        PatientId = pid.AlternatePatientID_PID_04.First.IDNumber_01.Value;
                    }
                    else Keywords.Add(pid.AlternatePatientID_PID_04.First.IDNumber_01.Value);

                    String acc = pid.PatientAccountNumber_18.IDNumber_01.Value;
                    // A blank account number never overwrites an existing one.
                    if (!String.IsNullOrWhiteSpace(acc))
                    {
                        AccountNumber = acc;
                    }

                    // The visit number is taken only when a PID segment is present.
                    var pv1 = hl7Message.Segments.FirstOrDefault<PV1>();
                    if (pv1 != null)
                    {
                        Keywords.Add(pv1.VisitNumber_19.IDNumber_01.Value);
                    }

                    Keywords.Add(pid.SSNNumber_Patient_19.Value);
                }

                var mrg = hl7Message.Segments.FirstOrDefault<MRG>();
                if (mrg != null)
                {
                    Keywords.Add(mrg.PriorPatientIdentifierList_01.First.IDNumber_01.Value);
                    Keywords.Add(mrg.PriorPatientID_04.IDNumber_01.Value);
                }

                // Across all OBR segments, the first non-empty filler order number becomes ExamId,
                // with the placer number as fallback, and every later identifier becomes a
                // keyword. With two OBRs carrying fillers F1 and F2, ExamId is F1, and F2 plus
                // both placer numbers become keywords. An ExamId already taken from the entity
                // sends every value to keywords.
                foreach (var obr in hl7Message.Segments.OfType<OBR>())
                {
                    if (String.IsNullOrEmpty(ExamId))
                    {
                        ExamId = obr.FillerOrderNumber_03.EntityIdentifier_01.Value;
                    }
                    else Keywords.Add(obr.FillerOrderNumber_03.EntityIdentifier_01.Value);
                    if (String.IsNullOrWhiteSpace(ExamId))
                    {
                        ExamId = obr.PlacerOrderNumber_02.EntityIdentifier_01.Value;
                    }
                    else Keywords.Add(obr.PlacerOrderNumber_02.EntityIdentifier_01.Value);
                }

                foreach (var txa in hl7Message.Segments.OfType<TXA>())
                {
                    // A TXA document number becomes ExamId only when no OBR or entity supplied
                    // one.
                    if (String.IsNullOrEmpty(ExamId))
                    {
                        ExamId = txa.UniqueDocumentNumber_12.EntityIdentifier_01.Value;
                    }
                    else Keywords.Add(txa.UniqueDocumentNumber_12.EntityIdentifier_01.Value);
                }
            }
            catch
            {
            }
        }


        public bool IsClientMessageContext
        {
            get { return _IsClientMessageContext; }
            set { _IsClientMessageContext = value; }
        }

        public Func<Task> CommitTask
        {
            get { return _CommitTask; }
            set { _CommitTask = value; }
        }

        public bool DelayCommit
        {
            get { return _DelayCommit; }
            set { _DelayCommit = value; }
        }

        /// <summary>
        /// When no CommitTask is set, this completes at once.
        /// </summary>
        public async Task CommitAsync()
        {
            if (CommitTask != null) await CommitTask();
        }

        public bool LastDeviceReached
        {
            get { return _LastDeviceReached; }
            internal set { _LastDeviceReached = value; }
        }

        /// <summary>
        /// Deep-copies the entity and the payload through serialization, so the clone can change
        /// independently. The clone starts a fresh history with one empty-key entry instead of
        /// copying ExecutionHistory. Keywords come from the copied entity's stored string, and the
        /// payload setter adds HL7 keywords only if that string was empty.
        /// </summary>
        public MessageContext CloneContext()
        {
            MessageContext newCtx = new MessageContext(this.MessageChannel, Serialization.Clone(this.MessageEntity));
            newCtx.Message = Serialization.Deserialize(Message.GetType(), Serialization.Serialize(Message, false));

            return newCtx;
        }
    }
}
