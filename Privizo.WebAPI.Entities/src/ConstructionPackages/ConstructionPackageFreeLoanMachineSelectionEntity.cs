namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック用無償貸与機械選択エンティティ
    /// </summary>
    public class ConstructionPackageFreeLoanMachineSelectionEntity : CommonColumnEntity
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

        // 工種パック構成番号
        public long ConstitutionSequence { get; set; }

        // 工種パック構成要素キー
        public string ConstitutionItemKey { get; set; }

        // 経費科目集計コード
        public string ExpenseKindAggregateCode { get; set; }

        // 選択数式
        public string SelectionFormula { get; set; }
    }
}
