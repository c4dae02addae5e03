namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック数式エンティティ
    /// </summary>
    public class ConstructionPackageFormulaEntity : CommonColumnEntity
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

        // 工種パック数式数列番号
        public long FormulaSequence { get; set; }

        // 数式
        public string Formula { get; set; }

        // 端数処理継承
        public string RoundInheritedType { get; set; }

        // 端数処理数式
        public string RoundFormula { get; set; }

    }
}
