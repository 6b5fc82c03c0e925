using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace Alrora.Core
{
    /// <summary>
    /// An ObservableCollection that may be changed from any thread: every change is carried out on
    /// the dispatcher that owns the bound views, so CollectionChanged is always raised on that
    /// thread. Notifications can be suspended for bulk changes; ResumeEvents then raises one Reset.
    /// </summary>
    public class SafeObservable<T> : ObservableCollection<T>
    {
        private readonly Dispatcher m_Dispatcher;
        private bool m_IsNotifySuspended;

        public SafeObservable(Dispatcher dispatcher, IEnumerable<T> items = null)
        {
            m_Dispatcher = dispatcher ?? Dispatcher.CurrentDispatcher;
            if (items != null)
                foreach (var item in items)
                    Items.Add(item);
        }

        /// <summary>
        /// Creates the collection on the dispatcher's thread when called from another thread.
        /// </summary>
        public static SafeObservable<T> CreateSafeObservable(Dispatcher dispatcher, IEnumerable<T> items = null)
        {
            if (dispatcher != null && !dispatcher.CheckAccess())
                return dispatcher.Invoke(() => new SafeObservable<T>(dispatcher, items));
            return new SafeObservable<T>(dispatcher, items);
        }

        /// <summary>
        /// Makes the collection hold exactly the given items: members without an equal item are
        /// removed, items without an equal member are added, and equal members are kept as they are.
        /// </summary>
        public void SyncUp(IEnumerable<T> items, IEqualityComparer<T> comparer)
        {
            var wanted = new List<T>(items);
            for (int i = Count - 1; i >= 0; i--)
            {
                T member = this[i];
                if (!wanted.Exists(w => comparer.Equals(member, w)))
                    RemoveAt(i);
            }
            foreach (var item in wanted)
            {
                bool present = false;
                foreach (var member in this)
                    if (comparer.Equals(member, item)) { present = true; break; }
                if (!present)
                    Add(item);
            }
        }

        public Dispatcher Dispatcher => m_Dispatcher;

        public bool IsNotifySuspended => m_IsNotifySuspended;

        public void SuspendEvents()
        {
            m_IsNotifySuspended = true;
        }

        public void ResumeEvents()
        {
            m_IsNotifySuspended = false;
            Run(() => OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)));
        }

        protected void Run(Action action)
        {
            if (m_Dispatcher.CheckAccess())
                action();
            else
                m_Dispatcher.Invoke(action);
        }

        protected override void InsertItem(int index, T item)
        {
            Run(() => base.InsertItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            Run(() => base.RemoveItem(index));
        }

        protected override void SetItem(int index, T item)
        {
            Run(() => base.SetItem(index, item));
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            Run(() => base.MoveItem(oldIndex, newIndex));
        }

        protected override void ClearItems()
        {
            Run(() => base.ClearItems());
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (m_IsNotifySuspended) return;
            base.OnCollectionChanged(e);
        }
    }
}
