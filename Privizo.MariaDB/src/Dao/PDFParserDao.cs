/*
 * Reads and rewrites the M_PDFParsers master table. The parameterless Select returns every parser,
 * disabled ones included, sorted by DisplayOrder. The overload taking an orderer code returns only
 * parsers linked to that orderer through C_OrderersToPDFParsers. Insert appends one parser with a
 * DisplayOrder chosen by the database, and Delete empties the table.
 */
using System.Linq;
using System.Text;

using Dapper;

using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// PDFパーサーマスタのデータアクセスオブジェクトクラスです。
    /// </summary>
    public sealed class PDFParserDao : BaseDao
    {
        /// <summary>
        /// PDFパーサーマスタのデータアクセスオブジェクトクラスのデフォルトコンストラクタです。
        /// </summary>
        /// <param name="connection">
        /// データベースとの接続を表す MySqlConnection インスタンスです。
        /// </param>
        public PDFParserDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// PDFパーサーマスタのSELECT文を発行します。
        /// </summary>
        /// <returns>
        /// PDFパーサーマスタのテーブルのレコードです。
        /// </returns>
        public System.Collections.Generic.IEnumerable<PDFParserDBEntity> Select()
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            // Every column is aliased to its own name so Dapper fills the same-named properties of
            // PDFParserDBEntity.
            query.Append(" MPDFP.PDFParserType AS PDFParserType,");
            query.Append(" MPDFP.PDFParserName AS PDFParserName,");
            query.Append(" MPDFP.Remarks AS Remarks,");
            query.Append(" MPDFP.DisplayOrder AS DisplayOrder,");
            query.Append(" MPDFP.Enabled AS Enabled,");
            query.Append(" MPDFP.UpdateUserCode AS UpdateUserCode,");
            query.Append(" MPDFP.UpdateTimestamp AS UpdateTimestamp");
            query.Append(" FROM M_PDFParsers MPDFP");
            // No Enabled filter is applied, so disabled parsers appear in the list alongside
            // enabled ones.
            query.Append(" ORDER BY MPDFP.DisplayOrder");

            return Connection.Query<PDFParserDBEntity>(query.ToString()).ToList();
        }

        /// <summary>
        /// 発注者コードからPDFパーサーマスタのSELECT文を発行します。
        /// </summary>
        /// <param name="ordererCode">
        /// 発注者コードです。
        /// </param>
        /// <returns>
        /// PDFパーサーマスタのテーブルのレコードです。
        /// </returns>
        public System.Collections.Generic.IEnumerable<PDFParserDBEntity> Select(string ordererCode)
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MPDFP.PDFParserType AS PDFParserType,");
            query.Append(" MPDFP.PDFParserName AS PDFParserName,");
            query.Append(" MPDFP.Remarks AS Remarks,");
            query.Append(" MPDFP.DisplayOrder AS DisplayOrder,");
            query.Append(" MPDFP.Enabled AS Enabled,");
            query.Append(" MPDFP.UpdateUserCode AS UpdateUserCode,");
            query.Append(" MPDFP.UpdateTimestamp AS UpdateTimestamp");
            query.Append(" FROM M_PDFParsers MPDFP");
            // The INNER JOIN keeps only parsers that have a link row for the given orderer; an
            // orderer with no links, or an unknown code, yields an empty list. This query has no
            // Enabled filter and no ORDER BY, so disabled parsers are included and rows come back
            // in whatever order the database returns.
            query.Append(" INNER JOIN C_OrderersToPDFParsers COTPDFP");
            query.Append(" ON COTPDFP.PDFParserType = MPDFP.PDFParserType");
            query.Append(" AND COTPDFP.OrdererCode = @OrdererCode");

            var parameters = new
            {
                OrdererCode = ordererCode
            };

            return Connection.Query<PDFParserDBEntity>(query.ToString(), parameters).ToList();
        }

        /// <summary>
        /// PDFパーサーマスタのINSERT文を発行します。
        /// </summary>
        /// <param name="entity">
        /// PDFパーサーマスタに対応したエンティティです。
        /// </param>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Insert(PDFParserDBEntity entity)
        {
            var query = new StringBuilder();
            query.Append("INSERT INTO M_PDFParsers");
            query.Append(" VALUES");
            query.Append("(@PDFParserType,");
            query.Append(" @PDFParserName,");
            query.Append(" @Remarks,");
            // DisplayOrder comes from a subquery over the same table: MAX plus 1, or 1 when the
            // table is empty. With existing orders 1 to 4, the new parser gets 5.
            query.Append(" (SELECT");
            query.Append(" COALESCE(MAX(MPDFP.DisplayOrder) + 1, 1) AS DisplayOrder");
            query.Append(" FROM M_PDFParsers MPDFP),");
            query.Append(" @Enabled,");
            query.Append(" @UpdateUserCode,");
            query.Append(" @UpdateTimestamp)");

            // No DisplayOrder is read from the entity; the six parameters plus the subquery fill
            // the seven VALUES slots in the table's column order.
            var parameters = new
            {
                PDFParserType   = entity.PDFParserType,
                PDFParserName   = entity.PDFParserName,
                Remarks         = entity.Remarks,
                Enabled         = entity.Enabled,
                UpdateUserCode  = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// PDFパーサーマスタのDELETE文を発行します。
        /// </summary>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Delete()
        {
            // Without a WHERE clause this deletes every parser and returns the number of rows
            // removed.
            var query = new StringBuilder();
            query.Append("DELETE FROM M_PDFParsers");

            return Connection.Execute(query.ToString());
        }
    }
}
