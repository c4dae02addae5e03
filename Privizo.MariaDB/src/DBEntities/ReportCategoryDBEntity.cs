using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 帳票カテゴリテーブルデータエンティティ
    /// </summary>
    public sealed class ReportCategoryDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 帳票年
        /// </summary>
        public string ReportYear { get; set; }

        /// <summary>
        /// 帳票月
        /// </summary>
        public string ReportMonth { get; set; }

        /// <summary>
        /// 帳票版
        /// </summary>
        public short ReportRevision { get; set; }

        /// <summary>
        /// 帳票カテゴリコード
        /// </summary>
        public string ReportCategoryCode { get; set; }

        /// <summary>
        /// 帳票カテゴリ名
        /// </summary>
        public string ReportCategoryName { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; set; }

        #endregion プロパティ
    }
}
