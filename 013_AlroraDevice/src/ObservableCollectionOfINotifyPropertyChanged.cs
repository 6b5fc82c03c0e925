using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Alrora.Device
{
    /// <summary>
    /// A collection that also reports the property changes of its items through its own
    /// PropertyChanged event.
    /// </summary>
    public class ObservableCollectionOfINotifyPropertyChanged<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public ObservableCollectionOfINotifyPropertyChanged()
        {
        }

        public ObservableCollectionOfINotifyPropertyChanged(IEnumerable<T> items)
        {
            foreach (var item in items) Add(item);
        }

        public new event PropertyChangedEventHandler PropertyChanged
        {
            add { base.PropertyChanged += value; }
            remove { base.PropertyChanged -= value; }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (T item in e.OldItems) item.PropertyChanged -= ItemPropertyChanged;
            }
            if (e.NewItems != null)
            {
                foreach (T item in e.NewItems) item.PropertyChanged += ItemPropertyChanged;
            }
            base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            foreach (var item in this) item.PropertyChanged -= ItemPropertyChanged;
            base.ClearItems();
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e);
        }
    }
}
