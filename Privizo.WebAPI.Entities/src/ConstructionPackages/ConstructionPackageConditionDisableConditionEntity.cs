namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック条件無効条件エンティティ
    /// </summary>
    public class ConstructionPackageConditionDisableConditionEntity : CommonColumnEntity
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

        // 工種パック条件無効条件番号
        public short DisableConditionSequence { get; set; }

        // 工種パック条件無効条件数式
        public string DisableConditionFormula { get; set; }

        // 工種パック条件無効条件コード
        public string DisableConditionCode { get; set; }

        // 工種パック条件無効条件項目コード
        public string DisableConditionItemCode { get; set; }
    }
}
