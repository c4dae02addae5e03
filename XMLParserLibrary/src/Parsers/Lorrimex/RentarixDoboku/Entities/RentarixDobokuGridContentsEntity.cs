/*
 * Holds one row of a price-table grid: its page, a line number, the item columns, a single
 * conditions text and a list of remarks, all kept as passed.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities
{
    class RentarixDobokuGridContentsEntity
    {
        internal RentarixDobokuGridContentsEntity(int page, int lineNumber, string name, string standardName, string conditions, string quantityUnit, string quantity,
            string unitPrice, string price, string priceQuantityChanged, IEnumerable<string> summaries)
        {
            Page = page;
            LineNumber = lineNumber;
            Name = name;
            StandardName = standardName;
            Conditions = conditions;
            QuantityUnit = quantityUnit;
            Quantity = quantity;
            UnitPrice = unitPrice;
            Price = price;
            PriceQuantityChanged = priceQuantityChanged;
            Summaries = summaries;
        }

        internal int Page { get; private set; }

        /// <summary>
        /// Unlike the tree and unit-price rows, there is one line number here, with no split into
        /// running and per-page counts.
        /// </summary>
        internal int LineNumber { get; private set; }

        internal string Name { get; private set; }

        internal string StandardName { get; private set; }

        internal string Conditions { get; private set; }

        internal string QuantityUnit { get; private set; }

        internal string Quantity { get; private set; }

        internal string UnitPrice { get; private set; }

        internal string Price { get; private set; }

        internal string PriceQuantityChanged { get; private set; }

        /// <summary>
        /// Stored as given, so a deferred query runs again each time it is enumerated.
        /// </summary>
        internal IEnumerable<string> Summaries { get; private set; }
    }
}
