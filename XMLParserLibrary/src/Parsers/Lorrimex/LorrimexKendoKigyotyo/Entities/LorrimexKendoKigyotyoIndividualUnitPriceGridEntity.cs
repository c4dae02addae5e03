/*
 * One row of an individual unit price table. It has two line numbers, one counted across the table
 * and one within its page. It also holds codes, counts, name, standard, unit price, unit and
 * several category fields, all as the text read.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoIndividualUnitPriceGridEntity
    {
        /// <summary>
        /// There are three integers followed by thirteen strings in a fixed order. The compiler
        /// rejects an integer placed where a string belongs, but it does not catch swaps among the
        /// strings or among the integers.
        /// </summary>
        internal LorrimexKendoKigyotyoIndividualUnitPriceGridEntity(
            int page,
            int totalLineNumber,
            int pageLineNumber,
            string number,
            string code,
            string changedCount,
            string usedCount,
            string name, 
            string standardName,
            string unitPrice,
            string quantityUnit,
            string applicableYearVersion,
            string siteClosingCorrection,
            string resourceCategory,
            string managementCostCategory,
            IEnumerable<string> summaries 
            )
        {
            Page = page;
            TotalLineNumber = totalLineNumber;
            PageLineNumber = pageLineNumber;
            Number = number;
            Code = code;
            ChangedCount = changedCount;
            UsedCount = usedCount;
            Name = name;
            StandardName = standardName;
            UnitPrice = unitPrice;
            QuantityUnit = quantityUnit;
            ApplicableYearVersion = applicableYearVersion;
            SiteClosingCorrection = siteClosingCorrection;
            ResourceCategory = resourceCategory;
            ManagementCostCategory = managementCostCategory;
            Summaries = summaries;
        }
        internal int Page { get; private set; }
        internal int TotalLineNumber { get; private set; }
        internal int PageLineNumber { get; private set; }
        internal string Number { get; private set; }
        internal string Code { get; private set; }
        /// <summary>
        /// ChangedCount and UsedCount are strings, so any arithmetic or comparison on them needs
        /// parsing first.
        /// </summary>
        internal string ChangedCount { get; private set; }
        internal string UsedCount { get; private set; }
        internal string Name { get; private set; }
        internal string StandardName { get; private set; }
        internal string UnitPrice { get; private set; }
        internal string QuantityUnit { get; private set; }
        internal string ApplicableYearVersion { get; private set; }
        internal string SiteClosingCorrection { get; private set; }
        internal string ResourceCategory { get; private set; }
        internal string ManagementCostCategory { get; private set; }
        /// <summary>
        /// Summaries is kept as passed, without a copy.
        /// </summary>
        internal IEnumerable<string> Summaries { get; private set; }
    }
}
