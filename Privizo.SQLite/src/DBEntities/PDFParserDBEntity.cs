/*
 * Holds one PDF parser definition: a type number, a display name, remarks and a display order. The
 * four-argument constructor copies them unchanged. The empty constructor leaves the type 0, the
 * name and remarks null and the order 0.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// PDFパーサー情報のデータベースエンティティクラス
	/// </summary>
	public sealed class PDFParserDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PDFParserDBEntity()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pdfParserType">PDFパーサ種別</param>
        /// <param name="pdfParserName">PDFパーサ名称</param>
        /// <param name="remarks">備考</param>
        /// <param name="displayOrder">表示順序</param>
        public PDFParserDBEntity(int pdfParserType, string pdfParserName, string remarks, long displayOrder)
        {
            // The type number is a plain int with no range check, the same type as
            // OrdererToPDFParserDBEntity.PDFParserType.
            this.PDFParserType = pdfParserType;
            this.PDFParserName = pdfParserName;
            this.Remarks = remarks;
            this.DisplayOrder = displayOrder;
        }

        /// <summary>
        /// PDFパーサ種別
        /// </summary>
        public int PDFParserType { get; set; }

        /// <summary>
        /// PDFパーサ名称
        /// </summary>
        public string PDFParserName { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 表示順序
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
