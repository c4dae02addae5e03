/*
 * Finds the items whose texts (their string and text-element properties) contain every
 * space-separated word of a search, ignoring case, width and kana type.
 */
using Privizo.Common.Utility;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.SearchTargets;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Privizo.Core.StackData
{
    public abstract class BaseSearcher<T> where T : ISearchTarget
    {
        private readonly IEnumerable<T> items;

        protected BaseSearcher(IEnumerable<T> items)
        {
            this.items = items;
        }

        public IEnumerable<T> Search(string searchWord, CancellationToken token)
        {
            // Splits on both the ASCII space and the full-width space, so a null, empty or blank
            // search gives no words, and the All check below then keeps every item.
            var words = (searchWord ?? string.Empty).Split(new[] { ' ', '　' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Public properties are read from the declared type T, not each item's runtime type.
            var properties = typeof(T).GetProperties().Where(x => x.PropertyType == typeof(string) || typeof(StringValueBaseElement).IsAssignableFrom(x.PropertyType)).ToArray();
            var result = new List<T>();
            foreach (var item in items)
            {
                // Cancelling throws here, and the partly built list is dropped.
                token.ThrowIfCancellationRequested();
                var texts = properties.Select(x => x.GetValue(item)?.ToString()).Where(x => x != null).ToArray();
                // Words may match different properties: "foo bar" keeps an item whose one text
                // contains "FOO" and another contains "bar".
                if (words.All(word => texts.Any(text => text.IsContainsIgnoreCaseWidthKana(word))))
                {
                    result.Add(item);
                }
            }
            return result;
        }
    }
}
