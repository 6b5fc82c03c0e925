using System.Text;

namespace Alrora.Core
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Removes up to count characters from the end and returns the builder for chaining.
        /// </summary>
        public static StringBuilder RemoveFromEnd(this StringBuilder sb, int count)
        {
            if (count > sb.Length) count = sb.Length;
            if (count > 0) sb.Length -= count;
            return sb;
        }
    }
}
