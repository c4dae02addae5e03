/*
 * Holds one line of a business-content table as six raw strings. The constructor's parameter order
 * matches the six headings in GyoumunaiyouDocumentsSignRuns. Nothing is parsed into numbers, so
 * quantity, unit price and amount stay as the text that was read.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities
{
    internal class GyoumunaiyouDocumentEntity
    {
        internal GyoumunaiyouDocumentEntity(string gyoumunaiyou, string rikouyoteitsuki, string quantity, string unit, string unitPrice, string price)
        {
            Gyoumunaiyou = gyoumunaiyou;
            Rikouyoteitsuki = rikouyoteitsuki;
            Quantity = quantity;
            Unit = unit;
            UnitPrice = unitPrice;
            Price = price;
        }
        internal string Gyoumunaiyou { get; private set; }
        internal string Rikouyoteitsuki { get; private set; }
        internal string Quantity { get; private set; }
        internal string Unit { get; private set; }
        internal string UnitPrice { get; private set; }
        internal string Price { get; private set; }
    }
}
