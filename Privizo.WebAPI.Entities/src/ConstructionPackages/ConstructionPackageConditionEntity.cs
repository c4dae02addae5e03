namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック条件エンティティ
    /// </summary>
    public class ConstructionPackageConditionEntity : CommonColumnEntity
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

        // 工種パック条件ノードの親番号
        public long ParentNode { get; set; }

        // 条件項目表示コード
        public string ConditionItemDisplayCode { get; set; }

        // 条件項目コード
        public string ConditionItemCode { get; set; }

        // 条件表題
        public string ConditionTitle { get; set; }

        // 条件表題エイリアス
        public string ConditionTitleAlias { get; set; }

        // 入力形式
        public string InputType { get; set; }

        // 条件変換データ
        public string ConditionConvertData { get; set; }

        // 推奨数式
        public string RecommendFormula { get; set; }

        // PDFマッチング結果
        public bool CanNotPDFMatching { get; set; }

        // 内容説明
        public string Annotation { get; set; }

        // データ表示順
        public long DisplayOrder { get; set; }
    }
}
