/*
 * Flattens several source ObservableCollection<T> instances into this one observable collection so
 * a single binding can show all their items. Each added source is copied in with notifications
 * suspended, and its add, remove and reset events are then mirrored into the flattened list.
 * Tracker and SafeTracker sources also forward per-item property changes through MemberChanged.
 * Attaching another container adds its current sources and follows its later source additions and
 * removals. SuspendEvents and ResumeEvents bracket bulk work, and ResumeEvents always fires a
 * Reset.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;


namespace Alrora.Core
{
    // Common Implementation of a userdata class which can be used to bind Collection data
    public class ObservableContainer<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        /// <summary>
        /// The sources in the order they were added; the flattened items are their concatenation,
        /// so an item held by two sources appears twice.
        /// </summary>
        private readonly ObservableCollection<ObservableCollection<T>> _collections;
        public EventHandler<NotifyCollectionChangedEventArgs> ContainerCollectionChanged;
        // member changed is raised when a class or struct in a collection raises a property changed event
        public EventHandler<PropertyChangedEventArgs> MemberChanged;
        /// <summary>
        /// While true, collection notifications are dropped rather than queued, and listeners catch
        /// up only through the Reset that ResumeEvents sends.
        /// </summary>
        private bool _isNotifySuspended;
        public ObservableContainer(IEnumerable<ObservableCollection<T>> collections = null)
        {
            _collections = new ObservableCollection<ObservableCollection<T>>();

            // The initial sources are added before this container subscribes to its own
            // Collections, so they raise no ContainerCollectionChanged.
            collections?.ForEach(AddCollection);
            _collections.CollectionChanged += RaiseContainerCollectionChanged;
        }

        public static ObservableContainer<T> CreateContainer(Dispatcher dispatcher)
        {
            // Off the dispatcher's thread, construction is marshalled through Invoke, so the
            // container is created on that thread.
            if (!dispatcher.CheckAccess())
                return dispatcher.Invoke(() => new ObservableContainer<T>());
            return new ObservableContainer<T>();
        }

        public void AddCollection(ObservableCollection<T> col)
        {
            // The source is registered first, and its items are then copied under suspension: a
            // source of 3 items gives 3 silent Add calls and one Reset notification.
            _collections.Add(col);
            SuspendEvents();
            col.ForEach(Add);
            // The subscription comes after the copy, so the copy loop is not mirrored a second
            // time.
            col.CollectionChanged += OnCollectionItemsChanged;
            ResumeEvents();
            if (col is Tracker<T> tracker)
                tracker.MemberPropertyChanged += OnMemberChanged;
            if (col is SafeTracker<T> safeTracker)
                safeTracker.MemberPropertyChanged += OnMemberChanged;

        }
        // adds an existing observable container
        public void AddCollection(ObservableContainer<T> col)
        {
            foreach (var item in col.Collections)
                AddCollection(item);
            // Only the other container's later source changes are followed; its current items
            // arrived through the sources added above.
            col.ContainerCollectionChanged+= OnContainerCollectionChanged;
        }

        public void RemoveCollection(ObservableCollection<T> col)
        {
            // Removing a handler that was never attached does nothing, so unsubscribing before the
            // membership check does no harm.
            col.CollectionChanged -= OnCollectionItemsChanged;
            if(_collections.Contains(col))
            {
                // Items are removed one at a time with notifications on, so listeners see one
                // Remove each. Remove takes the first equal item, so an item shared by two sources
                // keeps one copy.
                col.ForEach(OnCollectionItemRemove);
                _collections.Remove(col);
                if (col is Tracker<T> tracker)
                    tracker.MemberPropertyChanged -= OnMemberChanged;
                if (col is SafeTracker<T> safeTracker)
                    safeTracker.MemberPropertyChanged -= OnMemberChanged;
            }
        }
        public void RemoveCollection(ObservableContainer<T> col)
        {
            foreach (var item in col.Collections)
                RemoveCollection(item);
            col.ContainerCollectionChanged -= OnContainerCollectionChanged;
        }

        private void OnContainerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
                foreach (ObservableCollection<T> item in e.NewItems.Cast<SafeObservable<T>>())
                    AddCollection(item);
            if (e.Action == NotifyCollectionChangedAction.Remove)
                foreach (ObservableCollection<T> item in e.OldItems.Cast<SafeObservable<T>>())
                    RemoveCollection(item);
        }
        private void OnMemberChanged(object sender, PropertyChangedEventArgs e)
        {
            MemberChanged?.Invoke(sender, e);
        }

        public ObservableCollection<ObservableCollection<T>>  Collections => _collections;

        // These two methods are provided to turn off notifications. Useful when performing a large programmed addition to the ObservableCollection or when recieving a ContainerCollectionChanged event.
        public void SuspendEvents()
        {
            _isNotifySuspended = true;
        }
        public void ResumeEvents()
        {
            _isNotifySuspended = false;
            // The flag is cleared before the Reset is raised, so the Reset is not swallowed; it is
            // sent even when nothing changed.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool IsNotifySuspended => _isNotifySuspended;

        private void OnCollectionItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added items are appended at the end whatever their index in the source, so the order
            // here can differ from source order after an insert.
            if (e.Action == NotifyCollectionChangedAction.Add)
                foreach (var item in e.NewItems.Cast<T>())
                    Add(item);
            if (e.Action == NotifyCollectionChangedAction.Remove)
                foreach (var item in e.OldItems.Cast<T>())
                    Remove(item);
            // A reset from a source collection rebuilds the flattened items from all source
            // collections before the reset is forwarded.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // The previous flag is restored afterwards, so a reset inside an outer
                // SuspendEvents keeps suspension. The forwarded reset also passes through
                // OnCollectionChanged and is dropped if still suspended.
                var wasSuspended = _isNotifySuspended;
                _isNotifySuspended = true;
                Clear();
                foreach (var collection in _collections)
                    collection.ForEach(Add);
                _isNotifySuspended = wasSuspended;
                OnCollectionChanged(e);
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The base class's own Add and Remove notifications pass here too, so suspension
            // silences them all. PropertyChanged for Count and the indexer goes through a separate
            // path and still fires.
            if(_isNotifySuspended)
                return;
            base.OnCollectionChanged(e);
        }

        private void RaiseContainerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The sender is the Collections list of sources, not this container.
            ContainerCollectionChanged?.Invoke(sender, e);
        }

        private void OnCollectionItemRemove(T item)
        {
            Remove(item);
        }
    }
}
