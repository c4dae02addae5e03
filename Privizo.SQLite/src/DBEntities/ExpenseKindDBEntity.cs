namespace Privizo.SQLite.DBEntities
{
    using System;
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 経費項目データベースエンティティです。
    /// </summary>
    public sealed class ExpenseKindDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 経費項目コードを取得または設定します。
        /// </summary>
        /// <returns>経費項目コード</returns>
        public string ExpenseKindCode { get; set; }
        /// <summary>
        /// 経費項目名称を取得または設定します。
        /// </summary>
        /// <returns>経費項目名称</returns>
        public string ExpenseKindName { get; set; }
        /// <summary>
        /// 経費項目名称（カナ）を取得または設定します。
        /// </summary>
        /// <returns>経費項目名称（カナ）</returns>
        public string ExpenseKindNameKana { get; set; }
        /// <summary>
        /// 経費項目名称（エイリアス）を取得または設定します。
        /// </summary>
        /// <returns>経費項目名称（エイリアス）</returns>
        public string ExpenseKindNameAlias { get; set; }
        /// <summary>
        /// 経費項目名称（標準）を取得または設定します。
        /// </summary>
        /// <returns>経費項目名称（標準）</returns>
        public string ExpenseKindStandardName { get; set; }
        /// <summary>
        /// 稼動期間算定方式を取得または設定します。
        /// </summary>
        /// <returns>稼動期間算定方式</returns>
        public short WorkPeriodCalculationMethod { get; set; }
        /// <summary>
        /// 適用を取得または設定します。
        /// </summary>
        /// <returns>適用</returns>
        public string Document { get; set; }
        /// <summary>
        /// 経費項目名称（正規表現）を取得または設定します。
        /// </summary>
        /// <returns>経費項目名称（正規表現）</returns>
        public string ExpenseKindNameRegex { get; set; }
        /// <summary>
        /// 適用年度版開始年月日を取得または設定します。
        /// </summary>
        /// <returns>適用年度版開始年月日</returns>
        public DateTime ApplicableYearVersionStartDate { get; set; }
        /// <summary>
        /// 適用年度版終了年月日を取得または設定します。
        /// </summary>
        /// <returns>適用年度版終了年月日</returns>
        public DateTime ApplicableYearVersionEndDate { get; set; }
        /// <summary>
        /// 更新日を取得または設定します。
        /// </summary>
        /// <returns>更新日</returns>
        public DateTime UpdateDate { get; set; }
        /// <summary>
        /// 摘要を取得または設定します。
        /// </summary>
        /// <returns>摘要</returns>
        public string Remarks { get; set; }
        /// <summary>
        /// 受発注元付加情報を取得または設定します。
        /// </summary>
        /// <returns>受発注元付加情報</returns>
        public string OrderingSourceAncillaryInformation { get; set; }
        /// <summary>
        /// 表示順序を取得または設定します。
        /// </summary>
        /// <returns>表示順序</returns>
        public long DisplayOrder { get; set; }
        /// <summary>
        /// 経費項目カテゴリコードを取得または設定します。
        /// </summary>
        /// <returns>経費項目カテゴリコード</returns>
        public string ExpenseKindCategoryCode { get; set; }
        /// <summary>
        /// 階層ノードを取得または設定します。
        /// </summary>
        /// <returns>階層ノード</returns>
        public long HierarchyNode { get; set; }
    }
}
