using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Threading;

namespace Alrora.Core
{
    /// <summary>
    /// An ObservableCollection that also passes on the PropertyChanged events of its members
    /// through MemberPropertyChanged, so a configuration can tell when an item inside a list was
    /// edited.
    /// </summary>
    public class Tracker<T> : ObservableCollection<T>
    {
        public event PropertyChangedEventHandler MemberPropertyChanged;

        public Tracker()
        {
        }

        public Tracker(IEnumerable<T> items)
        {
            if (items != null)
                foreach (var item in items)
                    Add(item);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Hook(item);
        }

        protected override void SetItem(int index, T item)
        {
            Unhook(this[index]);
            base.SetItem(index, item);
            Hook(item);
        }

        protected override void RemoveItem(int index)
        {
            Unhook(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                Unhook(item);
            base.ClearItems();
        }

        private void Hook(T item)
        {
            if (item is INotifyPropertyChanged npc)
                npc.PropertyChanged += OnMemberPropertyChanged;
        }

        private void Unhook(T item)
        {
            if (item is INotifyPropertyChanged npc)
                npc.PropertyChanged -= OnMemberPropertyChanged;
        }

        private void OnMemberPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MemberPropertyChanged?.Invoke(sender, e);
        }
    }

    /// <summary>
    /// The thread-safe form of Tracker: a SafeObservable that passes on its members'
    /// PropertyChanged events through MemberPropertyChanged.
    /// </summary>
    public class SafeTracker<T> : SafeObservable<T>
    {
        public event PropertyChangedEventHandler MemberPropertyChanged;

        public SafeTracker(Dispatcher dispatcher, IEnumerable<T> items = null)
            : base(dispatcher)
        {
            if (items != null)
                foreach (var item in items)
                    Add(item);
        }

        /// <summary>
        /// Creates the collection on the dispatcher's thread when called from another thread.
        /// </summary>
        public static SafeTracker<T> CreateSafeTracker(Dispatcher dispatcher, IEnumerable<T> items = null)
        {
            if (dispatcher != null && !dispatcher.CheckAccess())
                return dispatcher.Invoke(() => new SafeTracker<T>(dispatcher, items));
            return new SafeTracker<T>(dispatcher, items);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Hook(item);
        }

        protected override void SetItem(int index, T item)
        {
            Unhook(this[index]);
            base.SetItem(index, item);
            Hook(item);
        }

        protected override void RemoveItem(int index)
        {
            Unhook(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                Unhook(item);
            base.ClearItems();
        }

        private void Hook(T item)
        {
            if (item is INotifyPropertyChanged npc)
                npc.PropertyChanged += OnMemberPropertyChanged;
        }

        private void Unhook(T item)
        {
            if (item is INotifyPropertyChanged npc)
                npc.PropertyChanged -= OnMemberPropertyChanged;
        }

        private void OnMemberPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MemberPropertyChanged?.Invoke(sender, e);
        }
    }
}
