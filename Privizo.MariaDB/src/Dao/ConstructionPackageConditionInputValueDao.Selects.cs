/*
 * Reads input-value rows and gives the partial class its constructor. The constructor passes the
 * MySQL connection to BaseDao, and every statement in Select, Insert and Delete runs on
 * Connection. Select matches five key columns and leaves out the package code. It therefore
 * returns rows of all packages in the given year, month, revision and category pair.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    public partial class ConstructionPackageConditionInputValueDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao's constructor.
        /// </summary>
        public ConstructionPackageConditionInputValueDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// A null argument yields an empty list, because equality with NULL never holds in SQL.
        /// </summary>
        public List<ConstructionPackageConditionInputValueDBEntity> Select(string constructionPackageYear
            , string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode
            , string constructionPackageStandardCategoryCode)
        {
            var sql = new System.Text.StringBuilder();

            sql.Append("SELECT");
            // Plain column names map by name onto the properties of
            // ConstructionPackageConditionInputValueDBEntity.
            sql.Append(" ConstructionPackageYear,");
            sql.Append(" ConstructionPackageMonth,");
            sql.Append(" ConstructionPackageRevision,");
            sql.Append(" ConstructionPackageOrdererCategoryCode,");
            sql.Append(" ConstructionPackageStandardCategoryCode,");
            sql.Append(" ConstructionPackageCode,");
            sql.Append(" ConditionCode,");
            sql.Append(" Node,");
            sql.Append(" DefaultInputValueFormula,");
            sql.Append(" PlaceHolderValueFormula,");
            sql.Append(" InputCheckFormula,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_ConstructionPackageConditionInputValues");
            // Unlike Delete, there is no ConstructionPackageCode condition, so one call can return
            // rows of several packages.
            sql.Append(" WHERE ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");

            var parms = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
            };

            // ToList returns a concrete list. Rows keep the database's order, which is not fixed
            // here because there is no ORDER BY.
            return Connection.Query<ConstructionPackageConditionInputValueDBEntity>(sql.ToString(), parms).ToList();
        }
        
    }
}
