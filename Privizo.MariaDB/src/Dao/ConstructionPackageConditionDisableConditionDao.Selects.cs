/*
 * Reads disable-condition rows and gives this partial class its constructor. The constructor hands
 * the MySQL connection to BaseDao, and Select, Insert, CopyInsert and Delete all run their SQL
 * through Connection. Select filters on five of the six key columns and leaves out the package
 * code. It therefore returns the rows of every package in one year, month, revision and category
 * pair.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    public partial class ConstructionPackageConditionDisableConditionDao : BaseDao
    {
        /// <summary>
        /// Passes the given connection to BaseDao's constructor.
        /// </summary>
        public ConstructionPackageConditionDisableConditionDao(MySqlConnection connection) : base(connection)
        {
        }

        public List<ConstructionPackageConditionDisableConditionDBEntity> Select(string constructionPackageYear
            , string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode
            , string constructionPackageStandardCategoryCode)
        {
            var sql = new System.Text.StringBuilder();

            sql.Append("SELECT");
            // Each column is aliased to its own name, which is the property name Dapper matches
            // when it fills the entity.
            sql.Append(" MCPCDC.ConstructionPackageYear AS ConstructionPackageYear,");
            sql.Append(" MCPCDC.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sql.Append(" MCPCDC.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sql.Append(" MCPCDC.ConstructionPackageOrdererCategoryCode AS ConstructionPackageOrdererCategoryCode,");
            sql.Append(" MCPCDC.ConstructionPackageStandardCategoryCode AS ConstructionPackageStandardCategoryCode,");
            sql.Append(" MCPCDC.ConstructionPackageCode AS ConstructionPackageCode,");
            sql.Append(" MCPCDC.DisableConditionSequence AS DisableConditionSequence,");
            sql.Append(" MCPCDC.DisableConditionFormula AS DisableConditionFormula,");
            sql.Append(" MCPCDC.DisableConditionCode AS DisableConditionCode,");
            sql.Append(" MCPCDC.DisableConditionItemCode AS DisableConditionItemCode,");
            sql.Append(" MCPCDC.Enabled AS Enabled,");
            sql.Append(" MCPCDC.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MCPCDC.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ConstructionPackageConditionDisableConditions MCPCDC");

            // Unlike Delete, there is no ConstructionPackageCode condition, so rows of several
            // packages can come back in one list. The ConstructionPackageCode of each entity tells
            // them apart.
            sql.Append(" WHERE MCPCDC.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND MCPCDC.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND MCPCDC.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND MCPCDC.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND MCPCDC.ConstructionPackageYear = @ConstructionPackageYear");

            var parms = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
            };

            // There is no ORDER BY, so rows arrive in whatever order the database picks, not
            // necessarily by DisableConditionSequence. An empty list, not null, is returned when
            // nothing matches, and a null argument also gives an empty list.
            return Connection.Query<ConstructionPackageConditionDisableConditionDBEntity>(sql.ToString(), parms).ToList();
        }
        
    }
}
