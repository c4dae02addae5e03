/*
 * Holds one row of the tree-form bid document as a record that cannot be changed after
 * construction. Each row carries two flags, its page and line positions, its nesting level, and
 * its name, unit, quantity, unit price, price and summary as raw strings.
 * GetKeihiZoneTotalLineNumbers reads Name, Level and TotalLineNumber from these rows to find the
 * expense-section lines.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    internal class MimenixDobokuTreeDocumentEntity
    {
        internal MimenixDobokuTreeDocumentEntity (bool isSekoukasyobetu, bool isGappei, int page, int totalLineNumber, int pageLineNumber, int level, string name, string quantityUnit, string quantity, string unitPrice, string price, string summary)
        {
            IsSekoukasyobetu = isSekoukasyobetu;
            IsGappei = isGappei;
            Page = page;
            TotalLineNumber = totalLineNumber;
            PageLineNumber = pageLineNumber;
            Level = level;
            Name = name;
            QuantityUnit = quantityUnit;
            Quantity = quantity;
            UnitPrice = unitPrice;
            Price = price;
            Summary = summary;
        }

        internal bool IsSekoukasyobetu { get; private set; }
        internal bool IsGappei { get; private set; }
        internal int Page { get; private set; }
        /// <summary>
        /// TotalLineNumber orders rows across the whole document, unlike PageLineNumber. The
        /// expense-section search compares it to find later rows, and uses it as the key when
        /// collecting lines.
        /// </summary>
        internal int TotalLineNumber { get; private set; }
        internal int PageLineNumber { get; private set; }
        /// <summary>
        /// Rows with equal Level are treated as siblings, and an expense-section span ends at the
        /// next later row of the same Level.
        /// </summary>
        internal int Level { get; private set; }
        internal string Name { get; private set; }
        internal string QuantityUnit { get; private set; }
        /// <summary>
        /// Numeric cells stay as strings, so parsing and handling empty cells are left to whoever
        /// reads them.
        /// </summary>
        internal string Quantity { get; private set; }
        internal string UnitPrice { get; private set; }
        internal string Price { get; private set; }
        internal string Summary { get; private set; }
    }
}
