/*
 * Pairs a search item with the last time it was stacked. A null time becomes DateTime.MinValue,
 * and a null item throws ArgumentNullException.
 */
using System;
using Privizo.Core.StackData;

namespace Privizo.Model.Unknown
{
    public class CrossSearchItemAdapter
    {
        public ICrossSearchItem Item { get; }
        public DateTime LatestStackedDateTime { get; }

        public CrossSearchItemAdapter(ICrossSearchItem item, DateTime? latestStackedDateTime)
        {
            Item = item ?? throw new ArgumentNullException();
            LatestStackedDateTime = latestStackedDateTime ?? DateTime.MinValue;
        }
    }
}
