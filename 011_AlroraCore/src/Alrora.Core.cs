namespace Alrora.Core
{
	#region interfaces
	public  interface IMessageChannel
	{
		System.Collections.Generic.List<T> GetDevices<T>() where T : Alrora.Core.IDevice;
		/// <summary>
		/// The message parameter defaults to null, so a context can be created empty and given its
		/// message later through IMessageContext.Message.
		/// </summary>
		Alrora.Core.IMessageContext CreateMessageContext(System.Object message = default(System.Object));
		System.String ChannelName { get; }
		Alrora.Core.ILog Logger { get; }
		System.Int32 InProcessMessageCount { get; }
		System.Boolean IsClientMessageChannel { get; }
		Alrora.Core.ChannelState Status { get; }
		Alrora.Core.IMessageFactoryProvider MessageFactory { get; }
	}
	
	/// <summary>
	/// Actions element of a message channel. May be both a producer and consumer.
	/// </summary>
	public  interface IMessageChannelDevice
	{
		[System.Obsolete("This function will be removed in future versions of Alrora. Please use Sleep(int millisecondsTimeout, CancellationToken cancellationToken) instead.")]
		bool Sleep(System.Int32 millisecondsTimeout);
		/// <summary>
		/// Waits up to millisecondsTimeout or until the token is cancelled; the bool result lets
		/// the caller tell which of the two ended the wait.
		/// </summary>
		bool Sleep(System.Int32 millisecondsTimeout, System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<System.Boolean> SleepAsync(System.Int32 millisecondsTimeout, System.Threading.CancellationToken cancellationToken);
		[System.Obsolete("This function will be removed in future versions of Alrora. Please use CreateMessageContext() and PostOnChannel() instead.")]
		Alrora.Core.IMessageContext PostMessageOnChannel(System.Object message);
		/// <summary>
		/// The message parameter defaults to null; after creating a context, call PostOnChannel to
		/// send it, which replaces the obsolete PostMessageOnChannel.
		/// </summary>
		Alrora.Core.IMessageContext CreateMessageContext(System.Object message = default(System.Object));
		void PostOnChannel(Alrora.Core.IMessageContext messageContext);
		System.Threading.Tasks.Task PostOnChannelAsync(Alrora.Core.IMessageContext messageContext);
		System.Collections.Generic.List<T> GetDevices<T>() where T : Alrora.Core.IDevice;
		System.String Name { get; }
		System.String ChannelName { get; }
		System.Boolean IsClientChannel { get; }
		Alrora.Core.ILog Logger { get; }
		System.Int32 InProcessMessageCount { get; }
		Alrora.Core.ChannelState Status { get; }
		System.Boolean IsRunning { get; }
		/// <summary>
		/// Pass this token to Sleep, SleepAsync and other long waits so the device stops waiting
		/// when the channel stops.
		/// </summary>
		System.Threading.CancellationToken CancellationToken { get; }
		Alrora.Core.IMessageFactoryProvider MessageFactory { get; }
	}
	
	public  interface IMessageContext
	{
		Alrora.Core.Interface.IMessageAttachmentCollection Attachments { get; }
		/// <summary>
		/// Clears the context's state; check what a caller still needs before calling this in the
		/// middle of processing.
		/// </summary>
		void Reset();
		/// <summary>
		/// Stops the message from going further; markAsError chooses between the Error and Filtered
		/// queues, and message holds the reason.
		/// </summary>
		void FilterMessage(System.Boolean markAsError, System.String message);
		void WriteEvent(Alrora.Core.EventSeverity severity, System.String format, params System.Object[] args);
		/// <summary>
		/// This overload links the event to an HL7 path so it can be traced to a place in the
		/// message.
		/// </summary>
		void WriteEvent(Alrora.Core.EventSeverity severity, Alrora.Core.HL7.IPath path, System.String format, params System.Object[] args);
		void WriteEvent(Alrora.Core.EventSeverity severity, System.Exception ex);
		[System.Obsolete("Please do not use this functionality. It is only in a pre-alpha state and may change")]
		System.Threading.Tasks.Task CommitAsync();
		/// <summary>
		/// T is limited to reference types, so an implementation can return null when the message
		/// cannot be given as T.
		/// </summary>
		T GetMessage<T>() where T : class;
		System.Object GetOriginalMessage();
		System.Int64 MessageId { get; }
		System.String MessageType { get; set; }
		System.Nullable<System.DateTime> MessageDateTime { get; set; }
		System.Nullable<System.DateTime> CreatedDateTime { get; set; }
		Alrora.Core.Keywords Keywords { get; }
		System.String MessageIdentifier { get; set; }
		System.String AccountNumber { get; set; }
		System.String PatientId { get; set; }
		System.String ExamId { get; set; }
		System.Nullable<System.Guid> CorrelationKey { get; set; }
		System.Uri SourceUri { get; set; }
		Alrora.Core.QueueType QueueType { get; }
		Alrora.Core.ProcessingEventCollection ProcessingEvents { get; }
		System.Collections.IDictionary UserContext { get; }
		System.Object Message { get; set; }
		[System.Obsolete("This method always returns false. Please do not use")]
		System.Boolean MessageWasModified { get; set; }
		/// <summary>
		/// Setting this to true tells the channel to skip the remaining devices for this message.
		/// </summary>
		System.Boolean StopProcessing { get; set; }
		System.Boolean IsClientMessageContext { get; set; }
		[System.Obsolete("Please do not use this functionality. It is only in a pre-alpha state and may change")]
		System.Boolean DelayCommit { get; set; }
	}
	
	public  interface IMessageData
	{
		System.Boolean Modified { get; }
		System.String Data { get; }
		System.Byte[] RawData { get; }
		System.Int64 Position { get; }
		/// <summary>
		/// Size is an Int32, so one message's data is limited to Int32.MaxValue bytes; Position is
		/// an Int64 so offsets can reach past that in larger sources.
		/// </summary>
		System.Int32 Size { get; }
	}
	
	public  interface IMessageFactory
	{
		System.Object Deserialize(System.Type type, System.String data);
		System.String Serialize(System.Object obj);
	}
	
	public  interface IMessageFactoryProvider
	{
		/// <summary>
		/// The factory parameter defaults to null, so a type can be registered without a dedicated
		/// factory.
		/// </summary>
		void RegisterType(System.Type messageType, Alrora.Core.IMessageFactory factory = default(Alrora.Core.IMessageFactory));
		System.Object Deserialize(System.Type type, System.String data);
		/// <summary>
		/// This overload picks the deserializer by plugin name rather than by Type, for cases where
		/// the caller knows the plugin but not the message type.
		/// </summary>
		System.Object Deserialize(System.String pluginName, System.String messageData);
		/// <summary>
		/// typeSerializedTo is passed by ref so the provider can report the type it actually
		/// serialized to; keep it and pass it back to Deserialize to rebuild the object.
		/// </summary>
		System.String Serialize(System.Object obj, ref System.Type typeSerializedTo);
	}
	
	/// <summary>
	/// Provides a layer tor retrieving messages from a mesage colletion.
	/// The source may be a simple list, file or even a database
	/// The call to MarkPrccessed must distinguish between a delete
	/// from the source and just mark as completed (to repreocess at a later time)
	/// </summary>
	public  interface IMessageProvider
	{
		/// <summary>
		/// Returns the next message and hands back a token for it; pass that same token to
		/// MarkProccessed once the message is handled.
		/// </summary>
		System.Object GetNextMessage(out System.Object token);
		/// <summary>
		/// Per the type summary, an implementation must decide whether marking a token deletes it
		/// from the source or only marks it completed so it can be reprocessed later.
		/// </summary>
		void MarkProccessed(System.Object token);
	}
	
	public  interface IMessageSource
	{
		System.Collections.Generic.IList<Alrora.Core.IMessage> Messages { get; }
		Alrora.Core.MessageCollection Owner { get; set; }
		void Close();
		void Load(Alrora.Core.ProgressDelegate progressDelegate);
		/// <summary>
		/// When the result is MessagesRemoved, messageToRemove names the message the caller should
		/// drop from its view; with the other results it need not be set.
		/// </summary>
		Alrora.Core.LoadNewMessagesReturnType LoadNewMessages(Alrora.Core.ProgressDelegate progressDelegate, out Alrora.Core.IMessage messageToRemove);
		/// <summary>
		/// The full path to the source
		/// </summary>
		System.String Path { get; }
		/// <summary>
		/// A short description of the data source
		/// Typically used in the grid view header for a collection
		/// of messages from many sources.
		/// </summary>
		System.String Description { get; }
		Alrora.Core.MessageFraming Framing { get; }
		System.Collections.Generic.IList<System.String> LoadErrors { get; }
	}
	
	/// <summary>
	/// This interface provides a means for extending
	/// the interface and is not intended for direct
	/// reference outside this library.
	/// </summary>
	public  interface IMessageViewer
	{
		event System.EventHandler MessageChanged;
		/// <summary>
		/// This interface does not inherit IDisposable, so using blocks will not call Dispose;
		/// hosts must call it themselves.
		/// </summary>
		void Dispose();
		System.Windows.FrameworkElement Create();
		/// <summary>
		/// Lets the host pick a viewer for raw text when the message has no typed object to match
		/// against HandledTypes.
		/// </summary>
		System.Boolean IsViewerForString(System.String message);
		System.Object Message { get; set; }
		System.Collections.Generic.List<System.Type> HandledTypes {get;}
		/// <summary>
		/// Holds a second message to compare against Message, so a viewer can show differences.
		/// </summary>
		System.Object CompareTo { get; set; }
		/// <summary>
		/// Links this viewer to another so that selecting something in one moves the selection in
		/// the other.
		/// </summary>
		Alrora.Core.IMessageViewer SynchronizeSelectionWith { get; set; }
		System.Boolean IsReadOnly { get; set; }
		System.String AsString { get; }
	}
	
	public  interface IPasswordProvider
	{
		System.Security.SecureString GetPassword();
	}
	
	public  interface IQueueDevice
	{
		System.Boolean StoreProcessingHistoryForErrorMessagesOnly { get; }
		System.Boolean StoreMessageChanges { get; }
	}
	
	public  interface IQueueDeviceUI
	{
		System.Collections.Generic.List<Alrora.Core.ISerializableMessage> Messages { get; set; }
		Alrora.Core.ISerializableMessage SelectedMessage { get; set; }
		System.Int32 MessageIndex { get; set; }
	}
	
	public  interface ISerializationProvider
	{
		T Deserialize<T>(System.String data);
		System.Object Deserialize(System.Type objectType, System.String data);
		System.String Serialize(System.Object obj);
		System.Byte[] SerializeAndCompress(System.Object obj);
		/// <summary>
		/// Encrypts with a symmetric key, so the same key must be available to decrypt the result.
		/// </summary>
		System.String SymmetricEncrypt(System.String data);
	}
	
	public  interface IServiceLocator
	{
		T GetInstance<T>() where T : class;
	}
	
	public  interface IStartable
	{
		void Start();
		void Stop();
	}
	
	public  interface IZipService
	{
		System.Byte[] Zip(System.Collections.Generic.Dictionary<System.String, System.Byte[]> entries, System.String password);
		/// <summary>
		/// The FileStream returned is open, so the caller owns it and must dispose it.
		/// </summary>
		System.IO.FileStream Zip(System.Collections.Generic.Dictionary<System.String, System.IO.Stream> entries, System.String password, System.String destination);
		/// <summary>
		/// This overload can be cancelled through the token; the others run until they finish.
		/// </summary>
		System.IO.FileStream Zip(System.Collections.Generic.Dictionary<System.String, System.IO.Stream> entries, System.String password, System.String destination, System.Threading.CancellationToken cancellationToken);
	}
	#endregion

	#region classes
	/// <summary>
	/// These topic strings are published public constants, so subscribers match on their exact
	/// text; changing a value stops existing subscribers from receiving the event.
	/// </summary>
	public static class MessageChannelPublishedEvents
	{
		/// <summary>
		/// Raised before each device handles a message; pairs with AfterDeviceProcessMessage.
		/// </summary>
		public const System.String BeforeDeviceProcessMessage = "topic://MessageChannel/BeforeDeviceProcessMessage";
		public const System.String AfterDeviceProcessMessage = "topic://MessageChannel/AfterDeviceProcessMessage";
		public const System.String BeforePostOnChannel = "topic://MessageChannel/BeforePostOnChannel";
	}
	#endregion

	#region enums
	/// <summary>
	/// A return value reports a single kind of change, so a load that both adds and removes
	/// messages cannot be expressed with one value.
	/// </summary>
	public enum LoadNewMessagesReturnType
	{
		NoChange = 0,
		MessagesAdded = 1,
		MessagesRemoved = 2
	}
	
	public enum MessageDialogStyle
	{
		Ok = 0,
		OkCancel = 1,
		YesNo = 2,
		ContinueCancel = 3
	}
	
	public enum MissingKeyBehavior
	{
		/// <summary>
		/// Default behavior. When path cannot be reolved, throw an exception
		/// </summary>
		ThrowError = 0,
		/// <summary>
		/// When path cannot be resolved, return an empty string and set the 'LastFindResult' to NotFound
		/// </summary>
		ReturnEmpty = 1,
		/// <summary>
		/// When path cannot be resolved, return a 'FAIL_MSG' string. 
		/// </summary>
		ReturnErrorString = 2
	}
	
	/// <summary>
	/// All is zero, so it is the default; it is a filter that covers every queue rather than a
	/// state a single message can be in.
	/// </summary>
	public enum QueueType
	{
		All = 0,
		Error = 1,
		Filtered = 2,
		Processed = 3,
		Queued = 4
	}
	
	public enum SchemaItemType
	{
		Table = 0,
		View = 1,
		Func = 2
	}
	
	public enum SqlExceptionType
	{
		Unknown = 0,
		Communications = 1,
		DeadLock = 2
	}
	
	public enum WriteDestination
	{
		MessageContext = 0,
		Device = 1
	}
	#endregion
	#region delegates
	public delegate void OperationCompleted(Alrora.Core.OperationCompletedEventArgs e);
	
	public delegate void ProgressDelegate(System.Object sender, Alrora.Core.StatusEventArgs statusEventArgs);
	
	public delegate void ResolvePathDelegate(Alrora.Core.HL7PathResolver resolver, Alrora.Core.HL7.HL7Path path);
	#endregion
}

namespace Alrora.Core.GenericDatabaseConnection
{
	#region interfaces
	public  interface IProviderStandardView
	{
		/// <summary>
		/// Call this before using Ui or Refresh so the view has a host to read values from and
		/// write values to.
		/// </summary>
		void Initialize(Alrora.Core.GenericDatabaseConnection.IProviderViewHost host);
		System.String ProviderName { get; }
		System.Windows.FrameworkElement Ui { get; }
		System.String HelpUri { get; }
		void Refresh();
	}
	
	public  interface IProviderViewHost
	{
		/// <summary>
		/// Reads and writes entries in the host's connection string builder by key, which keeps
		/// provider views separate from the builder.
		/// </summary>
		System.String GetBuilderValue(System.String key);
		void SetBuilderValue(System.String key, System.String value);
	}
	#endregion
}

namespace Alrora.Core.HL7
{
	#region interfaces
	public  interface IHL7Object
	{
		Alrora.Core.HL7.IHL7Object Parent { get; }
		Alrora.Core.HL7.HL7Path Path { get; }
		System.Int32 Index { get; }
		System.String GetValue();
		void SetValue(System.String value);
	}
	
	/// <summary>
	/// This interface provides a means for transforming an inbound message
	/// to some other message on behalf of the system.
	/// </summary>
	public  interface IMessageTransform
	{
		System.String Name { get; }
		System.String OnMessageLoad(System.String message);
	}
	
	/// <summary>
	/// Represents a key to value resolver for a given object
	/// </summary>
	public  interface IPathResolver
	{
		/// <summary>
		/// Reports success through SeekResult and does not throw, so callers must check for Found
		/// before using val.
		/// </summary>
		Alrora.Core.HL7.SeekResult TryGet(Alrora.Core.HL7.HL7Path path, out System.String val);
	}
	#endregion

	#region enums
	public enum ChangeType
	{
		None = 0,
		Added = 1,
		Deleted = 2,
		Modified = 3,
		/// <summary>
		/// Marks a change to a segment's position, which is different from a change to its
		/// contents.
		/// </summary>
		SegmentIndex = 4
	}
	
	public enum HL7ClientLogEventType
	{
		ConnectionInitiate = 0,
		ConnectionComplete = 1,
		ConnectionError = 2,
		AuthenticateInitiate = 3,
		AuthenticateComplete = 4,
		ConnectionClosing = 5,
		ConnectionClosed = 6,
		StreamWriteInitiate = 7,
		StreamWriteComplete = 8,
		StreamReadInitiate = 9,
		StreamReadComplete = 10,
		AckMaxBufferReached = 11,
		AckEndOfMessageNotFound = 12,
		AckStartOfMessageNotFound = 13,
		AckReceived = 14
	}
	
	public enum HL7DateTimeFormat
	{
		yyyy = 0,
		yyyyMM = 1,
		yyyyMMdd = 2,
		yyyyMMddHH = 3,
		yyyyMMddHHmm = 4,
		yyyyMMddHHmmss = 5,
		/// <summary>
		/// Each suffix f, ff, fff or ffff adds one more digit of fractional seconds after
		/// yyyyMMddHHmmss.
		/// </summary>
		yyyyMMddHHmmss_f = 6,
		yyyyMMddHHmmss_ff = 7,
		yyyyMMddHHmmss_fff = 8,
		yyyyMMddHHmmss_ffff = 9
	}
	
	public enum HL7TimeFormat
	{
		HH = 0,
		/// <summary>
		/// Parses HH:mm
		/// B = Hours and minutes
		/// </summary>
		HHmm = 1,
		/// <summary>
		/// Parses HH:mm:ss
		/// </summary>
		HHmmss = 2,
		/// <summary>
		/// Parses HH:mm:ss.f
		/// </summary>
		HHmmss_f = 3,
		/// <summary>
		/// Parses HH:mm:ss.ff
		/// </summary>
		HHmmss_ff = 4,
		/// <summary>
		/// Parses HH:mm:ss.fff
		/// </summary>
		HHmmss_fff = 5,
		/// <summary>
		/// Parses HH:mm:ss.ffff
		/// </summary>
		HHmmss_ffff = 6
	}

	public enum ProtocolLogLevel
	{
		None = 0,
		Debug = 1,
		Full = 2
	}
	
	public enum QueryOperation
	{
		/// <summary>
		/// "Equals"
		/// </summary>
		EQUAL = 0,
		/// <summary>
		/// "Does not match"
		/// </summary>
		NOT_EQUAL = 1,
		/// <summary>
		/// Evauates using sql 'like' operator
		/// </summary>
		LIKE = 2,
		/// <summary>
		/// Not like
		/// </summary>
		NOT_LIKE = 3,
		/// <summary>
		/// Matches the criteria using a regular expression.
		/// For instance, use "(ME|TX|MO|MI|MN|NY|KY))" to match any patient
		/// having a value in [PID.14] that is equal to ME, TX, MO, MI, MN, NY, or KY
		/// </summary>
		MATCH = 4,
		/// <summary>
		/// Is Null
		/// </summary>
		NULL = 5,
		/// <summary>
		/// Not null
		/// </summary>
		NOT_NULL = 6,
		/// <summary>
		/// Less than
		/// </summary>
		LESS_THAN = 7,
		/// <summary>
		/// Greater than
		/// </summary>
		GREATER_THAN = 8,
		LENGTH_EQUAL = 9,
		/// <summary>
		/// The LENGTH_ operators compare the length of a value, not the value itself.
		/// </summary>
		LENGTH_GREATER_THAN = 10,
		LENGTH_LESS_THAN = 11
	}
	
	/// <summary>
	/// Specifies the type of search for a query collection
	/// </summary>
	public enum SearchType
	{
		/// <summary>
		/// Indicates that the query should perform a search
		/// for a given segment. Once found, the message is
		/// positioned to the segment as the 'current' segment
		/// within the message.
		/// 
		/// This allows for the client to subsequently perform
		/// additional commands releative to the current segment.
		/// for instance, "MSH|^~\&:" - sets the MSH segment to
		/// the current segment, and returns the value of the
		/// field separator for that segment. 
		/// </summary>
		Segments = 0,
		/// <summary>
		/// Indicates that the query should perform a search
		/// for a given field value, such as "MSH.10".
		/// 
		/// The result of this search is to position to that
		/// field within the current message and return the
		/// value of that field.
		/// </summary>
		Fields = 1,
		/// <summary>
		/// Indicates that the query should perform a search
		/// for a given component value, such as "PID.3.5".
		/// 
		/// The result of this search is to position to that
		/// component within the current message and return the
		/// value of that component.
		/// </summary>
		Components = 2
	}
	
	public enum SeekResult
	{
		/// <summary>
		/// When a path is submitted to message for resolution,
		/// the result is a 'seek' operation. _LastSeekResult is
		/// set with the outcome of the seek.
		/// 
		/// Found indicates that the path was resolved successfully.
		/// </summary>
		Found = 0,
		/// <summary>
		/// Returned when the target field, component, or subcomponent
		/// could not be found. This may occur in a partial match of,
		/// for instance, [MSH.7] where the last component was not available
		/// so the [MSH.7.2] would fail to match.
		/// </summary>
		NotFound = 1,
		/// <summary>
		/// Returned when the segment or segment definition associated with a given
		/// segment could not be found. This can be encountered when specifying a [MSH.2]
		/// lookup when trhe MSH segment for [MSH.2] is not available.
		/// </summary>
		SegmentNotFound = 2
	}
	
	public enum State
	{
		/// <summary>
		/// The cursor is located at a segment value - i.e. before the separator "|".
		/// </summary>
		Segment = 0,
		/// <summary>
		/// The cursor is located at the field level
		/// </summary>
		Field = 1,
		/// <summary>
		/// The cursor is located at a repeat boundary - i.e. after a "~"
		/// </summary>
		Repeat = 2,
		/// <summary>
		/// The cursor is located at a component level - i.e. after a "^"
		/// </summary>
		Component = 3,
		/// <summary>
		/// The cursor is located at a subcomponent level - i.e. after a "&amp;"
		/// </summary>
		SubComponent = 4,
		/// <summary>
		/// The cursor is located at the end of a segment - i.e. after a "\r"
		/// </summary>
		EndOfSegment = 5
	}
	#endregion
}

namespace Alrora.Core.HL7.Communication
{
	#region enums
	public enum ContinuationType
	{
		/// <summary>
		/// Not a continuation message
		/// </summary>
		NonContinuation = 0,
		/// <summary>
		/// A multi packet continuation message - not the last packet
		/// </summary>
		Interm = 1,
		/// <summary>
		/// A multi packet continuation message - the last packet
		/// </summary>
		Last = 2
	}
	#endregion
}

namespace Alrora.Core.Interface
{
	#region interfaces
	/// <summary>
	/// Changes are held until Save is called; HasUpdates shows whether any changes are pending.
	/// </summary>
	public  interface IMessageAttachmentCollection : System.Collections.Generic.IEnumerable<Alrora.Core.IMessageAttachment>
	{
		Alrora.Core.IMessageAttachment Add(System.String path, System.IO.Stream stream, System.Boolean shouldCompress);
		Alrora.Core.IMessageAttachment Add(System.String path, System.String data);
		Alrora.Core.IMessageAttachment Add(System.String path, System.Byte[] data, System.Boolean shouldCompress);
		Alrora.Core.IMessageAttachment AddFile(System.String pathInContainer, System.String pathOnDisk, System.Boolean shouldCompress);
		Alrora.Core.IMessageAttachment Serialize(System.String path, System.Object objectToSerialize);
		System.Collections.Generic.IEnumerable<Alrora.Core.IMessageAttachment> List();
		System.Boolean Remove(System.String path);
		void Clear();
		void Save();
		System.Collections.Generic.ICollection<System.String> Paths { get; }
		/// <summary>
		/// Looks up an attachment by the same path that was given when it was added.
		/// </summary>
		Alrora.Core.IMessageAttachment this[System.String path] { get; }
		System.Boolean HasUpdates { get; }
		/// <summary>
		/// Copies the attachments of another collection into this one.
		/// </summary>
		void Import(Alrora.Core.Interface.IMessageAttachmentCollection otherMessageAttachmentCollection);
		System.Int32 Count { get; }
		System.Byte[] AttachmentDataBytes { get; }
	}
	#endregion
}

namespace Alrora.Core.WebApi
{
	#region interfaces
	/// <summary>
	/// A WCF contract; channels and devices are identified by Guid keys.
	/// </summary>
	[System.ServiceModel.ServiceContractAttribute()]
	public  interface IUnitTestApi
	{
		[System.ServiceModel.OperationContractAttribute()]
		Alrora.Core.WebApi.ImportChannelResponse ImportChannel(Alrora.Core.WebApi.ImportChannelRequest request);
		
		[System.ServiceModel.OperationContractAttribute()]
		void StartChannel(System.Guid channelKey);
		
		[System.ServiceModel.OperationContractAttribute()]
		void StopChannel(System.Guid channelKey);
		
		[System.ServiceModel.OperationContractAttribute()]
		Alrora.Core.WebApi.GetChannelResponse GetChannel(System.Guid channelKey);
		
		[System.ServiceModel.OperationContractAttribute()]
		Alrora.Core.WebApi.GetChannelsResponse GetChannels(Alrora.Core.WebApi.GetChannelsRequest request);
		
		[System.ServiceModel.OperationContractAttribute()]
		Alrora.Core.WebApi.GetChannelEventResponse GetChannelEvents(Alrora.Core.WebApi.GetChannelEventRequest request);
		
		[System.ServiceModel.OperationContractAttribute()]
		Alrora.Core.WebApi.QueryMessagesResponse QueryMessages(Alrora.Core.WebApi.QueryMessagesRequest queryMessagesRequest);
		
		[System.ServiceModel.OperationContractAttribute()]
		Alrora.Core.WebApi.GetQueueStatusResponse GetQueueStatus(System.Guid deviceKey);
		
		/// <summary>
		/// Purges every queue of the channel.
		/// </summary>
		[System.ServiceModel.OperationContractAttribute()]
		void PurgeChannelQueues(System.Guid channelKey);
		
		[System.ServiceModel.OperationContractAttribute()]
		void DeleteMessages(Alrora.Core.WebApi.DeleteMessagesRequest request);
		
		[System.ServiceModel.OperationContractAttribute()]
		Alrora.Core.WebApi.ImportPluginResponse ImportPlugin(Alrora.Core.WebApi.ImportPluginRequest request);
	}
	#endregion
}

namespace Mono.Options
{
	#region delegates
	public delegate void OptionAction<TKey, TValue>(TKey key, TValue value);
	#endregion

	#region enums
	public enum OptionValueType
	{
		/// <summary>
		/// Tells the option parser whether an option takes no value, may take a value, or must take
		/// a value.
		/// </summary>
		None = 0,
		Optional = 1,
		Required = 2
	}
	#endregion
}
