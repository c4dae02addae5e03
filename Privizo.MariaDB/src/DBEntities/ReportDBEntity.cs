using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 帳票テーブルデータエンティティ
    /// </summary>
    public sealed class ReportDBEntity : CommonColumnDBEntity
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
        /// 帳票コード
        /// </summary>
        public string ReportCode { get; set; }

        /// <summary>
        /// 帳票名称
        /// </summary>
        public string ReportName { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; set; }

        #endregion プロパティ
    }
}
