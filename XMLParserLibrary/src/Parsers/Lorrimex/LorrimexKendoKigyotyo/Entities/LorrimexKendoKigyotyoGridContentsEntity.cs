/*
 * One grid row of an ordinary price table, identified by page and line number. Quantity, unit,
 * unit price and price are kept as the strings read.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoGridContentsEntity
    {
        /// <summary>
        /// Quantity comes before quantityUnit here, the reverse of the tree row entity. Both are
        /// strings, so a swap compiles without complaint. titleNumberAndCode comes last, after
        /// summaries.
        /// </summary>
        internal LorrimexKendoKigyotyoGridContentsEntity(
            int page, 
            int lineNumber, 
            string name, 
            string standardName,
            string quantity,
            string quantityUnit,
            string unitPrice,
            string price,
            IEnumerable<string> summaries, string titleNumberAndCode
            )
        {
            Page = page;
            LineNumber = lineNumber;
            Name = name;
            StandardName = standardName;
            QuantityUnit = quantityUnit;
            Quantity = quantity;
            UnitPrice = unitPrice;
            Price = price;
            Summaries = summaries;
            TitleNumberAndCode = titleNumberAndCode;
        }
        internal int Page { get; private set; }
        internal int LineNumber { get; private set; }
        internal string Name { get; private set; }
        internal string StandardName { get; private set; }
        internal string Quantity { get; private set; }
        internal string QuantityUnit { get; private set; }
        internal string UnitPrice { get; private set; }
        internal string Price { get; private set; }
        internal IEnumerable<string> Summaries { get; private set; }
        /// <summary>
        /// Kept on each row, apart from the TitleNumberCode of the title entity.
        /// </summary>
        internal string TitleNumberAndCode { get; private set; }
    }
}
