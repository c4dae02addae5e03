namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転から経費項目集計データベースエンティティです。
    /// </summary>
    public class MachineOperationToExpenseKindAggregateDBEntity
    {
        /// <summary>
        /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 経費項目集計コードを取得または設定します。
        /// </summary>
        /// <returns>経費項目集計コード</returns>
        public string ExpenseKindAggregateCode { get; set; }
        /// <summary>
        /// 初期設定を取得または設定します。
        /// 0: 対象外　1: 対象
        /// </summary>
        /// <returns>初期設定</returns>
        public short DefaultSetting { get; set; }
    }
}
