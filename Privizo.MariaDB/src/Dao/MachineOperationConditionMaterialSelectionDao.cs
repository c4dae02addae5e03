/*
 * Reads and writes rows of M_MachineOperationConditionMaterialSelections through Dapper, using the
 * MySqlConnection given to the constructor and kept by BaseDao. Select returns every row for one
 * year, month, revision, orderer category and standard category, across all machine operation
 * codes. Delete removes the rows of a single machine operation code under those same five keys.
 * Insert and CopyInsert each write one row: Insert has the database number DisplayOrder within the
 * row's group, while CopyInsert writes the DisplayOrder carried by the entity unchanged. No method
 * here opens or closes the connection or starts a transaction, so grouping a Delete with later
 * inserts is up to the caller.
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
    /// <summary>
    /// 装置運転条件マテリアル選択Dao
    /// </summary>
    public class MachineOperationConditionMaterialSelectionDao : BaseDao
    {
        /// <summary>
        /// CTor.
        /// </summary>
        /// <param name="connection"></param>
        public MachineOperationConditionMaterialSelectionDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 装置運転条件マテリアル選択を取得します
        /// </summary>
        /// <param name="machineOperationYear">装置運転年</param>
        /// <param name="machineOperationMonth">装置運転月</param>
        /// <param name="machineOperationRevision">装置運転版数</param>
        /// <param name="machineOperationOrdererCategoryCode">装置発注区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">装置標準区分コード</param>
        /// <returns>装置運転条件マテリアル選択DBEntity</returns>
        public List<MachineOperationConditionMaterialSelectionDBEntity> Select(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode)
        {
            // After the first fragment, every fragment appended below starts with a space so the
            // joined text stays valid SQL; a fragment without that leading space would fuse two
            // tokens, such as the table name and WHERE.
            StringBuilder sql = new StringBuilder();

            // Columns are listed explicitly, and Dapper maps each one to the entity property with
            // the same name, so renaming a column here means renaming the property too; a column
            // with no matching property is left unmapped rather than reported.
            sql.Append("SELECT");
            sql.Append(" MachineOperationYear,");
            sql.Append(" MachineOperationMonth,");
            sql.Append(" MachineOperationRevision,");
            sql.Append(" MachineOperationOrdererCategoryCode,");
            sql.Append(" MachineOperationStandardCategoryCode,");
            sql.Append(" MachineOperationCode,");
            sql.Append(" ConditionCode,");
            sql.Append(" ConditionItemCode,");
            sql.Append(" BasicUnitPriceCode,");
            sql.Append(" RecommendFormula,");
            sql.Append(" Remarks,");
            sql.Append(" DisplayOrder,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_MachineOperationConditionMaterialSelections");
            // The filter uses five key columns but not MachineOperationCode, ConditionCode or
            // ConditionItemCode, so one call returns the rows of every machine operation code in
            // that revision. There is no ORDER BY, so row order is up to the database even though
            // DisplayOrder is selected.
            sql.Append(" WHERE MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationYear = @MachineOperationYear");

            // Dapper binds parameters by name, so each property name of this anonymous object must
            // match its @ placeholder in the statement above.
            var parameter = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
            };

            // ToList runs the query to completion before returning; when no row matches, the
            // result is an empty list rather than null.
            return Connection.Query<MachineOperationConditionMaterialSelectionDBEntity>(sql.ToString(), parameter).ToList();
        }

        /// <summary>
        /// 装置運転条件マテリアル選択を保存します
        /// </summary>
        /// <param name="entity">装置運転条件マテリアル選択DBEntity</param>
        /// <returns>挿入数</returns>
        public int Insert(MachineOperationConditionMaterialSelectionDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();

            // No column list is given, so the values below are matched to the table's columns by
            // position; they must keep the table's column order and count, and any change to the
            // table's columns needs the same change here.
            sql.Append("INSERT INTO M_MachineOperationConditionMaterialSelections");
            sql.Append(" VALUES ");
            sql.Append("(@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @RecommendFormula,");
            sql.Append(" @Remarks,");
            // DisplayOrder comes from this subquery, not from the entity. It takes the highest
            // DisplayOrder among rows that share the new row's eight key values (year, month,
            // revision, orderer category, standard category, machine operation code, condition
            // code and condition item code) and adds 1. Existing orders 1, 2 and 5 give 6. When no
            // such row exists, MAX yields NULL, NULL + 1 stays NULL, and COALESCE turns it into 1.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MMOCMS.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_MachineOperationConditionMaterialSelections MMOCMS");
            // The subquery reuses the same named parameters as the inserted values, so the maximum
            // is taken only within the new row's own group.
            sql.Append(" WHERE MMOCMS.ConditionItemCode = @ConditionItemCode");
            sql.Append(" AND MMOCMS.ConditionCode = @ConditionCode");
            sql.Append(" AND MMOCMS.MachineOperationCode = @MachineOperationCode");
            sql.Append(" AND MMOCMS.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MMOCMS.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MMOCMS.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MMOCMS.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MMOCMS.MachineOperationYear = @MachineOperationYear),");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var parameter = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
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

            // Execute returns the affected row count, which is 1 when the single VALUES row is
            // written; a database error is raised as an exception rather than returned as 0.
            return Connection.Execute(sql.ToString(), parameter);
        }

        /// <summary>
        /// 装置運転条件マテリアル選択の履歴保存を行います
        /// </summary>
        /// <param name="entity">装置運転条件マテリアル選択DBEntity</param>
        /// <returns>挿入数</returns>
        public int CopyInsert(MachineOperationConditionMaterialSelectionDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();

            // This uses the same positional column order as Insert, so a change to one statement's
            // column list needs the same change in the other.
            sql.Append("INSERT INTO M_MachineOperationConditionMaterialSelections");
            sql.Append(" VALUES ");
            sql.Append("(@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @RecommendFormula,");
            sql.Append(" @Remarks,");
            // Here DisplayOrder is bound from the entity as is, so a copied row keeps its
            // position: an entity with DisplayOrder 3 is stored as 3, whatever the group's current
            // maximum is.
            sql.Append(" @DisplayOrder,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var parameter = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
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

            // Returns the affected row count in the same way as Insert.
            return Connection.Execute(sql.ToString(), parameter);
        }

        /// <summary>
        /// 装置運転条件マテリアル選択を削除します
        /// </summary>
        /// <param name="machineOperationYear">装置運転年</param>
        /// <param name="machineOperationMonth">装置運転月</param>
        /// <param name="machineOperationRevision">装置運転版数</param>
        /// <param name="machineOperationOrdererCategoryCode">装置発注区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">装置標準区分コード</param>
        /// <param name="machineOperationCode">装置コード</param>
        /// <returns>削除数</returns>
        public int Delete(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode,
            string machineOperationCode)
        {
            StringBuilder sql = new StringBuilder();

            // This deletes by six keys, one more than Select uses, so only the rows of the given
            // machine operation code are removed, across all of its condition and condition item
            // codes. After that, the next Insert into any of those groups starts DisplayOrder
            // again at 1, because the subquery finds no rows.
            sql.Append("DELETE FROM M_MachineOperationConditionMaterialSelections");
            sql.Append(" WHERE MachineOperationCode = @MachineOperationCode");
            sql.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationYear = @MachineOperationYear");

            var parameter = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
                MachineOperationCode = machineOperationCode,
            };

            // Returns how many rows were removed; a result of 0 means nothing matched, and it is
            // not treated as an error here.
            return Connection.Execute(sql.ToString(), parameter);
        }
    }
}
