/*
 * Pairs a price table header with its latest stacked time, and the header must not be null.
 */
using System;
using Privizo.Core.StackData;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities
{
    public class PriceTableListItemAdapter
    {
        public PriceTableHeaderEntity PriceTable { get; }
        public DateTime LatestStackedDateTime { get; }

        public PriceTableListItemAdapter(PriceTableHeaderEntity priceTable, DateTime? latestStackedDateTime)
        {
            PriceTable = priceTable ?? throw new ArgumentNullException();
            // A missing time becomes DateTime.MinValue, so the property is never null and compares
            // earlier than any real time.
            LatestStackedDateTime = latestStackedDateTime ?? DateTime.MinValue;
        }
    }
}
