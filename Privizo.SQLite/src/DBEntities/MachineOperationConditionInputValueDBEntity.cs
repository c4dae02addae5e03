namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転条件入力値データベースエンティティです。
    /// </summary>
    public sealed class MachineOperationConditionInputValueDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 条件コードを取得または設定します。
        /// </summary>
        /// <returns>条件コード</returns>
        public string ConditionCode { get; set; }
        /// <summary>
        /// ノードを取得または設定します。
        /// </summary>
        /// <returns>ノード</returns>
        public long Node { get; set; }
        /// <summary>
        /// 既定入力値計算式を取得または設定します。
        /// </summary>
        /// <returns>既定入力値計算式</returns>
        public string DefaultInputValueFormula { get; set; }
        /// <summary>
        /// プレースホルダ値計算式を取得または設定します。
        /// </summary>
        /// <returns>プレースホルダ値計算式</returns>
        public string PlaceHolderValueFormula { get; set; }
        /// <summary>
        /// 入力チェック計算式を取得または設定します。
        /// </summary>
        /// <returns>入力チェック計算式</returns>
        public string InputCheckFormula { get; set; }
    }
}
