/*
 * Builds a HashSet from a sequence; duplicates collapse, and a null comparer means default
 * equality.
 */
using System.Collections.Generic;

namespace Cherry.Extension
{
    public static class HaseSetExt
    {
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer = null)
        {
            return new HashSet<T>(source, comparer);
        }
    }
}
