/*
 * Declares an empty reader class with no fields or methods yet.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader
{
    class LorrimexKendoTotalAmountSummaryGridReader
    {
    }
}
