namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 経費項目摘要データベースエンティティです。
    /// </summary>
    public class ExpenseKindRemarksDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 経費項目コードを取得または設定します。
        /// </summary>
        /// <returns>経費項目コード</returns>
        public string ExpenseKindCode { get; set; }
        /// <summary>
        /// 経費項目摘要順序を取得または設定します。
        /// </summary>
        /// <returns>経費項目摘要順序</returns>
        public short ExpenseKindRemarksSequence { get; set; }
        /// <summary>
        /// 摘要を取得または設定します。
        /// </summary>
        /// <returns>摘要</returns>
        public string Remarks { get; set; }
    }
}
