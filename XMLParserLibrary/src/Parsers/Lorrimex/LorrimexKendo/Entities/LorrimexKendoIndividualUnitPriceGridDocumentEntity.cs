/*
 * Holds one entry read from an individual unit price page. It records where the entry sits (page,
 * running line number and line number on the page) and its text fields: code, name, standard,
 * unit, applicable year version, price and categories, plus summary lines. Everything is set once
 * by the internal constructor. Prices stay as strings, so no number parsing happens here.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
    class LorrimexKendoIndividualUnitPriceGridDocumentEntity
    {
        internal LorrimexKendoIndividualUnitPriceGridDocumentEntity(
            int page, int totalLineNumber, int pageLineNumber, string unitPriceCode, string name, string standard
            , string unit, string applicableYearVersion, string unitPrice, string resourceCategory
            , string managementCostCategory, IEnumerable<string> summaries)
        {
            Page = page;
            TotalLineNumber = totalLineNumber;
            PageLineNumber = pageLineNumber;
            UnitPriceCode = unitPriceCode;
            Name = name;
            Standard = standard;
            Unit = unit;
            ApplicableYearVersion = applicableYearVersion;
            UnitPrice = unitPrice;
            ResourceCategory = resourceCategory;
            ManagementCostCategory = managementCostCategory;
            Summaries = summaries;
        }
        internal int Page { get; private set; }
        internal int TotalLineNumber { get; private set; }
        internal int PageLineNumber { get; private set; }
        internal string UnitPriceCode { get; private set; }
        internal string Name { get; private set; }
        internal string Standard { get; private set; }
        internal string Unit { get; private set; }
        internal string ApplicableYearVersion { get; private set; }
        internal string UnitPrice { get; private set; }
        internal string ResourceCategory { get; private set; }
        internal string ManagementCostCategory { get; private set; }
        /// <summary>
        /// The sequence is kept as passed; if it is a deferred LINQ query, each enumeration re-runs
        /// it.
        /// </summary>
        internal IEnumerable<string> Summaries { get; private set; }
    }
}
