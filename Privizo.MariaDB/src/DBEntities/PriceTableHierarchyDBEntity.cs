using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 取引額テーブル階層テーブルデータエンティティ
    /// </summary>
    public class PriceTableHierarchyDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 取引額テーブル年
        /// </summary>
        public string PriceTableYear { get; set; }

        /// <summary>
        /// 取引額テーブル月
        /// </summary>
        public string PriceTableMonth { get; set; }

        /// <summary>
        /// 取引額テーブル版
        /// </summary>
        public short PriceTableRevision { get; set; }

        /// <summary>
        /// 取引額テーブル発注者別選択肢カテゴリコード
        /// </summary>
        public string PriceTableOrdererCategoryCode { get; set; }

        /// <summary>
        /// 取引額テーブルカテゴリコード
        /// </summary>
        public string PriceTableStandardCategoryCode { get; set; }

        /// <summary>
        /// ノード
        /// </summary>
        public long Node { get; set; }

        /// <summary>
        /// 親ノード
        /// </summary>
        public long ParentNode { get; set; }

        /// <summary>
        /// 要素種別
        /// </summary>
        public short ElementType { get; set; }

        /// <summary>
        /// カテゴリコード
        /// </summary>
        public string CategoryCode { get; set; }

        /// <summary>
        /// カテゴリ名
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// 取引額テーブルコード
        /// </summary>
        public string PriceTableCode { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; set; }

        #endregion プロパティ
    }
}
