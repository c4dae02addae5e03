/*
 * One per-site row of a condition record, held as design title, district, site and condition
 * strings. Unlike the singular-named row type, it has a district and a condition instead of an ID.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoExpensesInformationByConstructionSiteEntity
    {
        internal LorrimexKendoKigyotyoExpensesInformationByConstructionSiteEntity(string designTitle, string districtName, string constructionSites, string condition)
        {
            DesignTitle = designTitle;
            DistrictName = districtName;
            ConstructionSites = constructionSites;
            Condition = condition;
        }
        internal string DesignTitle { get; private set; }
        internal string DistrictName { get; private set; }
        internal string ConstructionSites { get; private set; }
        internal string Condition { get; private set; }
    }
}
