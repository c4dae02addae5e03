/*
 * Reads inherited-condition rows and supplies the constructor that gives this partial class its
 * connection. Select filters by year, month, revision, orderer category and standard category but
 * not by package code. One call therefore returns the inherited conditions of all packages in that
 * group, the same group that Delete narrows further by package code.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    public partial class ConstructionPackageConditionInheritedConditionDao : BaseDao
    {
        /// <summary>
        /// Hands the connection to BaseDao's constructor.
        /// </summary>
        public ConstructionPackageConditionInheritedConditionDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Returns IEnumerable, not List like the sibling DAOs. With Dapper's default buffered
        /// query, the rows are already read into memory when the method returns.
        /// </summary>
        public IEnumerable<ConstructionPackageConditionInheritedConditionDBEntity> Select(string constructionPackageYear
            , string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode
            , string constructionPackageStandardCategoryCode)
        {
            var sql = new System.Text.StringBuilder();

            sql.Append("SELECT");
            // Columns are selected by plain name, which Dapper maps to entity properties of the
            // same name.
            sql.Append(" ConstructionPackageYear,");
            sql.Append(" ConstructionPackageMonth,");
            sql.Append(" ConstructionPackageRevision,");
            sql.Append(" ConstructionPackageOrdererCategoryCode,");
            sql.Append(" ConstructionPackageStandardCategoryCode,");
            sql.Append(" ConstructionPackageCode,");
            sql.Append(" ConditionCode,");
            sql.Append(" ConditionItemCode,");
            sql.Append(" InheritedPriceTableType,");
            sql.Append(" InheritedPriceTableCode,");
            sql.Append(" InheritedConditionCode,");
            sql.Append(" InheritedConditionItemCode,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_ConstructionPackageConditionInheritedConditions");
            // A null argument matches no row, so the result is then empty.
            sql.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");

            var parms = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
            };

            // Rows come back in no fixed order, because there is no ORDER BY. No matches give an
            // empty sequence.
            return Connection.Query<ConstructionPackageConditionInheritedConditionDBEntity>(sql.ToString(), parms);
        }
        
    }
}
