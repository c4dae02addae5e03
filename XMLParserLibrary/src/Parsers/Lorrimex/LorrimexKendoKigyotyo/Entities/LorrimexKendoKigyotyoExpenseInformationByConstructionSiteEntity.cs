/*
 * One row of the construction site page: a design title, an ID and a construction name, all
 * strings. Because they are positional, the compiler does not catch a swap between them.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoExpenseInformationByConstructionSiteEntity
    {
        internal LorrimexKendoKigyotyoExpenseInformationByConstructionSiteEntity(string designTitle, string iD, string constructionName)
        {
            DesignTitle = designTitle;
            ID = iD;
            ConstructionName = constructionName;
        }
        internal string DesignTitle { get; private set; }
        internal string ID { get; private set; }
        internal string ConstructionName { get; private set; }
    }
}
