/*
 * Writes one input-value row per call, with all fourteen values taken from the entity. No value is
 * computed in SQL.
 */
using System.Linq;
using Dapper;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    public partial class ConstructionPackageConditionInputValueDao
    {
        /// <summary>
        /// The caller fills every field, including Enabled, UpdateUserCode and UpdateTimestamp,
        /// because the statement sets nothing by itself.
        /// </summary>
        public int Insert(ConstructionPackageConditionInputValueDBEntity entity)
        {
            var sql = new System.Text.StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackageConditionInputValues");
            // There is no column list, so the fourteen placeholders must follow the table's column
            // order exactly. Changing the table's columns means changing this list too.
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @ConditionCode,");
            // Node follows ConditionCode, and then come the three formula values: default input
            // value, placeholder value and input check.
            sql.Append(" @Node,");
            sql.Append(" @DefaultInputValueFormula,");
            sql.Append(" @PlaceHolderValueFormula,");
            sql.Append(" @InputCheckFormula,");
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
                Node = entity.Node,
                DefaultInputValueFormula = entity.DefaultInputValueFormula,
                PlaceHolderValueFormula = entity.PlaceHolderValueFormula,
                InputCheckFormula = entity.InputCheckFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            // Returns Dapper's affected row count, 1 when the row is written. Database errors
            // arrive as exceptions.
            return Connection.Execute(sql.ToString(), parms);
        }

     
    }
}
