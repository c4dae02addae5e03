/*
 * One row of the tree form, identified by page and by two line numbers, one counted across the
 * document and one within its page. It also has an integer Level, and its amounts are kept as
 * strings.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoTreeDocumentEntity
    {
        /// <summary>
        /// quantityUnit comes before quantity here, the reverse of the grid row entity. Both are
        /// strings, so a swap compiles without complaint.
        /// </summary>
        internal LorrimexKendoKigyotyoTreeDocumentEntity(
            int page,
            int totalLineNumber,
            int pageLineNumber,
            int level,
            string name,
            string standardName,
            string quantityUnit,
            string quantity,
            string unitPrice,
            string price,
            IEnumerable<string> summaries,
            int keihitaisyouryouikiNumber = -1
            )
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
            Summaries = summaries;
            // Callers that omit the last argument leave KeihitaisyouryouikiNumber at -1.
            KeihitaisyouryouikiNumber = keihitaisyouryouikiNumber;
        }
        internal int Page { get; private set; }
        internal int TotalLineNumber { get; private set; }
        internal int PageLineNumber { get; private set; }
        internal int Level { get; private set; }
        internal string Name { get; private set; }
        internal string StandardName { get; private set; }
        internal string QuantityUnit { get; private set; }
        internal string Quantity { get; private set; }
        internal string UnitPrice { get; private set; }
        internal string Price { get; private set; }
        /// <summary>
        /// Summaries is stored as passed, without copying.
        /// </summary>
        internal IEnumerable<string> Summaries { get; private set; }
        internal int KeihitaisyouryouikiNumber { get; private set; }
    }
}
