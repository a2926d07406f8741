/*
 * Reorders or filters an ObservableCollection in place by clearing it and adding back the kept
 * items.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Shared.Utils
{
    public static class SortUtils
    {
        public static void Sort<TSource, TKey>(this ObservableCollection<TSource> source, Func<TSource, TKey> keySelector)
        {
            // Sorts in descending key order; the list is built before Clear because the query
            // reads from source lazily.
            var sortedList = source.OrderByDescending(keySelector).ToList();

            // Observers see a reset followed by one add per item.
            source.Clear();
            foreach (var s in sortedList)
            {
                source.Add(s);
            }
        }

        public static void Filter<TSource>(this ObservableCollection<TSource> source, Func<TSource, bool> filterSelector)
        {
            // Keeps matching items in their existing order.
            var filteredList = source.Where(filterSelector).ToList();

            source.Clear();
            foreach (var s in filteredList)
            {
                source.Add(s);
            }
        }
    }
}
