using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.UnitPriceKinds
{

    /// <summary>
    /// 地区単価種別一括のエンティティ
    /// </summary>
    public class UnitPriceKindResultEntity
    {
        /// <summary>Gets or sets the unit price kinds to basic unit prices.</summary>
        /// <value>The unit price kinds to basic unit prices.</value>
        public IEnumerable<UnitPriceKindToBasicUnitPriceEntity> UnitPriceKindsToBasicUnitPrices { get; set; }

        /// <summary>Gets or sets the 単価地区種別設定間接費項目機械損料のエンティティ.</summary>
        /// <value>The unit price kinds to machine loss.</value>
        public UnitPriceKindToMachineLossEntity UnitPriceKindsToMachineLoss { get; set; }

        /// <summary>Gets or sets the unit price kinds to price table standards.</summary>
        /// <value>The unit price kinds to price table standards.</value>
        public IEnumerable<UnitPriceKindToPriceTableStandardEntity> UnitPriceKindsToPriceTableStandards { get; set; }

        /// <summary>Gets or sets the unit price kinds to price tables.</summary>
        /// <value>The unit price kinds to price tables.</value>
        public IEnumerable<UnitPriceKindToPriceTableEntity> UnitPriceKindsToPriceTables { get; set; }

        /// <summary>Gets or sets the unit price kinds to expense kinds.</summary>
        /// <value>The unit price kinds to expense kinds.</value>
        public IEnumerable<UnitPriceKindToExpenseKindEntity> UnitPriceKindsToExpenseKinds { get; set; }

        /// <summary>Gets or sets the 単価地区種別設定間接費項目仮設面積のエンティティ.</summary>
        /// <value>The unit price kinds to stack area.</value>
        public UnitPriceKindToStackAreaEntity UnitPriceKindsToStackArea { get; set; }

        /// <summary>Gets or sets the unit price kinds to correction.</summary>
        /// <value>The unit price kinds to correction.</value>
        public UnitPriceKindToCorrectionEntity UnitPriceKindsToCorrection { get; set; }

        /// <summary>Gets or sets the unit price kinds to site closing corrections.</summary>
        /// <value>The unit price kinds to site closing corrections.</value>
        public UnitPriceKindToSiteClosingCorrectionEntity UnitPriceKindsToSiteClosingCorrections { get; set; }

        /// <summary>Gets or sets the unit price kinds to expense kind aggregate.</summary>
        /// <value>The unit price kinds to expense kind aggregate.</value>
        public UnitPriceKindToExpenseKindAggregateEntity UnitPriceKindsToExpenseKindAggregate { get; set; }

        /// <summary>Gets or sets the unit price kinds to reports.</summary>
        /// <value>The unit price kinds to reports.</value>
        public IEnumerable<UnitPriceKindToReportEntity> UnitPriceKindsToReports { get; set; }
    }
}
