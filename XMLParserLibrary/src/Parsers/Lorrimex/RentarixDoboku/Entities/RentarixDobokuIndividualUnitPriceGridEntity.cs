/*
 * Holds one row of an individual unit price grid: page, running and per-page line numbers, code,
 * names, unit, unit price, year, month and remarks, all kept as raw text.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities
{
    class RentarixDobokuIndividualUnitPriceGridEntity
    {
        /// <summary>
        /// quantityUnit comes before unitPrice in the parameters. Both are strings, so swapped
        /// arguments compile and land in the wrong properties.
        /// </summary>
        internal RentarixDobokuIndividualUnitPriceGridEntity(int page, int totalLineNumber, int pageLineNumber, string code, string name, string standardName, string quantityUnit, 
            string unitPrice, string year, string month, IEnumerable<string> summaries)
        {
            Page = page;
            TotalLineNumber = totalLineNumber;
            PageLineNumber = pageLineNumber;
            Code = code;
            Name = name;
            StandardName = standardName;
            UnitPrice = unitPrice;
            QuantityUnit = quantityUnit;
            Year = year;
            Month = month;
            Summaries = summaries;
        }

        internal int Page { get; private set; }

        internal int TotalLineNumber { get; private set; }

        internal int PageLineNumber { get; private set; }

        internal string Code { get; private set; }

        internal string Name { get; private set; }

        internal string StandardName { get; private set; }

        internal string QuantityUnit { get; private set; }

        internal string UnitPrice { get; private set; }

        /// <summary>
        /// Year and Month are separate strings, and no date is built from them here.
        /// </summary>
        internal string Year { get; private set; }

        internal string Month { get; private set; }

        internal IEnumerable<string> Summaries { get; private set; }
    }
}
