using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 帳票年テーブルデータエンティティ
    /// </summary>
    public sealed class ReportYearsDBEntity : CommonColumnDBEntity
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

        #endregion プロパティ
    }
}
