/*
 * Event data for a change to a message collection, carrying a ForceUpdate flag that is fixed at
 * construction.
 */
using System;

namespace Alrora.Core
{
    public class MessageCollectionChangedEventArgs : EventArgs
    {
        private Boolean _forceUpdate;
        public Boolean ForceUpdate
        {
            get => _forceUpdate;
            private set => _forceUpdate = value;
        }

        public MessageCollectionChangedEventArgs(Boolean forceUpdate)
        {
            ForceUpdate = forceUpdate;
        }
    }
}
