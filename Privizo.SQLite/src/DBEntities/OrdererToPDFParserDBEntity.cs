/*
 * Links an orderer code to a PDF parser type number, one pair per row. The two-argument
 * constructor copies both values unchanged; the empty one leaves the code null and the type 0.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 発注者PDFパーサー情報のデータベースエンティティクラス
	/// </summary>
	public sealed class OrdererToPDFParserDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OrdererToPDFParserDBEntity()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ordererCode">発注者コード</param>
        /// <param name="pdfParserType">PDFパーサ種別</param>
        public OrdererToPDFParserDBEntity(string ordererCode, int pdfParserType)
        {
            this.OrdererCode = ordererCode;
            // The parser type is a plain int with no range check, so any number is stored as
            // given.
            this.PDFParserType = pdfParserType;
        }

        /// <summary>
        /// 発注者コード
        /// </summary>
        public string OrdererCode { get; set; }

        /// <summary>
        /// PDFパーサ種別
        /// </summary>
        public int PDFParserType { get; set; }
    }
}
