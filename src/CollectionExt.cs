/*
 * Small helpers over sequences and collections: run an action on each element, iterate until a
 * callback asks to stop, swap a null sequence for an empty one, and check a collection for null or
 * empty, either reporting the result or throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Cherry.Extension
{
    public static class CollectionExt
    {
        /// <summary>
        /// supperting each element
        /// </summary>
        /// <example>
        ///   sourceTables.ForEach(table=> table.AcceptChanges());
        /// </example>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // The source is enumerated once, in order; if action throws, the loop ends and later
            // elements are never visited.
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Returning true from func stops the loop right after that element, and false moves on, so
        /// a callback that always returns false visits every element.
        /// </summary>
        public static void ForEachOrBreak<T>(this IEnumerable<T> source, Func<T, bool> func)
        {
            foreach (var item in source)
            {
                var isBreak = func(item);
                if (isBreak)
                    break;
            }
        }

        /// <example>
        ///   foreach (var message in messages.OrEmptyIfNull())
        /// </example>
        public static IEnumerable<T> OrEmptyIfNull<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        public static bool IsEmptyOrNull<T>(this ICollection<T> source)
        {
            // Null is tested first, so the short-circuit keeps Any() from ever seeing a null
            // source.
            if (source == null || !source.Any())
                return true;

            return false;
        }

        public static ICollection<T> ThrowIfEmptyOrNull<T>(this ICollection<T> source, string parameterName)
        {
            // An empty but non-null collection also raises ArgumentNullException, carrying
            // parameterName.
            if (IsEmptyOrNull(source))
                throw new ArgumentNullException(parameterName);

            return source;
        }
    }
}
