/*
 * Reads, adds and removes standard unit prices for one basic-unit-price version, identified by
 * year, month and revision, within one category code. Select and Delete use the same four-part
 * filter, so a caller can clear a category's prices for a version and rebuild them through
 * repeated Insert calls. Insert lets the database number each row: StandardUnitPriceSequence is
 * computed inside the statement. Each new row therefore takes the next number under its basic unit
 * price code and sequence. Values are bound as named parameters, and Dapper maps rows or counts
 * affected rows.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 標準単価テーブルのDaoクラスです
    /// </summary>
    public class StandardUnitPriceDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySqlの接続情報</param>
        public StandardUnitPriceDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 標準単価テーブルを取得します
        /// </summary>
        /// <param name="basicUnitPriceYear">対象年</param>
        /// <param name="basicUnitPriceMonth">対象月</param>
        /// <param name="basicUnitPriceRevision">対象リビジョン</param>
        /// <returns>標準単価情報</returns>
        public IEnumerable<StandardUnitPriceDBEntity> Select(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            // The category code is a fourth filter, so prices of other categories in the same
            // version are left out.
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" BasicUnitPriceYear,");
            query.Append(" BasicUnitPriceMonth,");
            query.Append(" BasicUnitPriceRevision,");
            query.Append(" BasicUnitPriceCategoryCode,");
            query.Append(" BasicUnitPriceCode,");
            query.Append(" BasicUnitPriceSequence,");
            query.Append(" StandardUnitPriceSequence,");
            query.Append(" NightCorrectionState,");
            query.Append(" SnowCorrectionState,");
            query.Append(" TimeConstraintCorrectionState,");
            query.Append(" AccomplishCode,");
            query.Append(" UnitPrice,");
            query.Append(" Document,");
            query.Append(" Enabled,");
            query.Append(" UpdateUserCode,");
            query.Append(" UpdateTimestamp");
            query.Append(" FROM M_StandardUnitPrices");
            query.Append(" WHERE BasicUnitPriceYear = @BasicUnitPriceYear");
            query.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            query.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            query.Append(" AND BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
            };

            // ToArray returns a fixed array; a filter that matches nothing gives an empty array,
            // not null.
            return Connection.Query<StandardUnitPriceDBEntity>(query.ToString(), param).ToArray();
        }

        /// <summary>
        /// 標準単価テーブルにインサートする
        /// </summary>
        /// <param name="entity">設定する値</param>
        /// <returns>更新した数</returns>
        public int Insert(StandardUnitPriceDBEntity entity)
        {
            var query = new StringBuilder();
            // This insert names its columns, so the table's column order does not matter here.
            // Each name must still exist in M_StandardUnitPrices.
            query.Append("INSERT INTO M_StandardUnitPrices(");
            query.Append(" BasicUnitPriceYear,");
            query.Append(" BasicUnitPriceMonth,");
            query.Append(" BasicUnitPriceRevision,");
            query.Append(" BasicUnitPriceCategoryCode,");
            query.Append(" BasicUnitPriceCode,");
            query.Append(" BasicUnitPriceSequence,");
            query.Append(" StandardUnitPriceSequence,");
            query.Append(" NightCorrectionState,");
            query.Append(" SnowCorrectionState,");
            query.Append(" TimeConstraintCorrectionState,");
            query.Append(" AccomplishCode,");
            query.Append(" UnitPrice,");
            query.Append(" Document,");
            query.Append(" Enabled,");
            query.Append(" UpdateUserCode,");
            query.Append(" UpdateTimestamp) ");
            query.Append(" VALUES (");
            query.Append(" @BasicUnitPriceYear,");
            query.Append(" @BasicUnitPriceMonth,");
            query.Append(" @BasicUnitPriceRevision,");
            query.Append(" @BasicUnitPriceCategoryCode,");
            query.Append(" @BasicUnitPriceCode,");
            query.Append(" @BasicUnitPriceSequence,");
            // The subquery numbers the new row under its year, month, revision, category, code and
            // basic sequence. With sequences 1 and 2 already stored it yields 3. With none stored,
            // MAX is NULL and COALESCE turns it into 1.
            query.Append(" (SELECT");
            query.Append(" COALESCE(MAX(MS.StandardUnitPriceSequence) + 1, 1) AS StandardUnitPriceSequence");
            query.Append(" FROM M_StandardUnitPrices MS");
            query.Append(" WHERE MS.BasicUnitPriceYear = @BasicUnitPriceYear");
            query.Append(" AND MS.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            query.Append(" AND MS.BasicUnitPriceRevision = @BasicUnitPriceRevision");
            query.Append(" AND MS.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            query.Append(" AND MS.BasicUnitPriceCode = @BasicUnitPriceCode");
            query.Append(" AND MS.BasicUnitPriceSequence = @BasicUnitPriceSequence),");
            query.Append(" @NightCorrectionState,");
            query.Append(" @SnowCorrectionState,");
            query.Append(" @TimeConstraintCorrectionState,");
            query.Append(" @AccomplishCode,");
            query.Append(" @UnitPrice,");
            query.Append(" @Document,");
            query.Append(" @Enabled,");
            query.Append(" @UpdateUserCode,");
            query.Append(" @UpdateTimestamp)");
            // No StandardUnitPriceSequence parameter is bound, because the subquery above supplies
            // that column.
            var param = new
            {
                entity.BasicUnitPriceYear,
                entity.BasicUnitPriceMonth,
                entity.BasicUnitPriceRevision,
                entity.BasicUnitPriceCategoryCode,
                entity.BasicUnitPriceCode,
                entity.BasicUnitPriceSequence,
                entity.NightCorrectionState,
                entity.SnowCorrectionState,
                entity.TimeConstraintCorrectionState,
                entity.AccomplishCode,
                entity.UnitPrice,
                entity.Document,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp,
            };

            // Execute reports the affected-row count, 1 for a stored row.
            return Connection.Execute(query.ToString(), param);
        }

        /// <summary>
        /// 標準単価テーブルから削除する
        /// </summary>
        /// <param name="basicUnitPriceYear">対象年</param>
        /// <param name="basicUnitPriceMonth">対象月</param>
        /// <param name="basicUnitPriceRevision">対象リビジョン</param>
        /// <returns>削除した数</returns>
        public int Delete(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            // Removes every price row of the category in the version, across all codes and
            // sequences. These are the same rows Select returns for the same four arguments.
            var query = new StringBuilder();
            query.Append("DELETE FROM M_StandardUnitPrices");
            query.Append(" WHERE BasicUnitPriceYear = @BasicUnitPriceYear");
            query.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            query.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            query.Append(" AND BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
            };

            return Connection.Execute(query.ToString(), param);
        }
    }
}
