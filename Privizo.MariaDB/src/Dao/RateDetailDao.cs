/*
 * Reads, adds and removes rows of M_RateDetails through Dapper on the connection held by BaseDao.
 * Rows are keyed by price table year, month and revision, by price category and by basic unit
 * price code. Select returns every enabled row in one category of one revision. Insert always
 * writes BasicUnitPriceSequence as 1 and lets the database number RateSequence, so callers do not
 * choose either value. Delete clears every row of one basic unit price code, whatever its sequence
 * or Enabled flag.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 料率詳細マスタにアクセスするDaoクラス
    /// </summary>
    public sealed class RateDetailDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">データベース接続</param>
        public RateDetailDao(MySqlConnection connection) : base(connection) { }


        /// <summary>
        /// 条件に当てはまる料率詳細マスタ情報を取得します
        /// </summary>
        /// <param name="basicUnitPriceYear">条件とする価格表作成年</param>
        /// <param name="basicUnitPriceMonth">条件とする価格表作成月</param>
        /// <param name="basicUnitPriceRevision">条件とする価格表改訂番号</param>
        /// <param name="basicUnitPriceCategoryCode">条件とする価格区分コード</param>
        /// <returns>取得したデータ</returns>
        public List<RateDetailDBEntity> Select(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            var sb = new StringBuilder();

            sb.Append("SELECT");
            sb.Append(" MRD.BasicUnitPriceYear AS BasicUnitPriceYear,");
            sb.Append(" MRD.BasicUnitPriceMonth AS BasicUnitPriceMonth,");
            sb.Append(" MRD.BasicUnitPriceRevision AS BasicUnitPriceRevision,");
            sb.Append(" MRD.BasicUnitPriceCategoryCode AS BasicUnitPriceCategoryCode,");
            sb.Append(" MRD.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sb.Append(" MRD.BasicUnitPriceSequence AS BasicUnitPriceSequence,");
            sb.Append(" MRD.RateSequence AS RateSequence,");
            sb.Append(" MRD.DisplayName AS DisplayName,");
            sb.Append(" MRD.MinimumValue AS MinimumValue,");
            sb.Append(" MRD.MaximumValue AS MaximumValue,");
            sb.Append(" MRD.RateDisplayName AS RateDisplayName,");
            sb.Append(" MRD.RateFormula AS RateFormula,");
            sb.Append(" MRD.Enabled AS Enabled,");
            sb.Append(" MRD.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MRD.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_RateDetails MRD");
            // The filter has no condition on BasicUnitPriceCode, so the result holds every code in
            // the category together with all of their rate rows.
            sb.Append(" WHERE MRD.Enabled = True");
            sb.Append(" AND MRD.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            sb.Append(" AND MRD.BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sb.Append(" AND MRD.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sb.Append(" AND MRD.BasicUnitPriceYear = @BasicUnitPriceYear");

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
            };

            // The query has no ORDER BY, so SQL does not fix the row order; callers that need rows
            // in RateSequence order must sort them themselves.
            return Connection.Query<RateDetailDBEntity>(sb.ToString(), param).ToList();
        }


        /// <summary>
        /// 料率詳細マスタにデータを挿入します
        /// </summary>
        /// <param name="entity">挿入するデータ</param>
        /// <returns>挿入されたデータ数</returns>
        public int Insert(RateDetailDBEntity entity)
        {
            var sb = new StringBuilder();

            sb.Append("INSERT INTO M_RateDetails");
            // The VALUES list is positional, so each expression below must follow the table's
            // column order. That includes the literal and the subquery that stand in the sequence
            // columns.
            sb.Append(" VALUES( ");
            sb.Append(" @BasicUnitPriceYear,");
            sb.Append(" @BasicUnitPriceMonth,");
            sb.Append(" @BasicUnitPriceRevision,");
            sb.Append(" @BasicUnitPriceCategoryCode,");
            sb.Append(" @BasicUnitPriceCode,");
            // BasicUnitPriceSequence is written as the constant 1, so whatever the entity holds
            // for it is ignored.
            sb.Append(" 1,");
            sb.Append(" (SELECT");
            // This takes the next free RateSequence. Existing sequences 1 and 2 give 3; with no
            // matching rows MAX is NULL, NULL + 1 stays NULL, and COALESCE turns the result into
            // 1.
            sb.Append(" COALESCE(MAX(MRD.RateSequence) + 1, 1) AS RateSequence");
            sb.Append(" FROM M_RateDetails MRD");
            // The numbering counts only rows with sequence 1 and the same code, category,
            // revision, month and year, so each basic unit price code has its own numbering.
            // Disabled rows are counted too.
            sb.Append(" WHERE MRD.BasicUnitPriceSequence = 1");
            sb.Append(" AND MRD.BasicUnitPriceCode = @BasicUnitPriceCode");
            sb.Append(" AND MRD.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            sb.Append(" AND MRD.BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sb.Append(" AND MRD.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sb.Append(" AND MRD.BasicUnitPriceYear = @BasicUnitPriceYear),");
            sb.Append(" @DisplayName,");
            sb.Append(" @MinimumValue,");
            sb.Append(" @MaximumValue,");
            sb.Append(" @RateDisplayName,");
            sb.Append(" @RateFormula,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            // Neither BasicUnitPriceSequence nor RateSequence is passed, because the SQL supplies
            // both values.
            var param = new
            {
                BasicUnitPriceYear = entity.BasicUnitPriceYear,
                BasicUnitPriceMonth = entity.BasicUnitPriceMonth,
                BasicUnitPriceRevision = entity.BasicUnitPriceRevision,
                BasicUnitPriceCategoryCode = entity.BasicUnitPriceCategoryCode,
                BasicUnitPriceCode = entity.BasicUnitPriceCode,
                DisplayName = entity.DisplayName,
                MinimumValue = entity.MinimumValue,
                MaximumValue = entity.MaximumValue,
                RateDisplayName = entity.RateDisplayName,
                RateFormula = entity.RateFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            // Returns the affected row count, which is 1 for a successful insert.
            return Connection.Execute(sb.ToString(), param);
        }


        /// <summary>
        /// 料率詳細マスタのデータを削除します
        /// </summary>
        /// <param name="basicUnitPriceYear">条件とする価格表作成年</param>
        /// <param name="basicUnitPriceMonth">条件とする価格表作成月</param>
        /// <param name="basicUnitPriceRevision">条件とする価格表改訂番号</param>
        /// <param name="basicUnitPriceCategoryCode">条件とする価格区分コード</param>
        /// <param name="basicUnitPriceCode">条件とする基本単価コード</param>
        /// <returns>削除されたデータ数</returns>
        public int Delete(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode, string basicUnitPriceCode)
        {
            var sb = new StringBuilder();

            sb.Append("DELETE FROM M_RateDetails");
            // All five key parts must match. Every RateSequence row of that code is deleted in one
            // statement, enabled or not, and the method returns how many rows were removed.
            sb.Append(" WHERE BasicUnitPriceCode = @BasicUnitPriceCode");
            sb.Append(" AND BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            sb.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sb.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sb.Append(" AND BasicUnitPriceYear = @BasicUnitPriceYear");

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                BasicUnitPriceCode = basicUnitPriceCode,
            };

            return Connection.Execute(sb.ToString(), param);
        }
    }
}
