namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転共通テーブル摘要データベースエンティティです。
    /// </summary>
    public sealed class MachineOperationCommonTableRemarksDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 共通テーブルコードを取得または設定します。
        /// </summary>
        /// <returns>共通テーブルコード</returns>
        public string CommonTableCode { get; set; }
        /// <summary>
        /// 共通テーブル摘要順序を取得または設定します。
        /// </summary>
        /// <returns>共通テーブル摘要順序</returns>
        public short CommonTableRemarksSequence { get; set; }
        /// <summary>
        /// 摘要を取得または設定します。
        /// </summary>
        /// <returns>摘要</returns>
        public string Remarks { get; set; }
    }
}
