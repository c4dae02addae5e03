/*
 * Declares an empty entity class with no fields or members.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
    class LorrimexKendoBidDocumentEntity
    {
    }
}
