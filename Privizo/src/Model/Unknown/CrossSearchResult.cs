/*
 * One page of cross-search results. TakeCount is the number of items in this page and Count is the
 * total after filtering but before paging, so 250 matches give Count 250 and TakeCount 100 on the
 * first page. Null values give an empty page.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Privizo.Model.Unknown
{
    public class CrossSearchResult
    {
        public ReadOnlyCollection<CrossSearchItemAdapter> ResultEntities { get; }
        public int TakeCount { get; }
        public int Count { get; }

        public static CrossSearchResult Empty => new CrossSearchResult(Enumerable.Empty<CrossSearchItemAdapter>(), 0);

        public CrossSearchResult(IEnumerable<CrossSearchItemAdapter> values, int totalCount)
        {
            ResultEntities = values?.ToList().AsReadOnly() ?? new List<CrossSearchItemAdapter>().AsReadOnly();
            TakeCount = ResultEntities.Count();
            Count = totalCount;
        }
    }
}
