namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック条件用選択値エンティティ
    /// </summary>
    public class ConstructionPackageConditionSelectionValueEntity : CommonColumnEntity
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

        // 工種パック条件ノード番号
        public long Node { get; set; }

        // 選択値
        public string SelectionValue { get; set; }
    }
}
