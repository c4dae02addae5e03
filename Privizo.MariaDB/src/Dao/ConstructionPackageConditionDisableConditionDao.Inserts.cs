/*
 * Adds disable-condition rows for a construction package in two ways. Insert has the database set
 * the row's sequence to one more than the highest sequence already stored under the same six key
 * columns, so new conditions go to the end of the package's list. CopyInsert writes every value,
 * the sequence included, straight from the entity, so rows copied from elsewhere keep their
 * numbering. Both statements give values without column names, so the value order must follow the
 * table's column order.
 */
using System.Linq;
using Dapper;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    public partial class ConstructionPackageConditionDisableConditionDao
    {
        /// <summary>
        /// Returns the number of rows Dapper reports as inserted, which is 1 when the statement
        /// succeeds. Errors from the database come back as exceptions from Execute.
        /// </summary>
        public int Insert(ConstructionPackageConditionDisableConditionDBEntity entity)
        {
            var sql = new System.Text.StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackageConditionDisableConditions");
            // No column list follows the table name, so each placeholder below goes into the
            // column at the same position. Adding, removing or reordering a table column breaks
            // this statement.
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            // The seventh value is the sequence. It is computed inside the statement from rows
            // with the same year, month, revision, orderer category, standard category and package
            // code.
            sql.Append(" (SELECT");
            // MAX returns NULL for a package with no rows yet, and NULL + 1 stays NULL, so
            // COALESCE falls back to 1. Example: stored sequences 1, 2 and 5 give 6, and no stored
            // rows give 1.
            sql.Append(" COALESCE(MAX(MCPCDC.DisableConditionSequence) + 1, 1) AS DisableConditionSequence");
            sql.Append(" FROM M_ConstructionPackageConditionDisableConditions MCPCDC");
            sql.Append(" WHERE MCPCDC.ConstructionPackageCode = @ConstructionPackageCode");
            sql.Append(" AND MCPCDC.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND MCPCDC.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND MCPCDC.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND MCPCDC.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND MCPCDC.ConstructionPackageYear = @ConstructionPackageYear),");
            sql.Append(" @DisableConditionFormula,");
            sql.Append(" @DisableConditionCode,");
            sql.Append(" @DisableConditionItemCode,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // Dapper binds each @ name in the SQL to the property of this object with the same
            // name.
            var parms = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                ConstructionPackageCode = entity.ConstructionPackageCode,
                DisableConditionSequence = entity.DisableConditionSequence,
                DisableConditionFormula = entity.DisableConditionFormula,
                DisableConditionCode = entity.DisableConditionCode,
                DisableConditionItemCode = entity.DisableConditionItemCode,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            return Connection.Execute(sql.ToString(), parms);
        }

        /// <summary>
        /// The sequence comes from the entity instead of the subquery, so copied rows keep the
        /// numbers they had at the source.
        /// </summary>
        public int CopyInsert(ConstructionPackageConditionDisableConditionDBEntity entity)
        {
            var sql = new System.Text.StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackageConditionDisableConditions");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            // This is the seventh position, the one the subquery fills in Insert.
            sql.Append(" @DisableConditionSequence,");
            sql.Append(" @DisableConditionFormula,");
            sql.Append(" @DisableConditionCode,");
            sql.Append(" @DisableConditionItemCode,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var parms = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                ConstructionPackageCode = entity.ConstructionPackageCode,
                DisableConditionSequence = entity.DisableConditionSequence,
                DisableConditionFormula = entity.DisableConditionFormula,
                DisableConditionCode = entity.DisableConditionCode,
                DisableConditionItemCode = entity.DisableConditionItemCode,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            // Returns the affected row count from Dapper, 1 for a successful single-row insert.
            return Connection.Execute(sql.ToString(), parms);
        }

     
    }
}
