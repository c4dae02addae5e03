/*
 * Extends the base price-table title record with three more string fields: a branch number, a
 * header expense-kind or day-and-night division, and an applicable-year version. All are set once
 * through the constructor and are read-only afterwards.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    internal class MimenixDobokuPriceTableTitleEntity : MimenixDobokuPriceTableTitleBaseEntity
    {
        /// <summary>
        /// The first six arguments go unchanged to the base constructor; only the last three are
        /// stored here, and none of them is checked for null or empty.
        /// </summary>
        internal MimenixDobokuPriceTableTitleEntity (int titlePage, double titleAttribute_t, string titleCode, string titleName, string titleSanteisu, string titleQuantityUnit, string titleBranchNumber, string titleHeaderExpenseKindOrDayAndNightDivision, string titleApplicableYearVersion) : base(titlePage, titleAttribute_t, titleCode, titleName, titleSanteisu, titleQuantityUnit)
        {
            this.TitleBranchNumber = titleBranchNumber;
            this.TitleHeaderExpenseKindOrDayAndNightDivision = titleHeaderExpenseKindOrDayAndNightDivision;
            this.TitleApplicableYearVersion = titleApplicableYearVersion;
        }

        internal string TitleBranchNumber { get; private set; }
        internal string TitleHeaderExpenseKindOrDayAndNightDivision { get; private set; }
        internal string TitleApplicableYearVersion { get; private set; }
    }
}
