namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック条件用資材選択エンティティ
    /// </summary>
    public class ConstructionPackageConditionMaterialSelectionEntity : CommonColumnEntity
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

        // 基礎単価コード
        public string BasicUnitPriceCode { get; set; }

        // 推奨数式
        public string RecommendFormula { get; set; }

        // 備考
        public string Remarks { get; set; }

        // データ表示順
        public long DisplayOrder { get; set; }
    }
}
