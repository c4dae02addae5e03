namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック用PDF条件明細エンティティ
    /// </summary>
    public class ConstructionPackagePDFConditionDetailEntity : CommonColumnEntity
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

        // 工種パック用PDF条件順序
        public short ConditionSequence { get; set; }

        // 条件コード
        public string ConditionCode { get; set; }

        // 条件項目コード
        public string ConditionItemCode { get; set; }

        // 条件表題正規表現
        public string ConditionTitleRegex { get; set; }

    }
}
