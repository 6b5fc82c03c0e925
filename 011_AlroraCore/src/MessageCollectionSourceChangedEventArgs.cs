/*
 * Event data with no payload, signalling that a message collection's source changed.
 */
using System;

namespace Alrora.Core
{
    public class MessageCollectionSourceChangedEventArgs : EventArgs
    {
        public MessageCollectionSourceChangedEventArgs()
        {
        }
    }
}
