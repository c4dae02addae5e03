/*
 * Holds the title block above a price-table grid: where it sits in the document and the
 * identifying and pricing texts printed in it, each kept as raw text.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities
{
    class RentarixDobokuPriceTableTitleEntity
    {
        /// <summary>
        /// After the three integers come six strings of one type in a fixed order, so swapped
        /// values compile unnoticed.
        /// </summary>
        internal RentarixDobokuPriceTableTitleEntity(int page, int totalLineNumber, int pageLineNumber, string titleNumberCode
            , string titleName, string titleStandardName, string titleUnitPriceUsedDate, string titleYardstickApplicationDate
            , string titleLaborAdjustmentCoefficient)
        {
            Page = page;
            TotalLineNumber = totalLineNumber;
            PageLineNumber = pageLineNumber;
            TitleNumberCode = titleNumberCode;
            TitleName = titleName;
            TitleStandardName = titleStandardName;
            TitleUnitPriceUsedDate = titleUnitPriceUsedDate;
            TitleYardstickApplicationDate = titleYardstickApplicationDate;
            TitleLaborAdjustmentCoefficient = titleLaborAdjustmentCoefficient;
        }

        internal int Page { get; private set; }

        /// <summary>
        /// These two are public while the rest are internal. The class has no access modifier and
        /// so is internal, which keeps them within the assembly.
        /// </summary>
        public int TotalLineNumber { get; private set; }

        public int PageLineNumber { get; private set; }

        /// <summary>
        /// 詳細帳票　CD の値を入れる箇所。
        /// </summary>
        internal string TitleNumberCode { get; private set; }

        /// <summary>
        /// 詳細帳票　名称 の値を入れる箇所。
        /// </summary>
        internal string TitleName { get; private set; }

        /// <summary>
        /// 詳細帳票　工種・規格の値を入れる箇所。
        /// </summary>
        internal string TitleStandardName { get; private set; }

        /// <summary>
        /// 詳細帳票　使用年度の値を入れる箇所。
        /// </summary>
        internal string TitleUnitPriceUsedDate { get; private set; }

        /// <summary>
        /// 詳細帳票　適用年月日の値を入れる箇所。
        /// </summary>
        internal string TitleYardstickApplicationDate { get; private set; }

        /// <summary>
        /// 詳細帳票　労務補正の値を入れる箇所。
        /// </summary>
        internal string TitleLaborAdjustmentCoefficient { get; private set; }
    }
}
