using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 積算基準単価表結果エンティティ
    /// </summary>
    public class YardstickResultEntity
    {
        /// <summary>
        /// 標準単価表様式リスト
        /// </summary>
        /// <value>The yardsticks.</value>
        public IList<YardstickEntity> Yardsticks { get; set; }
        /// <summary>
        /// 標準単価表備考リスト
        /// </summary>
        /// <value>The yardstick remarks.</value>
        public IList<YardstickRemarksEntity> YardstickRemarks { get; set; }
        /// <summary>
        /// 標準単価表条件リスト
        /// </summary>
        /// <value>The yardstick conditions.</value>
        public IList<YardstickConditionEntity> YardstickConditions { get; set; }
        /// <summary>
        /// 標準単価表条件選択値リスト
        /// </summary>
        /// <value>The yardstick condition selection values.</value>
        public IList<YardstickConditionSelectionValueEntity> YardstickConditionSelectionValues { get; set; }
        /// <summary>
        /// 標準単価表条件入力値リスト
        /// </summary>
        /// <value>The yardstick condition input values.</value>
        public IList<YardstickConditionInputValueEntity> YardstickConditionInputValues { get; set; }
        /// <summary>
        /// 標準単価表条件資材選択リスト
        /// </summary>
        /// <value>The yardstick condition material selections.</value>
        public IList<YardstickConditionMaterialSelectionEntity> YardstickConditionMaterialSelections { get; set; }
        /// <summary>
        /// 標準単価表条件無効条件リスト
        /// </summary>
        /// <value>The yardstick condition disable conditions.</value>
        public IList<YardstickConditionDisableConditionEntity> YardstickConditionDisableConditions { get; set; }
        /// <summary>
        /// 標準単価表条件継承条件リスト
        /// </summary>
        /// <value>The yardstick condition inherited conditions.</value>
        public IList<YardstickConditionInheritedConditionEntity> YardstickConditionInheritedConditions { get; set; }
        /// <summary>
        /// 標準単価表条件配置リスト
        /// </summary>
        /// <value>The yardstick condition deployments.</value>
        public IList<YardstickConditionDeploymentEntity> YardstickConditionDeployments { get; set; }
        /// <summary>
        /// 標準単価表単価表リスト
        /// </summary>
        /// <value>The yardstick unit price tables.</value>
        public IList<YardstickUnitPriceTableEntity> YardstickUnitPriceTables { get; set; }
        /// <summary>
        /// 標準単価表単価表備考リスト
        /// </summary>
        /// <value>The yardstick unit price table remarks.</value>
        public IList<YardstickUnitPriceTableRemarksEntity> YardstickUnitPriceTableRemarks { get; set; }
        /// <summary>
        /// 標準単価表単価表構成リスト
        /// </summary>
        /// <value>The yardstick unit price table constitutions.</value>
        public IList<YardstickUnitPriceTableConstitutionEntity> YardstickUnitPriceTableConstitutions { get; set; }
        /// <summary>
        /// 標準単価表単価表構成数量リスト
        /// </summary>
        /// <value>The yardstick unit price table constitution quantities.</value>
        public IList<YardstickUnitPriceTableConstitutionQuantityEntity> YardstickUnitPriceTableConstitutionQuantities { get; set; }
        /// <summary>
        /// 標準単価表単価表構成歩掛リスト
        /// </summary>
        /// <value>The yardstick unit price table constitution unit prices.</value>
        public IList<YardstickUnitPriceTableConstitutionUnitPriceEntity> YardstickUnitPriceTableConstitutionUnitPrices { get; set; }
        /// <summary>
        /// 標準単価表単価表構成価格リスト
        /// </summary>
        /// <value>The yardstick unit price table constitution prices.</value>
        public IList<YardstickUnitPriceTableConstitutionPriceEntity> YardstickUnitPriceTableConstitutionPrices { get; set; }
        /// <summary>
        /// 標準単価表単価表構成率リスト
        /// </summary>
        /// <value>The yardstick unit price table constitution rates.</value>
        public IList<YardstickUnitPriceTableConstitutionRateEntity> YardstickUnitPriceTableConstitutionRates { get; set; }
        /// <summary>
        /// 標準単価表単価表構成集計リスト
        /// </summary>
        /// <value>The yardstick unit price table constitution aggregates.</value>
        public IList<YardstickUnitPriceTableConstitutionAggregateEntity> YardstickUnitPriceTableConstitutionAggregates { get; set; }
        /// <summary>
        /// 標準単価表補正条件リスト
        /// </summary>
        /// <value>The yardstick correction conditions.</value>
        public IList<YardstickCorrectionConditionEntity> YardstickCorrectionConditions { get; set; }
        /// <summary>
        /// 標準単価表無償支給機械単価リスト
        /// </summary>
        /// <value>The yardstick free loan machine prices.</value>
        public IList<YardstickFreeLoanMachinePriceEntity> YardstickFreeLoanMachinePrices { get; set; }
        /// <summary>
        /// 標準単価表支給品選別リスト
        /// </summary>
        /// <value>The yardstick supplied goods selections.</value>
        public IList<YardstickSuppliedGoodsSelectionEntity> YardstickSuppliedGoodsSelections { get; set; }
        /// <summary>
        /// 標準単価表PDF条件リスト
        /// </summary>
        /// <value>The yardstick pdf conditions.</value>
        public IList<YardstickPDFConditionEntity> YardstickPDFConditions { get; set; }
        /// <summary>
        /// 標準単価表PDF条件詳細リスト
        /// </summary>
        /// <value>The yardstick pdf condition details.</value>
        public IList<YardstickPDFConditionDetailEntity> YardstickPDFConditionDetails { get; set; }
        /// <summary>
        /// 単価表貼付補正設定リスト
        /// </summary>
        /// <value>The yardsticks to corrections.</value>
        public IList<YardstickToCorrectionEntity> YardsticksToCorrections { get; set; }
        /// <summary>
        /// 単価表経費項目集計設定リスト
        /// </summary>
        /// <value>The yardsticks to expense kind aggregates.</value>
        public IList<YardstickToExpenseKindAggregateEntity> YardsticksToExpenseKindAggregates { get; set; }
    }
}
