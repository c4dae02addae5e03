/*
 * Keeps the price table standard versions in M_PriceTableStandardYears, each identified by a
 * standard year, month and revision and carrying an enabled flag and an update stamp. Select lists
 * the enabled versions newest first, and SelectMaxRevision computes the revision number the next
 * version of a given year and month would take. Insert and Delete add or remove a single version
 * by its three-part key. Insert writes the revision carried by the entity as given and numbers
 * nothing itself.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>価格表標準年</summary>
    public class PriceTableStandardYearsDao : BaseDao
    {
        #region コンストラクタ
        /// <summary>コンストラクタ</summary>
        /// <param name="connection">接続</param>
        public PriceTableStandardYearsDao(MySqlConnection connection)
            : base(connection) {
        }
        #endregion

        #region 公開関数
        /// <summary>SELECT</summary>
        /// <returns>価格表標準年エンティティ</returns>
        public IEnumerable<PriceTableStandardYearsDBEntity> Select() {
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" MPTSY.PriceTableStandardYear AS PriceTableStandardYear,");
            sqlBuilder.Append(" MPTSY.PriceTableStandardMonth AS PriceTableStandardMonth,");
            sqlBuilder.Append(" MPTSY.PriceTableStandardRevision AS PriceTableStandardRevision,");
            sqlBuilder.Append(" MPTSY.Enabled AS Enabled,");
            sqlBuilder.Append(" MPTSY.UpdateUserCode AS UpdateUserCode,");
            sqlBuilder.Append(" MPTSY.UpdateTimestamp AS UpdateTimestamp");
            sqlBuilder.Append(" FROM M_PriceTableStandardYears MPTSY");
            sqlBuilder.Append(" WHERE MPTSY.Enabled = True");
            // Sorting is on the text formed by joining year and month, for example year 2023 and
            // month 04 give 202304. Later months therefore come first as long as both parts keep a
            // fixed width. Within one year and month, the highest revision comes first.
            sqlBuilder.Append(" ORDER BY CONCAT(MPTSY.PriceTableStandardYear, MPTSY.PriceTableStandardMonth) DESC, MPTSY.PriceTableStandardRevision DESC");

            // The rows are collected into a list before returning; an empty list means no enabled
            // version exists.
            return this.Connection.Query<PriceTableStandardYearsDBEntity>(sqlBuilder.ToString()).ToList();
        }

        /// <summary>SELECT MAX REVISION</summary>
        /// <param name="priceTableStandardYear">価格表標準年</param>
        /// <param name="priceTableStandardMonth">価格表標準月</param>
        /// <returns>次の価格表標準改訂</returns>
        public short SelectMaxRevision(
                            string priceTableStandardYear,
                            string priceTableStandardMonth) {
            // With no GROUP BY, the aggregate yields a single row. If no row matches the year and
            // month, the expression gives 0; otherwise it gives the highest revision plus one, so
            // stored revisions 0, 1 and 2 give 3. Disabled versions count too, since Enabled is
            // not filtered.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" IF(MPTSY.PriceTableStandardRevision IS NULL, 0, MAX(MPTSY.PriceTableStandardRevision) + 1) AS PriceTableStandardRevision");
            sqlBuilder.Append(" FROM M_PriceTableStandardYears MPTSY");
            sqlBuilder.Append(" WHERE MPTSY.PriceTableStandardMonth = @PriceTableStandardMonth");
            sqlBuilder.Append(" AND MPTSY.PriceTableStandardYear = @PriceTableStandardYear");

            var valueObject = new
            {
                PriceTableStandardYear = priceTableStandardYear,
                PriceTableStandardMonth = priceTableStandardMonth,
            };

            // The computed column carries the PriceTableStandardRevision alias, so Dapper reads
            // the number into that property of an otherwise unfilled entity.
            var result = this.Connection.Query<PriceTableStandardYearsDBEntity>(sqlBuilder.ToString(), valueObject).ToList();
            // Falls back to 0 if the query does not yield exactly one row.
            if (result.Count != 1) {
                return 0;
            }

            return result[0].PriceTableStandardRevision;
        }

        /// <summary>INSERT</summary>
        /// <param name="entity">価格表標準年エンティティ</param>
        /// <returns>影響を受けた行</returns>
        public Int32 Insert(PriceTableStandardYearsDBEntity entity) {
            // Six values are bound by position with no column list, so their order must follow the
            // table's columns.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("INSERT INTO M_PriceTableStandardYears");
            sqlBuilder.Append(" VALUES(");
            sqlBuilder.Append(" @PriceTableStandardYear,");
            sqlBuilder.Append(" @PriceTableStandardMonth,");
            sqlBuilder.Append(" @PriceTableStandardRevision,");
            sqlBuilder.Append(" @Enabled,");
            sqlBuilder.Append(" @UpdateUserCode,");
            sqlBuilder.Append(" @UpdateTimestamp)");

            var valueObject = new
            {
                entity.PriceTableStandardYear,
                entity.PriceTableStandardMonth,
                entity.PriceTableStandardRevision,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp,
            };

            // Returns the number of rows inserted.
            return this.Connection.Execute(sqlBuilder.ToString(), valueObject);
        }

        /// <summary>DELETE</summary>
        /// <param name="priceTableStandardYear">価格表標準年</param>
        /// <param name="priceTableStandardMonth">価格表標準月</param>
        /// <param name="priceTableStandardRevision">価格表標準改訂</param>
        /// <returns>影響を受けた行</returns>
        public int Delete(string priceTableStandardYear, string priceTableStandardMonth, short priceTableStandardRevision) {
            // Deletes one version by its full key, enabled or not, and returns the affected count,
            // which is 0 when no such version exists; only this table is changed by the statement.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("DELETE FROM M_PriceTableStandardYears");
            sqlBuilder.Append(" WHERE PriceTableStandardRevision = @PriceTableStandardRevision");
            sqlBuilder.Append(" AND PriceTableStandardMonth = @PriceTableStandardMonth");
            sqlBuilder.Append(" AND PriceTableStandardYear = @PriceTableStandardYear");

            var valueObject = new
            {
                PriceTableStandardYear = priceTableStandardYear,
                PriceTableStandardMonth = priceTableStandardMonth,
                PriceTableStandardRevision = priceTableStandardRevision,
            };

            return this.Connection.Execute(sqlBuilder.ToString(), valueObject);
        }
        #endregion
    }
}
