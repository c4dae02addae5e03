using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 単位テーブルデータエンティティ
    /// </summary>
    public class UnitDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 単位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; set; }

        #endregion プロパティ
    }
}
