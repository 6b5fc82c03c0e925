using System.Collections.Generic;

namespace Alrora.Core
{
    /// <summary>
    /// Companion of the StartsWith list extension for a match at an offset.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>True when the items from startIndex on begin with array</summary>
        public static bool StartsWith<T>(this IList<T> thisArray, int startIndex, IList<T> array)
        {
            if (startIndex < 0 || thisArray.Count - startIndex < array.Count)
                return false;
            for (int i = 0; i < array.Count; i++)
            {
                if (!thisArray[startIndex + i].Equals(array[i]))
                    return false;
            }
            return true;
        }
    }
}
