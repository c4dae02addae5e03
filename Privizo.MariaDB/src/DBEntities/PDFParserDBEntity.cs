using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// PDF解析テーブルデータエンティティ
    /// </summary>
    public sealed class PDFParserDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// PDF解析コード
        /// </summary>
        public int PDFParserType { get; set; }

        /// <summary>
        /// PDF解析名
        /// </summary>
        public string PDFParserName { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; set; }

        #endregion プロパティ
    }
}
