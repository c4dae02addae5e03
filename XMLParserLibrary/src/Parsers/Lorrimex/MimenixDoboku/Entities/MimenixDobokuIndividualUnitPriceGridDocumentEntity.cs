/*
 * Holds one row of the miscellaneous-cost unit-price grid: where it sits, the code, name,
 * standard, unit, two year fields, the unit price and summary lines. All descriptive and money
 * values stay as text; only the three position numbers are ints.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    /// <summary>
    /// 横浜市土木一式工事：諸雑費個別単価グリッド用エンティティ
    /// </summary>
    class MimenixDobokuIndividualUnitPriceGridDocumentEntity
    {
        /// <summary>
        /// ページ
        /// </summary>
        internal int Page { get; private set; }

        /// <summary>
        /// 全行番号
        /// </summary>
        internal int TotalLineNumber { get; private set; }

        /// <summary>
        /// ページ内行番号
        /// </summary>
        internal int PageLineNumber { get; private set; }

        /// <summary>
        /// コード
        /// </summary>
        internal string Code { get; private set; }

        /// <summary>
        /// 名称
        /// </summary>
        internal string Name { get; private set; }

        /// <summary>
        /// 規格
        /// </summary>
        internal string Standard { get; private set; }

        /// <summary>
        /// 数量単位
        /// </summary>
        internal string QuantityUnit { get; private set; }

        /// <summary>
        /// 適用年度
        /// </summary>
        internal string ApplicableYearVersion { get; private set; }

        /// <summary>
        /// 単価年度
        /// </summary>
        internal string UnitPriceYear { get; private set; }

        /// <summary>
        /// 単価
        /// </summary>
        internal string UnitPrice { get; private set; }

        /// <summary>
        /// 摘要
        /// </summary>
        internal IEnumerable<string> Summaries { get; private set; }

        /// <summary>
        /// The three int positions come first and are easy to mix up. As their summaries describe,
        /// TotalLineNumber counts across the whole grid while PageLineNumber counts within Page,
        /// and the compiler can't tell them apart.
        /// </summary>
        internal MimenixDobokuIndividualUnitPriceGridDocumentEntity(
            int page,
            int totalLineNumber,
            int pageLineNumber,
            string code,
            string name,
            string standard,
            string quantityUnit,
            string applicableYearVersion,
            string unitPriceYear,
            string unitPrice,
            IEnumerable<string> summaries
        )
        {
            this.Page = page;
            this.TotalLineNumber = totalLineNumber;
            this.PageLineNumber = pageLineNumber;
            this.Code = code;
            this.Name = name;
            this.Standard = standard;
            this.QuantityUnit = quantityUnit;
            // The application year and the unit-price year are separate strings kept exactly as
            // read; nothing here relates one to the other.
            this.ApplicableYearVersion = applicableYearVersion;
            this.UnitPriceYear = unitPriceYear;
            this.UnitPrice = unitPrice;
            this.Summaries = summaries;
        }
    }
}
