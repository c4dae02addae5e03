namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック数式種別エンティティ
    /// </summary>
    public class ConstructionPackageFormulaTypeEntity : CommonColumnEntity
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

        // 工種パック数式種別
        public short FormulaType { get; set; }

        // 工種パック数式名称
        public string FormulaTypeName { get; set; }

        // 表示用数式
        public string DisplayFormula { get; set; }

        // 備考
        public string Remarks { get; set; }

        // データ表示順
        public long DisplayOrder { get; set; }

    }
}
