/*
 * Manages C_OrderersToPDFParsers, the table that links an orderer code to a PDF parser type.
 * Select returns every link with no filter or ordering, Insert adds one link, and Delete clears
 * the table, so a Delete followed by Inserts replaces the full set of links. Each call runs a
 * single statement on the inherited Connection through Dapper.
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
    /// 発注者とPDFパーサーマスタのデータアクセスオブジェクトクラスです。
    /// </summary>
    public sealed class OrdererToPDFParserDao : BaseDao
    {
        /// <summary>
        /// 発注者とPDFパーサーマスタのデータアクセスオブジェクトクラスのデフォルトコンストラクタです。
        /// </summary>
        /// <param name="connection">
        /// データベースとの接続を表す MySqlConnection インスタンスです。
        /// </param>
        public OrdererToPDFParserDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 発注者とPDFパーサーマスタのSELECT文を発行します。
        /// </summary>
        /// <returns>
        /// 発注者とPDFパーサーマスタのテーブルのレコードです。
        /// </returns>
        public System.Collections.Generic.IEnumerable<OrdererToPDFParserDBEntity> Select()
        {
            // There is no WHERE or ORDER BY, so all links come back in whatever order the database
            // returns them; ToList hands back a list that has already been read in full.
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" COTPDFP.OrdererCode AS OrdererCode,");
            query.Append(" COTPDFP.PDFParserType AS PDFParserType");
            query.Append(" FROM C_OrderersToPDFParsers COTPDFP");

            return Connection.Query<OrdererToPDFParserDBEntity>(query.ToString()).ToList();
        }

        /// <summary>
        /// 発注者とPDFパーサーマスタのINSERT文を発行します。
        /// </summary>
        /// <param name="entity">
        /// 発注者とPDFパーサーマスタに対応したエンティティです。
        /// </param>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Insert(OrdererToPDFParserDBEntity entity)
        {
            var query = new StringBuilder();
            // The VALUES list has no column names, so OrdererCode and PDFParserType must match the
            // table's first and second columns in that order.
            query.Append("INSERT INTO C_OrderersToPDFParsers");
            query.Append(" VALUES");
            query.Append("(@OrdererCode,");
            query.Append(" @PDFParserType)");
            var parameters = new
            {
                OrdererCode    = entity.OrdererCode,
                PDFParserType  = entity.PDFParserType
            };

            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// 発注者とPDFパーサーマスタのDELETE文を発行します。
        /// </summary>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Delete()
        {
            // Removes every link, not only those of one orderer; the return value is the count of
            // rows deleted, 0 on an empty table.
            var query = new StringBuilder();
            query.Append("DELETE FROM C_OrderersToPDFParsers");

            return Connection.Execute(query.ToString());
        }
    }
}
