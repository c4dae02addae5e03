namespace Privizo.SQLite.DBEntities
{
    using System;
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転PDF条件データベースエンティティです。
    /// </summary>
    public class MachineOperationPDFConditionDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 更新日を取得または設定します。
        /// </summary>
        /// <returns>更新日</returns>
        public DateTime UpdateDate { get; set; }
    }
}
