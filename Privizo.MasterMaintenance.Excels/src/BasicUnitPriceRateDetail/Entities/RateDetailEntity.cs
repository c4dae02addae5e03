/*
 * Holds one data row of the rate detail sheet: display name, minimum, maximum, rate display name
 * and rate formula, each in its own element type and set once by the constructor.
 */
using Privizo.Elements;
using Privizo.Types;

namespace Privizo.MasterMaintenance.Excels.BasicUnitPriceRateDetail.Entities
{
    /// <summary>
    /// 率詳細Entityクラス
    /// </summary>
    public sealed class RateDetailEntity
    {
        /// <summary>
        /// 表示用名称を取得する
        /// </summary>
        public DisplayNameElement DisplayName { get; private set; }

        /// <summary>
        /// 最小値を取得する
        /// </summary>
        public RateDetailMinimumValueElement MinimumValue { get; private set; }

        /// <summary>
        /// 最大値を取得する
        /// </summary>
        public RateDetailMaximumValueElement MaximumValue { get; private set; }

        /// <summary>
        /// 率表示用名称を取得する
        /// </summary>
        public RateDisplayNameElement RateDisplayName { get; private set; }

        /// <summary>
        /// 率計算式を取得する
        /// </summary>
        public RateFormulaElement RateFormula { get; private set; }


        /// <summary>
        /// Arguments are stored without checks; the reader passes minimum and maximum as raw cell
        /// text and may pass empty required values, recording those errors separately.
        /// </summary>
        public RateDetailEntity(DisplayNameElement displayName,
                                RateDetailMinimumValueElement minimumValue,
                                RateDetailMaximumValueElement maximumValue,
                                RateDisplayNameElement rateDisplayName,
                                RateFormulaElement rateFormula)
        {
            DisplayName = displayName;
            MinimumValue = minimumValue;
            MaximumValue = maximumValue;
            RateDisplayName = rateDisplayName;
            RateFormula = rateFormula;
        }
    }
}
