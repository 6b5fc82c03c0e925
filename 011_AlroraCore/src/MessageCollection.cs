/*
 * Keeps a list of IMessage objects gathered from one or more IMessageSource objects and raises
 * change events about it. Every read and write of that list goes through one recursive
 * reader/writer lock. Load and AdoptSource take a source's messages and add them to the list.
 * TransferSource moves only the ownership of a source to another collection. LoadNewMessages polls
 * each source and merges what changed. CollectionChanged, SourceChanged and MessageDeleted are
 * raised unless Suspend is in effect. Dispose closes the owned sources and empties both lists.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Alrora.Core {

    public class MessageCollection : IEnumerable<IMessage>, IDisposable
    {
        /// <summary>
        /// Recursion is allowed so a thread that holds the write lock can still use Count, the
        /// indexer and the Add methods. This covers callers between BeginBatchWrite and
        /// EndBatchWrite, and handlers of events raised while the lock is held.
        /// </summary>
        private readonly ReaderWriterLockSlim _dataLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private readonly List<IMessage> _messages = new List<IMessage>();
        private readonly List<IMessageSource> _sources = new List<IMessageSource>();
        /// <summary>
        /// Set only by Remove and RemoveAt. HasModifications checks this flag before it asks each
        /// message for its own Modified flag.
        /// </summary>
        private bool _modified;
        private bool _disposed;
        /// <summary>
        /// While true, all three events are dropped, not queued. Resume does not replay changes
        /// made in between.
        /// </summary>
        private bool _suppressed;
        /// <summary>
        /// Created on first access to UserDictionary. HybridDictionary(true) compares keys without
        /// regard to case.
        /// </summary>
        private HybridDictionary _userDictionary;

        public event EventHandler<MessageCollectionChangedEventArgs> CollectionChanged;

        public event EventHandler<MessageCollectionSourceChangedEventArgs> SourceChanged;

        public event EventHandler<MessageDeletedEventArgs> MessageDeleted;

        public MessageCollection()
        {
            Name = string.Empty;
        }

        public MessageCollection(string filePath, MessageFraming framing = null, ProgressDelegate progressDelegate = null)
        {
            // Name keeps only the file-name part, so "dir/a.hl7" becomes "a.hl7". The load runs
            // synchronously inside the constructor.
            Name = System.IO.Path.GetFileName(filePath);
            Load(filePath, framing, progressDelegate);
        }

        public MessageCollection(IEnumerable<IMessage> messages, string name, int capacity = 0)
        {
            Name = name;
            if (messages == null)
                return;

            // An ICollection lets AddRange size the list from its Count. Any other sequence gets a
            // preset capacity: with capacity 0 that is 5000, with capacity 200 it is 200.
            if (messages is ICollection)
                _messages.AddRange(messages);
            else
            {
                _messages.Capacity = capacity <= 0 ? 5000 : capacity;
                _messages.AddRange(messages);
            }
        }

        public void Load(string filePath, MessageFraming framing, ProgressDelegate progressDelegate)
        {
            // FileShare.ReadWrite lets other writers keep the file open while it is read. The
            // stream is handed to StreamSource, and this method never closes it.
            var stream = new StreamSource(filePath, new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite));
            // A null framing leaves the StreamSource with whatever framing it already has.
            if (framing != null)
            {
                stream.Framing = framing;
            }
            // Loading must finish before AdoptSource, because AdoptSource copies the messages the
            // source holds at that moment.
            stream.Load(progressDelegate);
            AdoptSource(stream);
        }

        public string Name { get; set; }
        public void Suspend()
        {
            _suppressed = true;
        }
        public void Resume()
        {
            _suppressed = false;
        }
        /// <summary>
        /// Built on every read and not under the lock. It concatenates the errors of all owned
        /// sources in order.
        /// </summary>
        public IEnumerable<string> LoadErrors { get { return _sources.SelectMany(c => c.LoadErrors); } }
        public IDictionary UserDictionary { get { return _userDictionary ?? (_userDictionary = new HybridDictionary(true)); } }
        public string Title
        {
            get
            {
                // With Name "a.hl7" and _orderBy "Date", Title returns "a.hl7 - orderby Date".
                if (_orderBy == null)
                    return Name;
                return string.Format("{0} - orderby {1}", Name, _orderBy);
            }
        }

        public string HL7StandardProfileName { get; set; }

        internal string _orderBy { get; set; }

        public void AdoptSource(IMessageSource source)
        {
            _dataLock.EnterWriteLock();
            try
            {
                // A source that is already owned is ignored entirely, with no messages copied and
                // no events raised.
                if (!_sources.Contains(source))
                {
                    source.Owner = this;
                    _sources.Add(source);
                    if (source.Messages.Count > 0)
                    {
                        // Capacity is set exactly to the combined size. For example, 100 existing
                        // messages plus 40 from the source gives 140.
                        _messages.Capacity = _messages.Count + source.Messages.Count;
                        _messages.AddRange(source.Messages);
                        // Raised with reset false, because messages were only appended. This runs
                        // inside the write lock, so handlers run while the lock is held.
                        OnCollectionChanged(false);
                    }
                    // SourceChanged fires for every newly adopted source, including one with no
                    // messages.
                    if (!_suppressed && SourceChanged != null)
                        SourceChanged(this, new MessageCollectionSourceChangedEventArgs());
                }
            }
            finally
            {
                _dataLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Copies only Encoding and StringReplacement into each owned source's framing. The
        /// messages are not touched here; listeners receive a reset event while the write lock is
        /// still held.
        /// </summary>
        public void ChangeCharacterEncoding(MessageFraming framing)
        {
            _dataLock.EnterWriteLock();
            try
            {
                OwnedSources.ForEach(c =>
                {
                    c.Framing.Encoding = framing.Encoding;
                    c.Framing.StringReplacement = framing.StringReplacement;
                });
                OnCollectionChanged(true);
            }
            finally
            {
                _dataLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns the live internal list without locking, so changes made through it bypass the
        /// lock and raise no events.
        /// </summary>
        public IList<IMessageSource> OwnedSources { get { return _sources; } }

        public bool HasTransferredSource { get; private set; }

        /// <summary>
        /// Only ownership moves. The source's messages stay in the other collection's message list,
        /// and no events are raised on either collection.
        /// </summary>
        public void TransferSource(MessageCollection from, IMessageSource source)
        {
            try
            {
                from._dataLock.EnterWriteLock();
                _dataLock.EnterWriteLock();
                from._sources.Remove(source);
                source.Owner = this;
                _sources.Add(source);
                HasTransferredSource = true;
            }
            finally
            {
                from._dataLock.ExitWriteLock();
                _dataLock.ExitWriteLock();
            }
        }

        public void Add(IMessage message)
        {
            _dataLock.EnterWriteLock();
            try
            {
                _messages.Add(message);
            }
            finally
            {
                _dataLock.ExitWriteLock();
            }
            // Raised after the lock is released, so handlers run without the lock held.
            OnCollectionChanged(false);
        }

        public void Add(IEnumerable<IMessage> messages, int capacity = 0)
        {
            _dataLock.EnterWriteLock();
            try
            {
                // For a sequence that is not an ICollection, room is reserved on top of the
                // current count. With 200 messages and capacity 0, capacity becomes 5200.
                if (!(messages is ICollection))
                    _messages.Capacity = _messages.Count + (capacity <= 0 ? 5000 : capacity);
                _messages.AddRange(messages);
            }
            finally
            {
                _dataLock.ExitWriteLock();
            }
            OnCollectionChanged(false);
        }

        public void AddRange(IEnumerable<IMessage> messages)
        {
            // Appends without clearing first.
            AddRange(messages, false);
        }

        public void AddRange(IEnumerable<IMessage> messages, bool reset)
        {
            _dataLock.EnterWriteLock();
            try
            {
                // When reset is true the whole list is replaced by the given messages.
                if (reset)
                    _messages.Clear();
                _messages.AddRange(messages);
            }
            finally
            {
                _dataLock.ExitWriteLock();
            }
            OnCollectionChanged(false);
        }

        public void Add(MessageCollection col)
        {
            // Passes the other collection's inner List, which is an ICollection, so no extra
            // capacity is reserved.
            Add(col._messages);
        }
        public void InsertRange(int index, IEnumerable<IMessage> messages)
        {
            _dataLock.EnterWriteLock();
            try
            {
                _messages.InsertRange(index, messages);
            }
            finally
            {
                _dataLock.ExitWriteLock();
            }
            // Reset is true because every later index shifts by the number inserted.
            OnCollectionChanged(true);
        }
        
        private void OnCollectionChanged(bool reset)
        {
            if (!_suppressed && CollectionChanged != null)
                CollectionChanged(this, new MessageCollectionChangedEventArgs(reset));
        }

        public void Insert(int index, IMessage message)
        {
            _dataLock.EnterWriteLock();
            try
            {
                _messages.Insert(index, message);
            }
            finally
            {
                _dataLock.ExitWriteLock();
            }
            // Reset is true, as in InsertRange, because later indices move.
            OnCollectionChanged(true);
        }

        public void Remove(IMessage message)
        {
            _dataLock.EnterWriteLock();
            try
            {
                // IndexOf finds the first equal entry, and only that entry is removed. If none is
                // found, the early return leaves the list as it was, and neither event nor the
                // modified flag is raised.
                var i = _messages.IndexOf(message);
                if (i < 0) return;
                _messages.RemoveAt(i);
                // Raised inside the write lock and carries the index the message had before
                // removal.
                if (!_suppressed && MessageDeleted != null)
                    MessageDeleted(this, new MessageDeletedEventArgs(i, message));
                _modified = true;
            }
            finally
            {
                _dataLock.ExitWriteLock();
            }
            OnCollectionChanged(true);
        }

        public void RemoveAt(int index)
        {
            _dataLock.EnterWriteLock();
            try
            {
                // The message is read only when a MessageDeleted handler exists. An index out of
                // range throws here, before anything is removed.
                var message = MessageDeleted == null ? null : _messages[index];
                _messages.RemoveAt(index);
                if (!_suppressed && message != null)
                    MessageDeleted(this, new MessageDeletedEventArgs(index, message));
                _modified = true;
            }
            finally
            {
                _dataLock.ExitWriteLock();
            }
            OnCollectionChanged(true);
        }

        public void Clear()
        {
            _dataLock.EnterWriteLock();
            try
            {
                // Does not set _modified and raises no MessageDeleted events.
                _messages.Clear();
            }
            finally
            {
                _dataLock.ExitWriteLock();
            }
            OnCollectionChanged(true);
        }

        public void RemoveAll(Predicate<IMessage> predicate)
        {
            _dataLock.EnterWriteLock();
            try
            {
                // Removes every match, but does not set _modified and raises no MessageDeleted
                // events.
                _messages.RemoveAll(predicate);
            }
            finally
            {
                _dataLock.ExitWriteLock();
            }
            OnCollectionChanged(true);
        }

        public int IndexOf(IMessage message)
        {
            _dataLock.EnterReadLock();
            try
            {
                return _messages.IndexOf(message);
            }
            finally
            {
                _dataLock.ExitReadLock();
            }
        }

        public int Count
        {
            get
            {
                _dataLock.EnterReadLock();
                try
                {
                    return _messages.Count;
                }
                finally
                {
                    _dataLock.ExitReadLock();
                }
            }
        }

        public IMessage this[int i]
        {
            get
            {
                _dataLock.EnterReadLock();
                try
                {
                    return _messages[i];
                }
                finally
                {
                    _dataLock.ExitReadLock();
                }
            }
        }

        public bool HasModifications()
        {
            // Read without the lock. Otherwise every message is scanned for its Modified flag
            // under a read lock.
            if (_modified)
                return true;
            _dataLock.EnterReadLock();
            try
            {
                return _messages.Any(c => c.Modified);
            }
            finally
            {
                _dataLock.ExitReadLock();
            }
        }

        /// <summary>
        /// The caller must pair this with EndBatchWrite on the same thread. Until then, every other
        /// thread is blocked from reading or writing the collection.
        /// </summary>
        public void BeginBatchWrite()
        {
            _dataLock.EnterWriteLock();
        }

        public void EndBatchWrite()
        {
            _dataLock.ExitWriteLock();
        }

        /// <summary>
        /// Must be paired with EndBatchRead on the same thread.
        /// </summary>
        public void BeginBatchRead()
        {
            _dataLock.EnterReadLock();
        }

        public void EndBatchRead()
        {
            _dataLock.ExitReadLock();
        }

        public IEnumerator<IMessage> GetEnumerator()
        {
            _dataLock.EnterReadLock();
            try
            {
                // Enumerates a copy taken under the read lock. Iteration then runs outside the
                // lock and is not invalidated by later edits.
                return _messages.ToList().GetEnumerator();
            }
            finally
            {
                _dataLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Reverse walks down from startIndex: startIndex 9 with count 3 yields items 9, 8 and 7.
        /// Forward with startIndex 2 and count 3 yields items 2, 3 and 4. An index out of range
        /// throws, and the finally block still releases the lock.
        /// </summary>
        public List<IMessage> GetRange(int startIndex, int count, bool reverse)
        {
            var ret = new List<IMessage>(count);
            _dataLock.EnterReadLock();
            try
            {
                if (reverse)
                {
                    var minIndex = startIndex - count + 1;
                    for (var i = startIndex; i >= minIndex; i--)
                        ret.Add(_messages[i]);
                }
                else
                {
                    var maxIndex = startIndex + count;
                    for (var i = startIndex; i < maxIndex; i++)
                        ret.Add(_messages[i]);
                }
            }
            finally
            {
                _dataLock.ExitReadLock();
            }
            return ret;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Close()
        {
            // Close and Dispose are the same operation.
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        public override string ToString()
        {
            return Title;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Any call after the first returns immediately.
            if (_disposed)
                return;
            if (disposing)
            {
                try
                {
                    _dataLock.EnterWriteLock();
                    _disposed = true;
                    // Owned sources are closed before both lists are emptied. No change events are
                    // raised during disposal.
                    _sources.ForEach(c => c.Close());
                    _sources.Clear();
                    _messages.Clear();
                }
                finally
                {
                    _dataLock.ExitWriteLock();
                }
            }
        }

        public void LoadNewMessages(ProgressDelegate progressDelegate)
        {
            try
            {
                _dataLock.EnterWriteLock();
                var messagesChanged = false;
                // For each owned source, NoChange leaves the list alone. MessagesRemoved drops
                // every message whose Source is that source. Any other result removes the single
                // returned message, if there is one. In both changed cases, everything in
                // source.Messages is then appended to the end.
                foreach (var source in _sources)
                {
                    IMessage message;
                    var retVal = source.LoadNewMessages(progressDelegate, out message);
                    if (retVal != LoadNewMessagesReturnType.NoChange)
                    {
                        messagesChanged = true;
                        if (retVal == LoadNewMessagesReturnType.MessagesRemoved)
                            _messages.RemoveAll(c => ReferenceEquals(c.Source, source));
                        else if (message != null)
                            _messages.Remove(message);
                        _messages.AddRange(source.Messages);
                    }
                }
                // One reset event covers all sources. It is raised while the write lock is still
                // held.
                if (messagesChanged)
                    OnCollectionChanged(true);
            }
            finally
            {
                _dataLock.ExitWriteLock();
            }
        }
    }
}
