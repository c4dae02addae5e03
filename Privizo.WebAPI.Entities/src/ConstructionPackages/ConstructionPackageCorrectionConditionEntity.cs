namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック補正条件エンティティ
    /// </summary>
    public class ConstructionPackageCorrectionConditionEntity : CommonColumnEntity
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

        // 工種パック補正条件番号
        public short CorrectionConditionSequence { get; set; }

        // 工種パック補正対象構成番号
        public short CorrectionTargetConstitutionSequence { get; set; }

        // 工種パック補正対象単価種別数式
        public string CorrectionTargetBasicUnitPriceCodeFormula { get; set; }

        // 工種パック補正コード数式
        public string CorrectionCodeFormula { get; set; }

        // 工種パック補正値数式
        public string CorrectionValueFormula { get; set; }

    }
}
