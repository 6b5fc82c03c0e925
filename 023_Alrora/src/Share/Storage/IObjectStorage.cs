/*
 * Asynchronous storage contract writing and reading a byte range of a buffer.
 */
using System.Threading.Tasks;

namespace Alrora.Share.Storage
{
    public interface IObjectStorage
    {
        Task<long> WriteAsync(byte[] buffer, int offset, int count);
        Task<int> ReadAsync(byte[] buffer, int offset, int count);
    }
}
