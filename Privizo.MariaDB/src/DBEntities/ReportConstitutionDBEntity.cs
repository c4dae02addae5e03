using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 帳票構成テーブルデータエンティティ
    /// </summary>
    public sealed class ReportConstitutionDBEntity : CommonColumnDBEntity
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
        /// 帳票テンプレートコード
        /// </summary>
        public string ReportTemplateCode { get; set; }

        /// <summary>
        /// 構成連番
        /// </summary>
        public short ConstitutionSequence { get; set; }

        #endregion プロパティ
    }
}
