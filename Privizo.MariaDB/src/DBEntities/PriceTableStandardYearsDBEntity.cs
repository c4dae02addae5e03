using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 取引額テーブル規格年テーブルデータエンティティ
    /// </summary>
    public class PriceTableStandardYearsDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 取引額テーブル規格年
        /// </summary>
        public string PriceTableStandardYear { get; set; }

        /// <summary>
        /// 取引額テーブル規格月
        /// </summary>
        public string PriceTableStandardMonth { get; set; }

        /// <summary>
        /// 取引額テーブル規格版
        /// </summary>
        public short PriceTableStandardRevision { get; set; }

        #endregion プロパティ
    }
}
