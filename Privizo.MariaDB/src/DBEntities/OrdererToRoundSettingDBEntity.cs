using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 発注者端数設定対応テーブルデータエンティティ
    /// </summary>
    public class OrdererToRoundSettingDBEntity : BaseDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 発注者コード
        /// </summary>
        public string OrdererCode { get; set; }

        /// <summary>
        /// 端数設定コード
        /// </summary>
        public string RoundSettingCode { get; set; }

        #endregion プロパティ
    }
}
