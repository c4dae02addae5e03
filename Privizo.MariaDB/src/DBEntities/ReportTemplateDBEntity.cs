using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities 
{
    /// <summary>
    /// 帳票テンプレートテーブルデータエンティティ
    /// </summary>
    public sealed class ReportTemplateDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 帳票テンプレートコード
        /// </summary>
        public string ReportTemplateCode { get; set; }

        /// <summary>
        /// 帳票テンプレート名
        /// </summary>
        public string ReportTemplateName { get; set; }

        /// <summary>
        /// 帳票テンプレート種別
        /// </summary>
        public short ReportTemplateType { get; set; }

        /// <summary>
        /// 帳票テンプレートデータ
        /// </summary>
        public string ReportTemplateData { get; set; }

        /// <summary>
        /// 帳票テンプレートデータ有無
        /// </summary>
        public bool IsHasData { get; set; }

        #endregion プロパティ
    }
}
