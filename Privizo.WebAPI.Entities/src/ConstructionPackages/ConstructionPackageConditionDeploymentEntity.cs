namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック条件展開エンティティ
    /// </summary>
    public class ConstructionPackageConditionDeploymentEntity : CommonColumnEntity
    {
        // 工種パック年
        public string ConstructionPackageYear { get; set; }

        // 工種パック月
        public string ConstructionPackageMonth { get; set; }

        // 工種パック改定回数
        public short ConstructionPackageRevision { get; set; }

        // 発注者区分コード
        public string ConstructionPackageOrdererCategoryCode { get; set; }

        // 積算基準区分コード
        public string ConstructionPackageStandardCategoryCode { get; set; }

        // 工種パックコード
        public string ConstructionPackageCode { get; set; }

        // 参照単価表コード
        public string TargetPriceTableCode { get; set; }

        // 参照単価表種別
        public string TargetPriceTableType { get; set; }

        // 参照条件コード
        public string TargetConditionCode { get; set; }

        // 参照条件項目コード
        public string TargetConditionItemCode { get; set; }

        // 条件入力値
        public string TextInputValue { get; set; }

        // 基礎単価コード
        public string BasicUnitPriceCode { get; set; }

        // 名称
        public string Name { get; set; }

        // 規格
        public string StandardName { get; set; }

        // 単位
        public string Unit { get; set; }

        // 数量
        public decimal Quantity { get; set; }

        // 単価
        public decimal UnitPrice { get; set; }
    }
}
