using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 発注者単価地区対応テーブルデータエンティティ
    /// </summary>
    public class OrdererToUnitPriceDistrictDBEntity : BaseDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 発注者コード
        /// </summary>
        public string OrdererCode { get; set; }

        /// <summary>
        /// 単価適用地区コード
        /// </summary>
        public string UnitPriceDistrictCode { get; set; }

        #endregion プロパティ
    }
}
