using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 仮設エリアテーブルデータエンティティ
    /// </summary>
    public class StackAreaDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 仮設計算年
        /// </summary>
        public string StackAreaYear { get; set; }

        /// <summary>
        /// 仮設計算月
        /// </summary>
        public string StackAreaMonth { get; set; }

        /// <summary>
        /// 仮設計算版
        /// </summary>
        public short StackAreaRevision { get; set; }

        /// <summary>
        /// 仮設計算発注者カテゴリコード
        /// </summary>
        public string StackAreaOrdererCategoryCode { get; set; }

        /// <summary>
        /// 仮設エリアコード
        /// </summary>
        public string StackAreaCode { get; set; }

        /// <summary>
        /// 仮設エリア名
        /// </summary>
        public string StackAreaName { get; set; }

        /// <summary>
        /// 仮設エリア区分
        /// </summary>
        public int StackAreaType { get; set; }

        #endregion プロパティ
    }
}
