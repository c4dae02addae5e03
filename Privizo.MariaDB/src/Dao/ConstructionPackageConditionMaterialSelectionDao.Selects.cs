/*
 * Reads material-selection rows and gives this partial class its constructor. The MySQL connection
 * passes to BaseDao, and Select, Insert, CopyInsert and Delete all use Connection. Select filters
 * by five key columns without the package code. It returns rows for all packages and condition
 * items in the given year, month, revision and categories.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    public partial class ConstructionPackageConditionMaterialSelectionDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao's constructor.
        /// </summary>
        public ConstructionPackageConditionMaterialSelectionDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Without ORDER BY, rows are not sorted by DisplayOrder. Sorting by ConditionCode,
        /// ConditionItemCode and DisplayOrder has to happen after the call.
        /// </summary>
        public List<ConstructionPackageConditionMaterialSelectionDBEntity> Select(string constructionPackageYear
            , string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode
            , string constructionPackageStandardCategoryCode)
        {
            var sql = new System.Text.StringBuilder();

            sql.Append("SELECT");
            // Column names equal the entity's property names, which is how Dapper fills each
            // field.
            sql.Append(" ConstructionPackageYear,");
            sql.Append(" ConstructionPackageMonth,");
            sql.Append(" ConstructionPackageRevision,");
            sql.Append(" ConstructionPackageOrdererCategoryCode,");
            sql.Append(" ConstructionPackageStandardCategoryCode,");
            sql.Append(" ConstructionPackageCode,");
            sql.Append(" ConditionCode,");
            sql.Append(" ConditionItemCode,");
            sql.Append(" BasicUnitPriceCode,");
            sql.Append(" RecommendFormula,");
            sql.Append(" Remarks,");
            sql.Append(" DisplayOrder,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_ConstructionPackageConditionMaterialSelections");
            // A null argument returns an empty list, because equality with NULL is never true.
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

            // ToList gives the caller a List, which is empty when nothing matches.
            return Connection.Query<ConstructionPackageConditionMaterialSelectionDBEntity>(sql.ToString(), parms).ToList();
        }
        
    }
}
