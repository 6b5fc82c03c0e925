/*
 * A buffer-backed Reader that, on OnSend, hands all of its buffered content to a callback and then
 * signals that the data was consumed.
 */
using System;
using Alrora.Core;

namespace Alrora.Share
{
    internal sealed class BufferReader : Reader
    {
        private readonly Action<byte[], int, int> dataRequested;
        private readonly Action dataRequestedConsumed;

        internal BufferReader(Action<byte[], int, int> dataRequested, Action dataRequestedConsumed, int capacity)
            : base(capacity)
        {
            this.dataRequested = dataRequested;
            this.dataRequestedConsumed = dataRequestedConsumed;
        }

        internal bool OnSend()
        {
            Action<byte[], int, int> requestCallback = dataRequested;
            var buffer = GetBuffer();
            var offset = 0;
            var count = Count;
            // The callback receives everything buffered so far: the buffer from offset 0 for the
            // current Count.
            requestCallback(buffer, offset, count);
            // Count is reset before the consumed callback runs, so that callback already sees zero
            // buffered bytes.
            Count = 0;
            dataRequestedConsumed();
            return true;
        }
    }
}
