/*
 * Records one processing step of a message for a device, with its fields serialized in data-member
 * order. It rebuilds the outbound message as it stood at this step by replaying the source
 * message's history for the same grouping, starting from the original serialized message. Each
 * entry holding a full object replaces the text and type, and each diff entry is applied to the
 * text built so far. The rebuilt object is cached on first access.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Alrora.Core;
using Alrora.Queue.Entity;


namespace Alrora.Share
{
   [DataContract]
   public class DeviceHistory
   {
      /// <summary>
      /// Used as a case-insensitive prefix test on stored assembly-qualified type names to tell
      /// diff entries from full snapshots.
      /// </summary>
      private static readonly string DiffInfoClassName = typeof(DiffInfo).FullName;

      private readonly ProcessingEventCollection events = new ProcessingEventCollection();

      /// <summary>
      /// Filled on the first read of OutboundObject and not reset if SourceMessage or Grouping
      /// change later.
      /// </summary>
      private object outboundObject;

      private MessageDiffer differ;

      public DeviceHistory()
      {
         DeviceModifiedMessage = true;
      }

      [DataMember(Order = 1)] public DateTime DateTime { get; set; }

      [DataMember(Order = 2)] public QueueType Status { get; set; }

      [DataMember(Order = 3)] public Guid DeviceKey { get; set; }

      [DataMember(Order = 4)] public SerializedObject OutboundMessage { get; set; }

      [DataMember(Order = 5)] public long ElapsedTime { get; set; }

      [DataMember(Order = 6)] public ProcessingEventCollection Events => events;

      [DataMember(Order = 7)] public bool DeviceModifiedMessage { get; set; }

      /// <summary>
      /// Gives an empty string while DateTime is unset (MinValue); otherwise it shows the time
      /// converted to local time.
      /// </summary>
      public string ExecutionDateTimeUTC => DateTime == DateTime.MinValue ? string.Empty : DateTime.ToLocalTime().ToString("yyyy-MM-dd hh:mm:ss.fff");

      /// <summary>
      /// Reading this triggers reconstruction through OutboundObject.
      /// </summary>
      public string MessageType => OutboundObject.GetType().Name;

      public object InboundMessage { get; set; }

      public int Grouping { get; set; }

      public void SetOutboundMessage(Type type, string data)
      {
         var serializedObject = new SerializedObject();

         // The assembly-qualified name begins with the full type name, which is what the diff
         // prefix test checks.
         serializedObject.ObjectType = type.AssemblyQualifiedName;
         serializedObject.ObjectData = data;

         OutboundMessage = serializedObject;
      }

      public Message SourceMessage { get; set; }

      public object OutboundObject => outboundObject ?? (outboundObject = CreateOutboundObject());

      private MessageDiffer Differ => differ ?? (differ = new MessageDiffer());

      private object CreateOutboundObject()
      {
         // With no source message, this entry's own stored object is used, so OutboundMessage must
         // then be set.
         if (SourceMessage == null) return OutboundMessage.Object;

         // Get the original message
         var originalSerializedObject = SourceMessage.OriginalSerializedMessage;
         var originalClassName = SourceMessage.MessageData.PluginClassName;

         // Steps of this grouping are replayed in the order of their recorded time.
         var messageHistory = SourceMessage.ProcessingHistory.Where(m => m.Grouping == Grouping).OrderBy(m => m.DateTime);

         // For example, with grouping entries A (full snapshot), B (diff) and this entry C (diff),
         // the text becomes A's data with A's type, then B's diff and then C's diff are applied.
         // Entries without an outbound message change nothing.
         foreach (var item in messageHistory)
         {
            if (item.OutboundMessage != null)
            {
               if (!item.OutboundMessage.ObjectType.StartsWith(DiffInfoClassName, StringComparison.InvariantCultureIgnoreCase))
               {
                  originalSerializedObject = item.OutboundMessage.ObjectData;
                  originalClassName = item.OutboundMessage.ObjectType;
               }
               else
               {
                  // The diff is applied to the accumulated text, so the time order matters; the
                  // class name stays unchanged.
                  originalSerializedObject = Differ.ReconstructFromDiff(originalSerializedObject, item.OutboundMessage.Object as DiffInfo);
               }
            }

            // Entries after this one are ignored; if this entry is not in the history, all of them
            // are replayed.
            if (ReferenceEquals(item, this)) break;
         }

         return MessageFactory.GlobalInstance.Deserialize(originalClassName, originalSerializedObject);
      }

      /// <summary>
      /// Replays the history the same way as CreateOutboundObject but returns the text without
      /// tracking the type; gives an empty string when there is no source message.
      /// </summary>
      public string ReconstructMessageText()
      {
         if (SourceMessage == null)
         {
            return string.Empty;
         }

         // Get the original message
         var originalSerializedObject = SourceMessage.OriginalSerializedMessage;

         var messageHistory = SourceMessage.ProcessingHistory.Where(m => m.Grouping == Grouping).OrderBy(m => m.DateTime);

         foreach (var item in messageHistory)
         {
            if (item.OutboundMessage != null)
            {
               if (!item.OutboundMessage.ObjectType.StartsWith(DiffInfoClassName, StringComparison.InvariantCultureIgnoreCase))
               {
                  originalSerializedObject = item.OutboundMessage.ObjectData;
               }
               else
               {
                  originalSerializedObject = Differ.ReconstructFromDiff(originalSerializedObject, item.OutboundMessage.Object as DiffInfo);
               }
            }

            if (ReferenceEquals(item, this)) break;
         }

         return originalSerializedObject;
      }
   }
}
