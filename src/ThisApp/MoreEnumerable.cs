/*
 * Adds a DistinctBy extension that keeps the first element for each key and drops later ones,
 * using an optional key comparer.
 */
using System;
using System.Collections.Generic;


namespace LanvoRo.ThisApp
{
    public static class MoreEnumerable
    {
        public static IEnumerable<TSource> CusDistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            return source.CusDistinctBy<TSource, TKey>(keySelector, null);
        }

        public static IEnumerable<TSource> CusDistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (keySelector == null) throw new ArgumentNullException("keySelector");

            // The iterator lives in a local function, so the null checks run as soon as this is
            // called rather than when enumeration begins.
            return DistinctByImpl();

            IEnumerable<TSource> DistinctByImpl()
            {
                // A null comparer makes the HashSet use the default equality for TKey.
                HashSet<TKey> knownKeys = new HashSet<TKey>(comparer);

                foreach (TSource element in source)
                {
                    // Add returns false for a key it has already seen. Keyed by first letter,
                    // "apple", "avocado", "bean" gives "apple", "bean".
                    if (knownKeys.Add(keySelector(element)))
                    {
                        yield return element;
                    }
                }
            }
        }
    }
}
