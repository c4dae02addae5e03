namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック条件用継承条件エンティティ
    /// </summary>
    public class ConstructionPackageConditionInheritedConditionEntity : CommonColumnEntity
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

        // 条件コード
        public string ConditionCode { get; set; }

        // 条件項目コード
        public string ConditionItemCode { get; set; }

        // 継承元の参照単価表種別
        public string InheritedPriceTableType { get; set; }

        // 継承元の参照単価表コード
        public string InheritedPriceTableCode { get; set; }

        // 継承元の条件コード
        public string InheritedConditionCode { get; set; }

        // 継承元の条件項目コード
        public string InheritedConditionItemCode { get; set; }

    }
}
