using System;
using Alrora.Core;

namespace Alrora.Device
{
    /// <summary>
    /// Provides data that relates to a message changed event.
    /// </summary>
    public class MessageChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Either message may be null, for example when a viewer first receives a message or is
        /// cleared; nothing here checks.
        /// </summary>
        object _oldMessage, _newMessage;
        IMessageViewer _viewer;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageChangedEventArgs"/> class.
        /// </summary>
        /// <param name="oldMessage">The old message.</param>
        /// <param name="newMessage">The new message.</param>
        /// <param name="viewer">The viewer that changed.</param>
        public MessageChangedEventArgs(object oldMessage, object newMessage, IMessageViewer viewer)
        {
            // Stored exactly as passed with no copying, so handlers see the same instances the
            // viewer held.
            OldMessage = oldMessage;
            NewMessage = newMessage;
            Viewer = viewer;
        }

        /// <summary>
        /// Gets or sets the old message used by the viewer.
        /// </summary>
        /// <value>The old message.</value>
        public object OldMessage
        {
            get { return _oldMessage; }
            private set { _oldMessage = value; }
        }

        /// <summary>
        /// Gets or sets the new message used by viewer.
        /// </summary>
        /// <value>The new message.</value>
        public object NewMessage
        {
            get { return _newMessage; }
            private set { _newMessage = value; }
        }

        /// <summary>
        /// Gets or sets the viewer that changed.
        /// </summary>
        /// <value>The viewer.</value>
        public IMessageViewer Viewer
        {
            get { return _viewer; }
            private set { _viewer = value; }
        }
    }
}
