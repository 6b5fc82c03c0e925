/*
 * Reassembles HL7 messages that arrive split by continuation pointers. Each intermediate part is
 * cached in memory under its forward pointer and also written to a .hl7 file in the temp
 * directory. When a part with only a back pointer arrives, the chain is walked backwards through
 * the cache or those files to build one merged message. Initialize must run before ProcessMessage,
 * and the list returned for a last part is meant to be passed to CleanupContinuationFiles, which
 * drops those entries and files and evicts idle ones about once an hour. A single lock guards the
 * shared dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Alrora.Core.HL7.Communication
{
    /// <summary>
    /// One cached continuation part, with the file that mirrors it on disk and the time it was last
    /// stored.
    /// </summary>
    public class ContinuationItem
    {
        private HL7Message _Message;
        private string _ForwardPointer;
        private DateTime _InsertedDateTime;
        private string _FilePath;

        /// <summary>
        /// FilePath is assigned before Message so the Message setter already sees the path and
        /// writes the file during construction; an empty path, as used for the final part, skips
        /// the write.
        /// </summary>
        public ContinuationItem(string filePath, string forwardPointer, HL7Message message)
        {
            FilePath = filePath;
            ForwardPointer = forwardPointer;
            Message = message;
        }

        public string ForwardPointer
        {
            get { return _ForwardPointer; }
            set { _ForwardPointer = value; }
        }

        public HL7Message Message
        {
            get { return _Message; }
            set
            {
                // Only a new message reference rewrites the file and refreshes the timestamp;
                // assigning the same object again changes nothing here.
                if (!ReferenceEquals(_Message, value))
                {
                    _Message = value;
                    if (!String.IsNullOrEmpty(FilePath))
                        File.WriteAllText(FilePath, _Message.ToString());
                    InsertedDateTime = DateTime.UtcNow;
                }
            }
        }

        public DateTime InsertedDateTime
        {
            get { return _InsertedDateTime; }
            internal set { _InsertedDateTime = value; }
        }

        public string FilePath
        {
            get { return _FilePath; }
            private set { _FilePath = value; }
        }
    }

    public class ContinuationManager
    {
        // ContinuationItems are kept in memory and are also saved in files, so that continuation messages
        // can be merged when the last message arrives. We use ForwardPointer as Key for the hash.
        private readonly Dictionary<string, ContinuationItem> _Items = new Dictionary<string, ContinuationItem>();
        /// <summary>
        /// Temp directory set by Initialize; storing and loading both build a file name from the
        /// cleaned pointer plus .hl7 here, so a part saved under a forward pointer is found again
        /// under the next part's back pointer.
        /// </summary>
        private string _ContinuationPath;
        private bool _useNonStandardContinuationMode;
        private HL7Path _BackPointerPath;
        private HL7Path _ForwardPointerPath;
        private Object _GlobalLock = new Object();
        private DateTime _LastCleanupRun;

        public int ItemsInCache
        {
            get { return _Items.Count; }
        }

        public void Initialize(HL7Path backPointerPath, HL7Path forwardPointerPath, bool useNonStandardContinuationMode)
        {
            _ContinuationPath = Path.GetTempPath();
            _BackPointerPath = backPointerPath;
            _ForwardPointerPath = forwardPointerPath;
            _useNonStandardContinuationMode = useNonStandardContinuationMode;

            _LastCleanupRun = DateTime.UtcNow;
        }

        /// <summary>
        /// Classifies a message by its two pointer fields: neither set means an ordinary message, a
        /// forward pointer means an intermediate part to cache, and a back pointer alone marks the
        /// last part. For the last part, message is replaced with the merged result and
        /// itemsToRemove receives every part of the chain; otherwise itemsToRemove is left as
        /// passed.
        /// </summary>
        public ContinuationType ProcessMessage(ref HL7Message message, ref List<ContinuationItem> itemsToRemove)
        {
            var backPointer = message[_BackPointerPath];
            var forwardPointer = message[_ForwardPointerPath];

            if (String.IsNullOrEmpty(backPointer) && String.IsNullOrEmpty(forwardPointer))
                return ContinuationType.NonContinuation;
            var continuationType = String.IsNullOrEmpty(forwardPointer) ? ContinuationType.Last : ContinuationType.Interm;
            if (continuationType == ContinuationType.Interm)
                AddMessageInItems(message, forwardPointer);
            else
                itemsToRemove = GetAndRemoveMessage(ref message);
            return continuationType;
        }

        private void AddMessageInItems(HL7Message message, string forwardPointer)
        {
            var filePath = Path.Combine(_ContinuationPath, FileUtility.CleanFileName(forwardPointer + ".hl7", ""));
            ContinuationItem item;
            lock (_GlobalLock)
            {
                if (!_Items.TryGetValue(forwardPointer, out item))
                {
                    item = new ContinuationItem(filePath, forwardPointer, message);
                    _Items.Add(forwardPointer, item);
                }
                else
                {
                    // A repeated forward pointer replaces the cached part and overwrites its file.
                    item.Message = message;
                }
            }
            // Set outside the lock and unconditionally, so a resend of the very same message
            // object still counts as recent for the hourly eviction.
            item.InsertedDateTime = DateTime.UtcNow;
        }

        private List<ContinuationItem> GetAndRemoveMessage(ref HL7Message message)
        {
            var backPointer = message[_BackPointerPath];
            var originalMessage = message;
            // The last part itself goes first with an empty path and pointer, so cleanup neither
            // removes a dictionary key nor deletes a file for it.
            var itemsToRemove = new List<ContinuationItem> { new ContinuationItem("", "", originalMessage) };

            // Start a new message, otherwise our HL7 message will have the DSC inside it after the merged items.
            message = new HL7Message();
            message.Segments.Clear();
            message.Segments.Append(originalMessage.MSH.Segment.Clone());

            // Get all continuation messages in right order.
            var messages = itemsToRemove;
            int count = 0;
            while (!String.IsNullOrEmpty(backPointer))
            {
                ContinuationItem item;
                lock (_GlobalLock)
                {
                    // A miss in memory falls back to the file; such an item has an empty forward
                    // pointer, so cleanup only deletes its file.
                    if (!_Items.TryGetValue(backPointer, out item))
                    {
                        var continuationFilePath = Path.Combine(_ContinuationPath, FileUtility.CleanFileName(backPointer + ".hl7", ""));
                        if (!File.Exists(continuationFilePath))
                            throw new InvalidContinuationStateException(string.Format("Continuation message with forward pointer {0} not found.", backPointer));
                        item = new ContinuationItem(continuationFilePath, "", new HL7Message(File.ReadAllText(continuationFilePath)));
                    }
                }
                messages.Add(item);
                backPointer = item.Message[_BackPointerPath];
                if (++count > 100) // Assume that something is wrong if we have more than 100 continuation messages for one submission.
                    throw new InvalidContinuationStateException(string.Format("Continuation message with forward pointer {0} not found.", backPointer));
            }

            var allSegments = new List<HL7Segment>(200);
            // The list runs newest to oldest, so walking it backwards restores send order: for a
            // chain A, B, last, messages holds last, B, A and segments come from A, then B, then
            // last. MSH and DSC are skipped because the header is taken from the last part.
            for (var messageIndex = messages.Count - 1; messageIndex >= 0; messageIndex--)
            {
                var msg = messages[messageIndex];
                foreach (HL7Segment segment in msg.Message.Segments.Where(c => String.Compare(c.SegmentName, "DSC", StringComparison.OrdinalIgnoreCase) != 0 && String.Compare(c.SegmentName, "MSH", StringComparison.OrdinalIgnoreCase) != 0))
                {
                    allSegments.Add(segment);
                }

            }

            foreach (var segment in allSegments)
            {
                if (_useNonStandardContinuationMode)
                {
                    // In non-standard mode a segment whose name and first field match one already
                    // present is not added again: for OBX the later OBX-5 is appended to the
                    // earlier one, so OBX|1 with abc followed by OBX|1 with def gives abcdef, and
                    // other repeats are dropped.
                    var foundSegmentInCurrentMessage = message.Segments.FirstOrDefault(c => c.SegmentName == segment.SegmentName && c[1] == segment[1]);
                    if (foundSegmentInCurrentMessage == null)
                    {
                        message.Segments.Append(segment.Clone());
                    }
                    else
                    {   // In continuation mode, we have to merge the OBX-5 of same OBX segments into one segment.
                        if (String.Compare(segment.SegmentName, "OBX", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            var currentOBX = foundSegmentInCurrentMessage.Cast<OBX>();
                            var historyOBX = segment.Cast<OBX>();
                            currentOBX.ObservationValue_05.Set(currentOBX.ObservationValue_05.ToString() + historyOBX.ObservationValue_05.ToString());
                        }
                    }
                }
                else
                    message.Segments.Append(segment.Clone());

            }

            // Clearing both pointers makes the merged result look like a message that was never
            // split.
            message[_ForwardPointerPath] = "";
            message[_BackPointerPath] = "";
            return itemsToRemove;
        }

        public void CleanupContinuationFiles(List<ContinuationItem> itemsToRemove)
        {
            // A null or empty list, as left after a non-last message, means nothing to remove and
            // skips the idle sweep as well.
            if (itemsToRemove == null)
                return;
            if (itemsToRemove.Count == 0)
                return;
            lock (_GlobalLock)
            {
                foreach (var item in itemsToRemove)
                {
                    // A failure on one item is ignored so the remaining items are still processed.
                    try
                    {
                        if (!String.IsNullOrEmpty(item.ForwardPointer))
                            _Items.Remove(item.ForwardPointer);
                        if (!String.IsNullOrEmpty(item.FilePath))
                            File.Delete(item.FilePath);
                    }
                    catch
                    {
                    }
                }
                // We cleanup the list with items that are idle since 1 hour to prevent having a couple of stale items that will never be cleaned up.
                if (_Items.Count > 0 && Math.Abs(DateTime.UtcNow.Subtract(_LastCleanupRun).TotalHours) > 1)
                {
                    try
                    {
                        // ToList takes a snapshot because removing from the dictionary while
                        // enumerating it directly would throw; only entries whose InsertedDateTime
                        // is more than one hour old are dropped.
                        foreach (var item in _Items.Values.Where(c => DateTime.UtcNow.Subtract(c.InsertedDateTime).TotalHours > 1).ToList())
                        {
                            _Items.Remove(item.ForwardPointer);
                        }
                    }
                    finally
                    {
                        // Reset in finally so the sweep is attempted at most about once an hour
                        // even when it fails.
                        _LastCleanupRun = DateTime.UtcNow;
                    }
                }
            }
        }
    }
}
