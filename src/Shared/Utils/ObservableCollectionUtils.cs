/*
 * Rebuilds an observable collection into a filtered, key-sorted list using single-item removes,
 * moves and inserts, so observers see small changes instead of one reset. Update removes unwanted
 * items first, then fixes each target position in turn, using IndexOf to find items further down.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Shared.Utils
{
    /// <summary>
    /// Helper functions for observable collections.
    /// </summary>
    public static class ObservableCollectionUtils
    {
        /// <summary>
        /// Changes <paramref name="collection"/> in place (removing, inserting and moving single items) until it holds
        /// the <paramref name="items"/> passing <paramref name="filter"/>, ordered by <paramref name="key"/>.
        /// </summary>
        public static void Update<T>(this ObservableCollection<T> collection, IEnumerable<T> items, Func<T, bool> filter, Func<T, int> key)
        {
            var comparer = EqualityComparer<T>.Default;
            // OrderBy is stable, so items with equal keys keep their order from items.
            var target = items.Where(filter).OrderBy(key).ToList();
            var wanted = new HashSet<T>(target, comparer);

            // Walks backwards so each RemoveAt leaves the indices still to visit unchanged.
            for (var i = collection.Count - 1; i >= 0; i--)
            {
                if (!wanted.Contains(collection[i]))
                {
                    collection.RemoveAt(i);
                }
            }

            for (var i = 0; i < target.Count; i++)
            {
                if (i < collection.Count && comparer.Equals(collection[i], target[i]))
                {
                    continue;
                }

                // Positions before i already match and index i just failed, so the search starts
                // at i+1. Example: [A,C] to [C,A]: at i=0, C is found at 1 and moved to 0.
                var j = IndexOf(collection, target[i], i + 1, comparer);
                if (j >= 0)
                {
                    collection.Move(j, i);
                }
                else
                {
                    collection.Insert(i, target[i]);
                }
            }

            // Drops surplus copies: [A,A] to [A] matches index 0, and the extra A goes here.
            while (collection.Count > target.Count)
            {
                collection.RemoveAt(collection.Count - 1);
            }
        }

        private static int IndexOf<T>(ObservableCollection<T> collection, T item, int start, IEqualityComparer<T> comparer)
        {
            for (var i = start; i < collection.Count; i++)
            {
                if (comparer.Equals(collection[i], item))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
