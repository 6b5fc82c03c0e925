using System.Collections.Generic;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Provides comparison and hash services for <see cref="IMessage"/> objects stored in Hashtables and HashSets
    /// </summary>
    public class IMessageComparer : IEqualityComparer<IMessage>
    {
        /// <summary>
        /// Performs equality checks on IMessage objects by reference, or by position, size and data
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns>True if the two messages are the same object or have the same position, size and data, false otherwise</returns>
        public bool Equals(IMessage x, IMessage y)
        {
            // Two nulls match here; one null argument fails on the member access below.
            if (object.ReferenceEquals(x, y))
            {
                return true;
            }

            // Position and Size are compared before Data so cheap mismatches end the check early.
            if (x.Position == y.Position && x.Size == y.Size && x.Data == y.Data)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fetches a hash code for the message passed in
        /// </summary>
        /// <param name="message"></param>
        /// <returns>A non-cryptographic hash value for this message</returns>
        public int GetHashCode(IMessage message)
        {
            // Messages that are equal under Equals have equal Size and Position, so they hash
            // alike. C# masks an int shift count to its low five bits, so Position 20 gives a
            // shift of 34 & 31 = 2.
            return message.Size << (14 + (int)message.Position);
        }
    }
}
