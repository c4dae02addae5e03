namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転から修正（機械運転）データベースエンティティです。
    /// </summary>
    public sealed class MachineOperationToCorrectionDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 修正（機械運転）コードを取得または設定します。
        /// </summary>
        /// <returns>修正（機械運転）コード</returns>
        public string CorrectionCode { get; set; }
        /// <summary>
        /// 初期設定を取得または設定します。
        /// </summary>
        /// <returns>初期設定</returns>
        public string DefaultSetting { get; set; }
        /// <summary>
        /// 初期設定値を取得または設定します。
        /// </summary>
        /// <returns>初期設定値</returns>
        public string DefaultSettingValue { get; set; }
    }
}
