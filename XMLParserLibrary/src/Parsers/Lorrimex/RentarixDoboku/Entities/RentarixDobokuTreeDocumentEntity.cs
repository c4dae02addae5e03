/*
 * Holds one row of the itemized tree as built by RentarixDobokuTreeReader. It carries the row's
 * position, level, item columns and remarks, plus two values shared by the whole page.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities
{
    class RentarixDobokuTreeDocumentEntity
    {
        internal RentarixDobokuTreeDocumentEntity(int page, int totalLineNumber, int pageLineNumber, int level, string name,
            string standardName, string quantityUnit, string quantity, string unitPrice, string price, string priceQuantityChanged, IEnumerable<string> summaries,
            string keihitaisyouryouikiWord, bool isSekoukasyobetu)
        {
            Page = page;
            TotalLineNumber = totalLineNumber;
            PageLineNumber = pageLineNumber;
            Level = level;
            Name = name;
            StandardName = standardName;
            QuantityUnit = quantityUnit;
            Quantity = quantity;
            UnitPrice = unitPrice;
            Price = price;
            PriceQuantityChanged = priceQuantityChanged;
            Summaries = summaries;
            KeihitaisyouryouikiWord = keihitaisyouryouikiWord;
            IsSekoukasyobetu = isSekoukasyobetu;
        }

        internal int Page { get; private set; }

        /// <summary>
        /// TotalLineNumber runs on across pages, while PageLineNumber restarts at 1 on each page.
        /// Both count only rows that passed the reader's name-column filter.
        /// </summary>
        internal int TotalLineNumber { get; private set; }

        internal int PageLineNumber { get; private set; }

        internal int Level { get; private set; }

        internal string Name { get; private set; }

        internal string StandardName { get; private set; }

        internal string QuantityUnit { get; private set; }

        internal string Quantity { get; private set; }

        internal string UnitPrice { get; private set; }

        internal string Price { get; private set; }

        internal string PriceQuantityChanged { get; private set; }

        /// <summary>
        /// In the reader this is a deferred Select over grid cells, evaluated anew on each
        /// enumeration.
        /// </summary>
        internal IEnumerable<string> Summaries { get; private set; }

        /// <summary>
        /// This and IsSekoukasyobetu come from the page's text outside tables, so every row of one
        /// page carries the same pair.
        /// </summary>
        internal string KeihitaisyouryouikiWord { get; private set; }

        internal bool IsSekoukasyobetu { get; private set; }
    }
}
