/*
 * Writes one inherited-condition row taken wholly from the entity. Unlike the disable-condition
 * and material-selection inserts, nothing is computed in SQL.
 */
using System.Linq;
using Dapper;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    public partial class ConstructionPackageConditionInheritedConditionDao
    {
        /// <summary>
        /// All fifteen values come from the entity. The caller sets the key, the condition, the
        /// inherited references, the Enabled flag, the update user and the timestamp before
        /// calling.
        /// </summary>
        public int Insert(ConstructionPackageConditionInheritedConditionDBEntity entity)
        {
            var sql = new System.Text.StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackageConditionInheritedConditions");
            // VALUES has no column list, so the fifteen placeholders must stay in the table's
            // column order. Any change to the table's columns needs a matching change here.
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            // After the six package key values come the condition pair, then the inherited price
            // table type and code, and then the inherited condition pair.
            sql.Append(" @ConditionCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @InheritedPriceTableType,");
            sql.Append(" @InheritedPriceTableCode,");
            sql.Append(" @InheritedConditionCode,");
            sql.Append(" @InheritedConditionItemCode,");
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
                InheritedPriceTableType = entity.InheritedPriceTableType,
                InheritedPriceTableCode = entity.InheritedPriceTableCode,
                InheritedConditionCode = entity.InheritedConditionCode,
                InheritedConditionItemCode = entity.InheritedConditionItemCode,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            // Returns Dapper's affected row count, 1 on success.
            return Connection.Execute(sql.ToString(), parms);
        }
    }
}
