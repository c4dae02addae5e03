/*
 * Bundles the related row lists for one basic unit price category into a single object, so one
 * response carries them together. The rows are keyed by year, month, revision and category code,
 * and no list has an initializer, so each one stays null until a caller or deserializer assigns
 * it.
 */
using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.BasicUnitPrices
{
    /// <summary>
    /// 基礎単価（1 分類）の関連一覧エンティティ: one list per table of the category's file
    /// </summary>
    public class BasicUnitPriceResultEntity
    {
        public IList<BasicUnitPriceHierarchyEntity> BasicUnitPriceHierarchies { get; set; }

        public IList<BasicUnitPriceEntity> BasicUnitPrices { get; set; }

        public IList<BasicUnitPriceDetailEntity> BasicUnitPriceDetails { get; set; }

        /// <summary>
        /// Each row holds yen-stop, significant-digit and rounding settings for one basic unit
        /// price code, each given as a length and a method.
        /// </summary>
        public IList<BasicUnitPriceRoundSettingEntity> BasicUnitPriceRoundSettings { get; set; }

        public IList<BasicUnitPriceUnitConversionEntity> BasicUnitPriceUnitConversions { get; set; }

        public IList<RateDetailEntity> RateDetails { get; set; }

        public IList<SundryExpenseRateEntity> SundryExpenseRates { get; set; }

        public IList<BasicUnitPriceToCorrectionEntity> BasicUnitPricesToCorrections { get; set; }

        public IList<BasicUnitPriceToExpenseKindAggregateEntity> BasicUnitPricesToExpenseKindAggregates { get; set; }

        /// <summary>
        /// These rows are keyed only by category and aggregate category code, with no basic unit
        /// price code.
        /// </summary>
        public IList<BasicUnitPriceToAggregateEntity> BasicUnitPricesToAggregates { get; set; }

        public IList<BasicUnitPriceAdditionRateEntity> BasicUnitPriceAdditionRates { get; set; }

        public IList<BasicUnitPriceCoefficientEntity> BasicUnitPriceCoefficients { get; set; }

        public IList<MarketUnitPriceSiteClosingCoefficientEntity> MarketUnitPriceSiteClosingCoefficients { get; set; }

        public IList<MarketUnitPriceSiteClosingCorrectionEntity> MarketUnitPriceSiteClosingCorrections { get; set; }

        public IList<StandardUnitPriceEntity> StandardUnitPrices { get; set; }
    }
}
