namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転単価表構成集計データベースエンティティです。
    /// </summary>
    public sealed class MachineOperationUnitPriceTableConstitutionAggregateDBEntity : BaseDBEntity
    {
        /// <summary>
        /// /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 構成集計順序を取得または設定します。
        /// </summary>
        /// <returns>構成集計順序</returns>
        public short ConstitutionAggregateSequence { get; set; }
        /// <summary>
        /// 構成順序を取得または設定します。
        /// </summary>
        /// <returns>構成順序</returns>
        public short ConstitutionSequence { get; set; }
    }
}
