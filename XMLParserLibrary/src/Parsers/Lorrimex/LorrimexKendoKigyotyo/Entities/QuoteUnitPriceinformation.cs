/*
 * Two small records carry quote data as raw text: one holds a quoted unit price and the other a
 * quoted measured quantity. Every field arrives through the constructor and is stored unparsed, so
 * numbers keep whatever format the source text had.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class QuoteUnitPriceInformation
    {
        internal QuoteUnitPriceInformation(
            string name,
            string quantityUnit,
            string unitPrice,
            string summary)
        {
            Name = name;
            QuantityUnit = quantityUnit;
            UnitPrice = unitPrice;
            Summary = summary;
        }

        internal string Name { get; private set; }
        internal string QuantityUnit { get; private set; }
        /// <summary>
        /// Kept as a string, so nothing here checks or converts it; callers must parse it
        /// themselves.
        /// </summary>
        internal string UnitPrice { get; private set; }
        internal string Summary { get; private set; }
    }

    internal class QuoteYardstickInformation
    {
        internal QuoteYardstickInformation(string name, string quantity, string quantityUnit, string summary)
        {
            Name = name;
            Quantity = quantity;
            QuantityUnit = quantityUnit;
            Summary = summary;
        }

        internal string Name { get; private set; }
        internal string Quantity { get; private set; }
        internal string QuantityUnit { get; private set; }
        internal string Summary { get; private set; }
    }

}
