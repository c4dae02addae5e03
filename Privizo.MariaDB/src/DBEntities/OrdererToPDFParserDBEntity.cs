using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 発注者PDF解析ライセンステーブルデータエンティティ
    /// </summary>
    public sealed class OrdererToPDFParserDBEntity : BaseDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 発注者コード
        /// </summary>
        public string OrdererCode { get; set; }

        /// <summary>
        /// PDF解析コード
        /// </summary>
        public int PDFParserType { get; set; }

        #endregion プロパティ
    }
}
