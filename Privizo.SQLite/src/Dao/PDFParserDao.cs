/*
 * Reads and writes M_PDFParsers, the list of PDF reading kinds keyed by PDFParserType, and reads
 * which kinds each orderer may use through the link table C_OrderersToPDFParsers. Writes go
 * through Upsert, which tries Update first and falls back to Insert, and both statements pass the
 * base class's Transaction so that they run as part of the caller's transaction.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// PDF解析マスタテーブルのデータアクセスを担います。
    /// </summary>
    public sealed class PDFParserDao : Bases.BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public PDFParserDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public PDFParserDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// PDF解析マスタテーブルからレコードを、表示順で取得します。
        /// </summary>
        /// <param name="ordererCode">発注者コード</param>
        /// <returns>PDF解析マスタレコード</returns>
        public IEnumerable<PDFParserDBEntity> SelectList(string ordererCode)
        {
            // The inner join keeps only the parsers linked to the given orderer code, so an
            // orderer with no links gets an empty list; for an inner join, placing the orderer
            // filter in ON instead of WHERE returns the same rows.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" MPP.PDFParserType AS PDFParserType,");
            sqlBuilder.Append(" MPP.PDFParserName AS PDFParserName,");
            sqlBuilder.Append(" MPP.Remarks AS Remarks,");
            sqlBuilder.Append(" MPP.DisplayOrder AS DisplayOrder");
            sqlBuilder.Append(" FROM M_PDFParsers MPP");
            sqlBuilder.Append(" INNER JOIN C_OrderersToPDFParsers COTPP");
            sqlBuilder.Append(" ON COTPP.PDFParserType = MPP.PDFParserType");
            sqlBuilder.Append(" AND COTPP.OrdererCode = @OrdererCode");
            sqlBuilder.Append(" ORDER BY MPP.DisplayOrder");
            var sql = sqlBuilder.ToString();
            var param = new { OrdererCode = ordererCode };

            return this.Connection.Query<PDFParserDBEntity>(sql, param);
        }

        /// <summary>
        /// PDF解析マスタテーブルからレコードを取得します。
        /// </summary>
        /// <param name="pdfParserType">PDF設計書読み取りの種類</param>
        /// <returns>PDF解析マスタレコード</returns>
        public PDFParserDBEntity Select(int pdfParserType)
        {
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" MPDFP.PDFParserType AS PDFParserType,");
            sqlBuilder.Append(" MPDFP.PDFParserName AS PDFParserName,");
            sqlBuilder.Append(" MPDFP.Remarks AS Remarks,");
            sqlBuilder.Append(" MPDFP.DisplayOrder AS DisplayOrder");
            sqlBuilder.Append(" FROM M_PDFParsers MPDFP");
            sqlBuilder.Append(" WHERE MPDFP.PDFParserType = @PDFParserType");
            var sql = sqlBuilder.ToString();
            var parameter = new { PDFParserType = pdfParserType };
            var resultList = this.Connection.Query<PDFParserDBEntity>(sql, parameter);

            // Zero rows and more than one row both give null; only a single match is returned.
            if (resultList.Count() != 1)
            {
                return null;
            }

            return resultList.FirstOrDefault();
        }

        /// <summary>
        /// PDF解析マスタテーブルにアップサートを行います。
        /// </summary>
        /// <param name="entity">PDF解析マスタレコード</param>
        public void Upsert(PDFParserDBEntity entity)
        {
            // 主キー重複の有無によってインサートとアップデートを切替えます。
            if (this.Update(entity) == 0)
            {
                // Update returns the number of matched rows; 0 means no row has this PDFParserType
                // yet, so the record is inserted, and any other count means the existing row was
                // overwritten.
                this.Insert(entity);
            }
        }

        /// <summary>
        /// PDF解析マスタテーブルにインサートを行います。
        /// </summary>
        /// <param name="entity">PDF解析マスタレコード</param>
        /// <returns>インサート件数</returns>
        public int Insert(PDFParserDBEntity entity)
        {
            // The VALUES list is positional, so the table's columns must be in the order type,
            // name, remarks, display order; Dapper takes each @name from the entity member with
            // the same name.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("INSERT INTO M_PDFParsers");
            sqlBuilder.Append(" VALUES");
            sqlBuilder.Append(" (@PDFParserType,");
            sqlBuilder.Append(" @PDFParserName,");
            sqlBuilder.Append(" @Remarks,");
            sqlBuilder.Append(" @DisplayOrder)");
            var sql = sqlBuilder.ToString();

            return this.Connection.Execute(sql, entity, this.Transaction);
        }

        /// <summary>
        /// PDF解析マスタテーブルにアップデートを行います。
        /// </summary>
        /// <param name="entity">PDF解析マスタレコード</param>
        /// <returns>アップデート件数</returns>
        public int Update(PDFParserDBEntity entity)
        {
            // PDFParserType is both set and matched in WHERE, so it is rewritten with the value it
            // already holds; Upsert uses the returned count of matched rows to choose between
            // updating and inserting.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("UPDATE M_PDFParsers");
            sqlBuilder.Append(" SET PDFParserType = @PDFParserType,");
            sqlBuilder.Append(" PDFParserName = @PDFParserName,");
            sqlBuilder.Append(" Remarks = @Remarks,");
            sqlBuilder.Append(" DisplayOrder = @DisplayOrder");
            sqlBuilder.Append(" WHERE PDFParserType = @PDFParserType");
            var sql = sqlBuilder.ToString();

            return this.Connection.Execute(sql, entity, this.Transaction);

        }
    }
}
