using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 現場精算補正施工コードテーブルデータエンティティ
    /// </summary>
    public class SiteClosingCorrectionAccomplishCodeDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 施工コード
        /// </summary>
        public string AccomplishCode { get; set; }

        /// <summary>
        /// 施工名
        /// </summary>
        public string AccomplishName { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        public string Remarks { get; set; }

        #endregion プロパティ
    }
}
