/*
 * Extension helpers for ICollection<T>: add many items, or remove the matching items and return
 * how many were removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Common.Utility
{
    /// <summary>
    /// コレクションへの一括追加・条件削除
    /// </summary>
    public static class CollectionExtension
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            // Copied to an array first, so a query over this same collection can be added safely
            // during the loop.
            foreach (var item in items.ToArray())
            {
                collection.Add(item);
            }
        }

        public static int RemoveAll<T>(this ICollection<T> collection, Func<T, bool> predicate = null)
        {
            // A null predicate removes every item.
            var targets = collection.Where(predicate ?? (x => true)).ToArray();
            foreach (var item in targets)
            {
                collection.Remove(item);
            }
            return targets.Length;
        }
    }
}
