/*
 * Holds the fields read from the design cost page, of which the splitter keeps only one. Every
 * value, amounts and tax included, stays as the string read from the page, so any numeric parsing
 * is left to the code that uses this entity.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoDesignMoneyDocumentEntity
    {
        /// <summary>
        /// The nine values after the page number are all positional strings, so the compiler does
        /// not catch swapped arguments.
        /// </summary>
        internal LorrimexKendoKigyotyoDesignMoneyDocumentEntity( int page, string year,
            string constructionName, string designMoney,
            string consumptionTax, string constructionSites,
            string constructionPeriod, string constructionMethod,
            string reasonForConstruction, string constructionSummary)
        {
            Page = page;
            Year = year;
            ConstructionName = constructionName;
            DesignMoney = designMoney;
            ConsumptionTax = consumptionTax;
            ConstructionSites = constructionSites;
            ConstructionPeriod = constructionPeriod;
            ConstructionMethod = constructionMethod;
            ReasonForConstruction = reasonForConstruction;
            ConstructionSummary = constructionSummary;
        }
        internal int Page { get; private set; }
        internal string Year { get; private set; }
        internal string ConstructionName { get; private set; }
        internal string DesignMoney { get; private set; }
        internal string ConsumptionTax { get; private set; }
        internal string ConstructionSites { get; private set; }
        internal string ConstructionPeriod { get; private set; }
        internal string ConstructionMethod { get; private set; }
        internal string ReasonForConstruction { get; private set; }
        internal string ConstructionSummary { get; private set; }
    }
}
