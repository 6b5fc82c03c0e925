namespace Alrora.Client
{
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;

    /// <summary>
    /// An observable collection whose change notifications can be held back: between BeginUpdate
    /// and EndUpdate no CollectionChanged is raised, and EndUpdate raises one Reset for all the
    /// changes made meanwhile.
    /// </summary>
    public class DeferrableObservableCollection<T> : ObservableCollection<T>
    {
        private int m_UpdateCount;
        private bool m_Changed;

        public void BeginUpdate()
        {
            m_UpdateCount++;
        }

        public void EndUpdate()
        {
            if (m_UpdateCount == 0 || --m_UpdateCount > 0 || !m_Changed)
                return;
            m_Changed = false;
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (m_UpdateCount > 0)
            {
                m_Changed = true;
                return;
            }
            base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (m_UpdateCount > 0)
                return;
            base.OnPropertyChanged(e);
        }
    }
}
