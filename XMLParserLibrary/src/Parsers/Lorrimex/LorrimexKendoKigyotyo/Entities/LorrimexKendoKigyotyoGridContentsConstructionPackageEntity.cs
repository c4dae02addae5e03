/*
 * One grid row of a construction package price table, identified by page and line number. Prices
 * and rates stay as the strings read from the page.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoGridContentsConstructionPackageEntity
    {
        /// <summary>
        /// Unlike the ordinary grid row, this row has no quantity, unit or price. It carries a
        /// standard unit price, a constitution rate and an estimate area unit price instead.
        /// </summary>
        internal LorrimexKendoKigyotyoGridContentsConstructionPackageEntity(
            int page, 
            int lineNumber, 
            string name, 
            string standardName,
            string standardUnitPrice,
            string constitutionRate,
            string estimateAreaUnitPrice,
            IEnumerable<string> summaries 
            )
        {
            Page = page;
            LineNumber = lineNumber;
            Name = name;
            StandardName = standardName;
            StandardUnitPrice = standardUnitPrice;
            ConstitutionRate = constitutionRate;
            EstimateAreaUnitPrice = estimateAreaUnitPrice;
            Summaries = summaries;
        }
        internal int Page { get; private set; }
        internal int LineNumber { get; private set; }
        internal string Name { get; private set; }
        internal string StandardName { get; private set; }
        internal string StandardUnitPrice { get; private set; }
        internal string ConstitutionRate { get; private set; }
        internal string EstimateAreaUnitPrice { get; private set; }
        /// <summary>
        /// Summaries is stored as the caller passed it, without copying.
        /// </summary>
        internal IEnumerable<string> Summaries { get; private set; }
    }
}
