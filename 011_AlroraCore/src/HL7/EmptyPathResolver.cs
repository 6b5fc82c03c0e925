/*
 * Resolves every HL7 path to an empty string and a not-found result.
 */
namespace Alrora.Core.HL7
{
    public class EmptyPathResolver : IPathResolver
    {
        public SeekResult TryGet(HL7Path path, out string val)
        {
            val = string.Empty;
            return SeekResult.NotFound;
        }
    }
}
