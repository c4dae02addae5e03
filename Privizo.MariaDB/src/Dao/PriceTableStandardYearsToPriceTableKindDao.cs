/*
 * Reads and writes C_PriceTableStandardYearsToPriceTableKinds, which links a price table standard
 * version (standard year, month and revision) to price table kinds, each given by price table
 * year, month, revision and orderer category code. Select returns every kind linked to one
 * standard version, Insert adds a single link, and Delete removes all links of a standard version
 * in one statement. None of these queries filter on an enabled flag, so every link is seen and
 * deleted. SQL is built with a StringBuilder and run through Dapper on the base class connection.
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
    /// <summary>価格表を見るための価格表標準年Daoです</summary>
    public sealed class PriceTableStandardYearsToPriceTableKindDao : BaseDao
    {
        #region コンストラクタ
        /// <summary>コンストラクタ</summary>
        /// <param name="connection">DB接続</param>
        public PriceTableStandardYearsToPriceTableKindDao(MySqlConnection connection)
            : base(connection)
        {
        }
        #endregion

        #region クラス関数
        /// <summary>SELECT</summary>
        /// <param name="priceTableStandardYear">価格表標準年</param>
        /// <param name="priceTableStandardMonth">価格表標準月</param>
        /// <param name="priceTableStandardRevision">価格表標準改定</param>
        /// <returns>価格表を見るための価格表標準年エンティティ</returns>
        public IEnumerable<PriceTableStandardYearsToPriceTableKindDBEntity> Select(
                            string priceTableStandardYear,
                            string priceTableStandardMonth,
                            short priceTableStandardRevision) {
            // Aliases equal the property names of PriceTableStandardYearsToPriceTableKindDBEntity,
            // so Dapper maps each column by name.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" CPTSYTPTK.PriceTableStandardYear AS PriceTableStandardYear,");
            sqlBuilder.Append(" CPTSYTPTK.PriceTableStandardMonth AS PriceTableStandardMonth,");
            sqlBuilder.Append(" CPTSYTPTK.PriceTableStandardRevision AS PriceTableStandardRevision,");
            sqlBuilder.Append(" CPTSYTPTK.PriceTableYear AS PriceTableYear,");
            sqlBuilder.Append(" CPTSYTPTK.PriceTableMonth AS PriceTableMonth,");
            sqlBuilder.Append(" CPTSYTPTK.PriceTableRevision AS PriceTableRevision,");
            sqlBuilder.Append(" CPTSYTPTK.PriceTableOrdererCategoryCode AS PriceTableOrdererCategoryCode");
            sqlBuilder.Append(" FROM C_PriceTableStandardYearsToPriceTableKinds CPTSYTPTK");
            // Filters only on the standard version key, so one call returns every linked price
            // table kind; with no ORDER BY, the row order is not fixed.
            sqlBuilder.Append(" WHERE CPTSYTPTK.PriceTableStandardRevision = @PriceTableStandardRevision");
            sqlBuilder.Append(" AND CPTSYTPTK.PriceTableStandardMonth = @PriceTableStandardMonth");
            sqlBuilder.Append(" AND CPTSYTPTK.PriceTableStandardYear = @PriceTableStandardYear");

            var valueObject = new
            {
                PriceTableStandardYear = priceTableStandardYear,
                PriceTableStandardMonth = priceTableStandardMonth,
                PriceTableStandardRevision = priceTableStandardRevision
            };

            // The Dapper result is returned as it is, and it is an empty sequence when the version
            // has no links.
            return this.Connection.Query<PriceTableStandardYearsToPriceTableKindDBEntity>(sqlBuilder.ToString(), valueObject);
        }

        /// <summary>INSERT</summary>
        /// <param name="entity">価格表を見るための価格表標準年エンティティ</param>
        public void Insert(PriceTableStandardYearsToPriceTableKindDBEntity entity) {
            // Seven values are bound by position with no column list: the first three are the
            // standard version key and the last four the price table kind key, and their order
            // must match the table's columns.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("INSERT INTO C_PriceTableStandardYearsToPriceTableKinds");
            sqlBuilder.Append(" VALUES(");
            sqlBuilder.Append(" @PriceTableStandardYear,");
            sqlBuilder.Append(" @PriceTableStandardMonth,");
            sqlBuilder.Append(" @PriceTableStandardRevision,");
            sqlBuilder.Append(" @PriceTableYear,");
            sqlBuilder.Append(" @PriceTableMonth,");
            sqlBuilder.Append(" @PriceTableRevision,");
            sqlBuilder.Append(" @PriceTableOrdererCategoryCode)");

            var valueObject = new
            {
                entity.PriceTableStandardYear,
                entity.PriceTableStandardMonth,
                entity.PriceTableStandardRevision,
                entity.PriceTableYear,
                entity.PriceTableMonth,
                entity.PriceTableRevision,
                entity.PriceTableOrdererCategoryCode,
            };

            // The affected row count is discarded, so failures reach the caller only as
            // exceptions.
            this.Connection.Execute(sqlBuilder.ToString(), valueObject);
        }

        /// <summary>DELETE</summary>
        /// <param name="priceTableStandardYear">価格表標準年</param>
        /// <param name="priceTableStandardMonth">価格表標準月</param>
        /// <param name="priceTableStandardRevision">価格表標準改定</param>
        public void Delete(string priceTableStandardYear, string priceTableStandardMonth, short priceTableStandardRevision) {
            // Removes every link of the standard version at once rather than a single link; no
            // error arises when none exist.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("DELETE FROM C_PriceTableStandardYearsToPriceTableKinds");
            sqlBuilder.Append(" WHERE PriceTableStandardRevision = @PriceTableStandardRevision");
            sqlBuilder.Append(" AND PriceTableStandardMonth = @PriceTableStandardMonth");
            sqlBuilder.Append(" AND PriceTableStandardYear = @PriceTableStandardYear");

            var valueObject = new
            {
                PriceTableStandardYear = priceTableStandardYear,
                PriceTableStandardMonth = priceTableStandardMonth,
                PriceTableStandardRevision = priceTableStandardRevision,
            };

            this.Connection.Execute(sqlBuilder.ToString(), valueObject);
        }
        #endregion
    }
}
