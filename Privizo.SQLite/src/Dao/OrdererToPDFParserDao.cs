/*
 * Keeps the links between a client and the PDF parser types recorded for it in
 * C_OrderersToPDFParsers. Each row is just a pair of client code and parser type, so one client
 * can hold several types. Upsert runs Update first and inserts only when nothing changed, while
 * Select looks up one exact pair.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 発注者とPDFパーサ種別に関連する情報を取扱うDaoクラス
    /// </summary>
    public sealed class OrdererToPDFParserDao : Bases.BaseDao
    {
        /// <summary>
        /// インスタンスを取得する
        /// </summary>
        /// <param name="connection">DB接続</param>
        public OrdererToPDFParserDao(SQLiteConnection connection) : base(connection)
        { }

        /// <summary>
        /// インスタンスを取得する
        /// </summary>
        /// <param name="connection">DB接続</param>
        /// <param name="transaction">DBトランザクション</param>
        public OrdererToPDFParserDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        { }

        /// <summary>
        /// 発注者とPDFパーサ種別情報の更新(UPDATE)/新規登録(INSERT)を行う
        /// </summary>
        /// <param name="entity">発注者とPDFパーサ種別情報</param>
        public void Upsert(OrdererToPDFParserDBEntity entity)
        {
            // Update matches on both columns and writes the same values back, so its count only
            // tells whether the pair already exists; Insert runs only for a new pair, which keeps
            // this method from adding the same pair twice.
            if (this.Update(entity) == 0)
            {
                this.Insert(entity);
            }
        }

        /// <summary>
        /// 発注者とPDFパーサ種別情報を取得する
        /// </summary>
        /// <param name="ordererCode">発注者コード</param>
        /// <param name="pdfParserType">PDFパーサ種別</param>
        /// <returns>発注者とPDFパーサ種別情報</returns>
        public OrdererToPDFParserDBEntity Select(string ordererCode, int pdfParserType)
        {
            var sql = new StringBuilder();
            sql.Append(@"SELECT");
            sql.Append(@" COTPDFP.OrdererCode AS OrdererCode,");
            sql.Append(@" COTPDFP.PDFParserType AS PDFParserType");
            sql.Append(@" FROM C_OrderersToPDFParsers COTPDFP");
            sql.Append(@" WHERE COTPDFP.OrdererCode = @OrdererCode");
            sql.Append(@" AND COTPDFP.PDFParserType = @PDFParserType");

            var result = this.Connection.Query<OrdererToPDFParserDBEntity>(sql.ToString(), new { OrdererCode = ordererCode, PDFParserType = pdfParserType });
            // Returns null unless exactly one row holds this pair, so a missing pair and a
            // duplicated one look the same to the caller.
            if (result.Count() != 1)
            {
                return null;
            }
            else
            {
                return result.FirstOrDefault();
            }
        }

        /// <summary>
        /// 発注者とPDFパーサ種別情報をINSERTする
        /// </summary>
        /// <param name="entity">発注者とPDFパーサ種別情報</param>
        /// <returns>INSERT件数</returns>
        public int Insert(OrdererToPDFParserDBEntity entity)
        {
            // Values are positional, client code then parser type, in the table's column order; no
            // existence check is made here, since Upsert does that before calling.
            var sql = new StringBuilder();
            sql.Append(@"INSERT INTO C_OrderersToPDFParsers");
            sql.Append(@" VALUES");
            sql.Append(@" (@OrdererCode,");
            sql.Append(@" @PDFParserType)");

            return this.Connection.Execute(sql.ToString(), entity, transaction: this.Transaction);
        }

        /// <summary>
        /// 発注者とPDFパーサ種別情報をUPDATEする
        /// </summary>
        /// <param name="entity">発注者とPDFパーサ種別情報</param>
        /// <returns>UPDATE件数</returns>
        public int Update(OrdererToPDFParserDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append(@"UPDATE C_OrderersToPDFParsers");
            // Both SET values equal the WHERE values, so a matched row stays as it was and only
            // the returned count matters to Upsert.
            sql.Append(@" SET OrdererCode = @OrdererCode,");
            sql.Append(@" PDFParserType = @PDFParserType");
            sql.Append(@" WHERE OrdererCode = @OrdererCode");
            sql.Append(@" AND PDFParserType = @PDFParserType");

            return this.Connection.Execute(sql.ToString(), entity, transaction: this.Transaction);
        }
    }
}
