/*
 * Extension methods the view models call on their item lists: run an action on each item, and
 * dispose every item of a list of view models before the list is cleared.
 */
using System;
using System.Collections.Generic;

namespace Privizo.Common
{
    public static class CollectionExtension
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        public static void Dispose<T>(this IEnumerable<T> items) where T : IDisposable
        {
            foreach (var item in items)
            {
                item.Dispose();
            }
        }
    }
}
