/*
 * Declares a reader that hands its messages to callers as an enumerable sequence.
 */
using System.Collections.Generic;

namespace Alrora.Core.Internal
{
    public interface IMessageReader
    {
        IEnumerable<IMessage> GetEnumerator();
    }
}
