/*
 * Adds material-selection rows for a construction package. Insert asks the database to set
 * DisplayOrder to one more than the highest order already stored for the same package key,
 * condition code and condition item code, so each condition item keeps its own list that grows at
 * the end. CopyInsert writes DisplayOrder and every other value straight from the entity, which
 * keeps the order of rows copied from another package. Both statements give values by position, so
 * the value order must match the table's columns.
 */
using System.Linq;
using Dapper;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    public partial class ConstructionPackageConditionMaterialSelectionDao
    {
        /// <summary>
        /// Returns Dapper's affected row count, 1 on success. The caller supplies every value
        /// except DisplayOrder.
        /// </summary>
        public int Insert(ConstructionPackageConditionMaterialSelectionDBEntity entity)
        {
            var sql = new System.Text.StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackageConditionMaterialSelections");
            // There is no column list, so the fifteen values go into the table's columns by
            // position, with DisplayOrder twelfth, after Remarks.
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @RecommendFormula,");
            sql.Append(" @Remarks,");
            // This subquery supplies DisplayOrder. It is scoped by eight columns: the six package
            // key columns plus ConditionCode and ConditionItemCode.
            sql.Append(" (SELECT");
            // MAX over no rows is NULL, and NULL + 1 is NULL, so COALESCE gives 1 for the first
            // row. Example: orders 1, 2 and 3 under one condition item give 4, while a row for a
            // different ConditionItemCode in the same package still starts at 1.
            sql.Append(" COALESCE(MAX(MCPCMS.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_ConstructionPackageConditionMaterialSelections MCPCMS");
            // Narrowing by ConditionItemCode and ConditionCode keeps a separate numbering for each
            // condition item. The disable-condition insert, by contrast, numbers per package.
            sql.Append(" WHERE MCPCMS.ConditionItemCode = @ConditionItemCode");
            sql.Append(" AND MCPCMS.ConditionCode = @ConditionCode");
            sql.Append(" AND MCPCMS.ConstructionPackageCode = @ConstructionPackageCode");
            sql.Append(" AND MCPCMS.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND MCPCMS.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND MCPCMS.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND MCPCMS.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND MCPCMS.ConstructionPackageYear = @ConstructionPackageYear),");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // Dapper binds each @ name in the SQL to the property of the same name here.
            var parms = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                ConstructionPackageCode = entity.ConstructionPackageCode,
                ConditionCode = entity.ConditionCode,
                ConditionItemCode = entity.ConditionItemCode,
                BasicUnitPriceCode = entity.BasicUnitPriceCode,
                RecommendFormula = entity.RecommendFormula,
                Remarks = entity.Remarks,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            return Connection.Execute(sql.ToString(), parms);
        }

        /// <summary>
        /// Takes DisplayOrder from the entity instead of the subquery, so copied rows keep their
        /// source positions and nothing is renumbered.
        /// </summary>
        public int CopyInsert(ConstructionPackageConditionMaterialSelectionDBEntity entity)
        {
            var sql = new System.Text.StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackageConditionMaterialSelections");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @RecommendFormula,");
            sql.Append(" @Remarks,");
            // This is the twelfth value, the same position the subquery fills in Insert.
            sql.Append(" @DisplayOrder,");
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
                ConditionCode = entity.ConditionCode,
                ConditionItemCode = entity.ConditionItemCode,
                BasicUnitPriceCode = entity.BasicUnitPriceCode,
                RecommendFormula = entity.RecommendFormula,
                Remarks = entity.Remarks,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            // Returns the affected row count, 1 when the copy is written.
            return Connection.Execute(sql.ToString(), parms);
        }


    }
}
