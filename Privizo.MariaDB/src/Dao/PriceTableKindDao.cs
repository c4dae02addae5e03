/*
 * Reads, adds and removes rows of M_PriceTableKinds. Each row is identified by a price table year,
 * month, revision and orderer category code, and carries yardstick and construction package year,
 * month and revision, an enabled flag and an update user and timestamp. Every method builds its
 * SQL text with a StringBuilder and runs it through Dapper on the connection held by the base
 * class, taking values as named parameters from an anonymous object. Both Select overloads see
 * only enabled rows, while Delete removes a row by key whatever its enabled flag. The methods
 * share no state besides that connection.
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
    /// <summary>価格表種別</summary>
    public class PriceTableKindDao : BaseDao
    {
        #region コンストラクタ
        /// <summary>コンストラクタ</summary>
        /// <param name="connection">接続</param>
        public PriceTableKindDao(MySqlConnection connection)
            : base(connection) {
        }
        #endregion

        #region 公開関数
        /// <summary>SELECT</summary>
        /// <returns>価格表種別エンティティ</returns>
        public IEnumerable<PriceTableKindDBEntity> Select()
        {
            // Each column is aliased to the name of a PriceTableKindDBEntity property so that
            // Dapper can fill that property by name; a mismatched alias is not reported, and the
            // property keeps its default value.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" MPTK.PriceTableYear AS PriceTableYear,");
            sqlBuilder.Append(" MPTK.PriceTableMonth AS PriceTableMonth,");
            sqlBuilder.Append(" MPTK.PriceTableRevision AS PriceTableRevision,");
            sqlBuilder.Append(" MPTK.PriceTableOrdererCategoryCode AS PriceTableOrdererCategoryCode,");
            sqlBuilder.Append(" MPTK.YardstickYear AS YardstickYear,");
            sqlBuilder.Append(" MPTK.YardstickMonth AS YardstickMonth,");
            sqlBuilder.Append(" MPTK.YardstickRevision AS YardstickRevision,");
            sqlBuilder.Append(" MPTK.ConstructionPackageYear AS ConstructionPackageYear,");
            sqlBuilder.Append(" MPTK.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sqlBuilder.Append(" MPTK.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sqlBuilder.Append(" MPTK.Enabled AS Enabled,");
            sqlBuilder.Append(" MPTK.UpdateUserCode AS UpdateUserCode,");
            sqlBuilder.Append(" MPTK.UpdateTimestamp AS UpdateTimestamp");
            sqlBuilder.Append(" FROM M_PriceTableKinds MPTK");
            // Disabled rows are left out here, and with no ORDER BY the rows come back in whatever
            // order the server returns them.
            sqlBuilder.Append(" WHERE MPTK.Enabled = True");

            // No parameters are needed, so the query text is passed alone; when no enabled row
            // exists the result is an empty sequence, not null.
            return this.Connection.Query<PriceTableKindDBEntity>(sqlBuilder.ToString());
        }

        /// <summary>SELECT</summary>
        /// <param name="priceTableYear">価格表年</param>
        /// <param name="priceTableMonth">価格表月</param>
        /// <param name="priceTableRevision">価格表改訂</param>
        /// <param name="priceTableOrdererCategoryCode">価格表発注者区分コード</param>
        /// <returns>価格表種別エンティティ</returns>
        public PriceTableKindDBEntity Select(
                            string priceTableYear,
                            string priceTableMonth,
                            short priceTableRevision,
                            string priceTableOrdererCategoryCode)
        {
            // Uses the same column list as the parameterless overload and narrows it by the full
            // four-part key; both lists must be kept in step when a column is added.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" MPTK.PriceTableYear AS PriceTableYear,");
            sqlBuilder.Append(" MPTK.PriceTableMonth AS PriceTableMonth,");
            sqlBuilder.Append(" MPTK.PriceTableRevision AS PriceTableRevision,");
            sqlBuilder.Append(" MPTK.PriceTableOrdererCategoryCode AS PriceTableOrdererCategoryCode,");
            sqlBuilder.Append(" MPTK.YardstickYear AS YardstickYear,");
            sqlBuilder.Append(" MPTK.YardstickMonth AS YardstickMonth,");
            sqlBuilder.Append(" MPTK.YardstickRevision AS YardstickRevision,");
            sqlBuilder.Append(" MPTK.ConstructionPackageYear AS ConstructionPackageYear,");
            sqlBuilder.Append(" MPTK.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sqlBuilder.Append(" MPTK.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sqlBuilder.Append(" MPTK.Enabled AS Enabled,");
            sqlBuilder.Append(" MPTK.UpdateUserCode AS UpdateUserCode,");
            sqlBuilder.Append(" MPTK.UpdateTimestamp AS UpdateTimestamp");
            sqlBuilder.Append(" FROM M_PriceTableKinds MPTK");
            sqlBuilder.Append(" WHERE MPTK.Enabled = True");
            // The four conditions together form the lookup key; each @ name is bound to the
            // property of the same name on the anonymous object below, so binding goes by name,
            // not by position.
            sqlBuilder.Append(" AND MPTK.PriceTableOrdererCategoryCode = @PriceTableOrdererCategoryCode");
            sqlBuilder.Append(" AND MPTK.PriceTableRevision = @PriceTableRevision");
            sqlBuilder.Append(" AND MPTK.PriceTableMonth = @PriceTableMonth");
            sqlBuilder.Append(" AND MPTK.PriceTableYear = @PriceTableYear");

            // Year, month and category code are bound as strings and the revision as a short,
            // following the method's parameter types.
            var valueObject = new
            {
                PriceTableYear = priceTableYear,
                PriceTableMonth = priceTableMonth,
                PriceTableRevision = priceTableRevision,
                PriceTableOrdererCategoryCode = priceTableOrdererCategoryCode,
            };

            try
            {
                // Count() and ElementAt(0) both walk the result. A single match is returned, while
                // zero matches and two or more matches both give null, so a duplicated key reads
                // as not found rather than as an error.
                var result = this.Connection.Query<PriceTableKindDBEntity>(sqlBuilder.ToString(), valueObject);
                return result.Count() == 1 ? result.ElementAt(0) : null;
            }
            catch
            {
                // Exceptions from the connection or the query reach the caller unchanged, with
                // their original stack trace.
                throw;
            }
        }

        /// <summary>INSERT</summary>
        /// <param name="entity">価格表種別エンティティ</param>
        public void Insert(PriceTableKindDBEntity entity)
        {
            // The INSERT names no columns, so the thirteen values are bound by position: their
            // order here must match the column order of M_PriceTableKinds, and adding or
            // reordering a table column changes where each value lands or makes the statement
            // fail.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("INSERT INTO M_PriceTableKinds");
            sqlBuilder.Append(" VALUES(");
            sqlBuilder.Append(" @PriceTableYear,");
            sqlBuilder.Append(" @PriceTableMonth,");
            sqlBuilder.Append(" @PriceTableRevision,");
            sqlBuilder.Append(" @PriceTableOrdererCategoryCode,");
            sqlBuilder.Append(" @YardstickYear,");
            sqlBuilder.Append(" @YardstickMonth,");
            sqlBuilder.Append(" @YardstickRevision,");
            sqlBuilder.Append(" @ConstructionPackageYear,");
            sqlBuilder.Append(" @ConstructionPackageMonth,");
            sqlBuilder.Append(" @ConstructionPackageRevision,");
            sqlBuilder.Append(" @Enabled,");
            sqlBuilder.Append(" @UpdateUserCode,");
            sqlBuilder.Append(" @UpdateTimestamp)");

            // Each member takes its name from the entity property, so PriceTableYear binds to
            // @PriceTableYear and so on; Enabled and the update user and timestamp are written
            // exactly as supplied, with no defaults filled in here.
            var valueObject = new
            {
                entity.PriceTableYear,
                entity.PriceTableMonth,
                entity.PriceTableRevision,
                entity.PriceTableOrdererCategoryCode,
                entity.YardstickYear,
                entity.YardstickMonth,
                entity.YardstickRevision,
                entity.ConstructionPackageYear,
                entity.ConstructionPackageMonth,
                entity.ConstructionPackageRevision,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp,
            };

            try
            {
                // The affected row count returned by Execute is discarded, so the caller learns of
                // a failed insert only through an exception.
                this.Connection.Execute(sqlBuilder.ToString(), valueObject);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>DELETE</summary>
        /// <param name="priceTableYear">価格表年</param>
        /// <param name="priceTableMonth">価格表月</param>
        /// <param name="priceTableRevision">価格表改訂</param>
        /// <param name="priceTableOrdererCategoryCode">価格表発注者区分コード</param>
        public void Delete(string priceTableYear, string priceTableMonth, short priceTableRevision, string priceTableOrdererCategoryCode) {
            // Unlike the Select overloads, this WHERE clause has no Enabled condition, so a
            // disabled row with this key is deleted too; if no row matches, nothing is removed and
            // no error is raised.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("DELETE FROM M_PriceTableKinds");
            sqlBuilder.Append(" WHERE PriceTableOrdererCategoryCode = @PriceTableOrdererCategoryCode");
            sqlBuilder.Append(" AND PriceTableRevision = @PriceTableRevision");
            sqlBuilder.Append(" AND PriceTableMonth = @PriceTableMonth");
            sqlBuilder.Append(" AND PriceTableYear = @PriceTableYear");

            var valueObject = new
            {
                PriceTableYear = priceTableYear,
                PriceTableMonth = priceTableMonth,
                PriceTableRevision = priceTableRevision,
                PriceTableOrdererCategoryCode = priceTableOrdererCategoryCode,
            };

            try {
                this.Connection.Execute(sqlBuilder.ToString(), valueObject);
            }
            catch {
                throw;
            }
        }
        #endregion
    }
}
