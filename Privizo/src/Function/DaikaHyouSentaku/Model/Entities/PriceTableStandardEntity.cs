/*
 * Holds a standard year, month and revision as plain strings and a short. It converts between this
 * form, the Core entity of the same name that wraps each value in an element, and a
 * year-month-revision list item view model. The parameterless constructor leaves "0000", "00" and
 * revision 0.
 */
using Privizo.Common.Converter;
using Privizo.Core.Elements;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Function.Common.ViewModel;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities
{
    /// <summary>
    /// 代価表標準 のEntity
    /// ※基準年月表示について
    ///   ＊View.ViewModel.Commonの、YearMonthRevisionListItemViewModel
    /// </summary>
    public class PriceTableStandardEntity
    {
        /// <summary>
        /// 代価表基準 基準年
        /// </summary>
        public string PriceTableStandardYear { get; } = "0000";

        /// <summary>
        /// 代価表基準 基準月
        /// </summary>
        public string PriceTableStandardMonth { get; } = "00";

        /// <summary>
        /// 代価表基準 リビジョン
        /// </summary>
        public short PriceTableStandardRevision { get; }

        /// <summary>
        /// 元号付リビジョン表示値
        /// </summary>
        public string JapaneseCalendarYear
        {
            // Computed again on every read from the three current fields by FormatConverter, with
            // nothing cached.
            get
            {
                return FormatConverter.GetDisplayJapaneseCalendarYear(
                    PriceTableStandardYear,
                    PriceTableStandardMonth,
                    PriceTableStandardRevision);
            }
        }

        public PriceTableStandardEntity() { }
        /// <summary>
        /// Delegates to the string constructor. A null view model throws NullReferenceException
        /// while the chained arguments are read, before any field is set.
        /// </summary>
        public PriceTableStandardEntity(YearMonthRevisionListItemViewModel yearsListItemViewModel)
            : this(yearsListItemViewModel.Year, yearsListItemViewModel.Month, yearsListItemViewModel.Revision)
        { }

        public PriceTableStandardEntity(string year, string month, short revision)
        {
            PriceTableStandardYear = year;
            PriceTableStandardMonth = month;
            PriceTableStandardRevision = revision;
        }

        /// <summary>
        /// The fully qualified type name tells the Core entity apart from this class. Each
        /// element's Value is unwrapped into the matching field.
        /// </summary>
        public PriceTableStandardEntity(Privizo.Core.Entities.UnitPriceKind.PriceTableStandardEntity standard)
        {
            PriceTableStandardYear = standard.PriceTableStandardYear.Value;
            PriceTableStandardMonth = standard.PriceTableStandardMonth.Value;
            PriceTableStandardRevision = standard.PriceTableStandardRevision.Value;
        }

        /// <summary>
        /// Core用の代価表標準へ変換
        /// </summary>
        /// <returns></returns>
        public Privizo.Core.Entities.UnitPriceKind.PriceTableStandardEntity ToPriceTableStandardCore()
        {
            // The reverse of the Core constructor. Each field is wrapped back into its element
            // type, so converting in one direction and then the other gives the same year, month
            // and revision.
            return new Privizo.Core.Entities.UnitPriceKind.PriceTableStandardEntity(
                new PriceTableStandardYearElement(PriceTableStandardYear),
                new PriceTableStandardMonthElement(PriceTableStandardMonth),
                new PriceTableStandardRevisionElement(PriceTableStandardRevision));
        }
    }
}
