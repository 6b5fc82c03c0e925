/*
 * Treats two messages as equal when they are the same object or share Position, Size and Data,
 * with Data compared by ==.
 */
using System.Collections.Generic;

namespace Alrora.Core
{
    public class IMessageComparer : IEqualityComparer<IMessage>
    {
        public bool Equals(IMessage x, IMessage y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x.Position != y.Position) return false;
            if (x.Size != y.Size) return false;
            return x.Data == y.Data;
        }

        public int GetHashCode(IMessage message)
        {
            // Shifts Size left by 14 plus Position. C# masks the shift count to its low five bits,
            // and equal messages share both inputs, so they hash alike.
            return message.Size << (14 + (int)message.Position);
        }
    }
}
