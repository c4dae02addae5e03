/*
 * Manages M_MachineOperationStandardCategories, the list of standard categories defined under a
 * four-part estimate key of year, month, revision and orderer category code. Select returns only
 * enabled categories, in display order. Insert appends a category at the end of that order by
 * computing DisplayOrder in the statement itself, and Delete clears all categories of one key.
 * Delete takes no category code, so it cannot remove a single category.
 */
namespace Privizo.MariaDB.Dao
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Dapper;
    using MySql.Data.MySqlClient;
    using Privizo.MariaDB.Dao.Bases;
    using Privizo.MariaDB.DBEntities;

    /// <summary>
    /// 機器装置見積形態分類DAO
    /// </summary>
    public class MachineOperationStandardCategoryDao : BaseDao
    {
        /// <summary>
        /// The constructor only hands the connection to BaseDao; queries run on the inherited
        /// Connection, and nothing here opens or closes it.
        /// </summary>
        public MachineOperationStandardCategoryDao(MySqlConnection connection)
            : base(connection)
        {
        }

        #region select by parameter

        /// <summary>
        /// 取得
        /// </summary>
        /// <param name="machineOperationYear">機器装置見積年度</param>
        /// <param name="machineOperationMonth">機器装置見積月</param>
        /// <param name="machineOperationRevision">機器装置見積改訂版</param>
        /// <param name="machineOperationOrdererCategoryCode">機器装置見積発注先区分コード</param>
        /// <returns>取得結果</returns>
        public List<MachineOperationStandardCategoryDBEntity> Select(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode)
        {
            // Unlike the other Select methods in these DAOs, this one filters on Enabled = True,
            // so disabled categories never appear in the result, even though Delete still removes
            // them.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT");
            queryBuilder.Append(" MMOSC.MachineOperationYear AS MachineOperationYear,");
            queryBuilder.Append(" MMOSC.MachineOperationMonth AS MachineOperationMonth,");
            queryBuilder.Append(" MMOSC.MachineOperationRevision AS MachineOperationRevision,");
            queryBuilder.Append(" MMOSC.MachineOperationOrdererCategoryCode AS MachineOperationOrdererCategoryCode,");
            queryBuilder.Append(" MMOSC.MachineOperationStandardCategoryCode AS MachineOperationStandardCategoryCode,");
            queryBuilder.Append(" MMOSC.MachineOperationStandardCategoryName AS MachineOperationStandardCategoryName,");
            queryBuilder.Append(" MMOSC.DisplayOrder AS DisplayOrder,");
            queryBuilder.Append(" MMOSC.Enabled AS Enabled,");
            queryBuilder.Append(" MMOSC.UpdateUserCode AS UpdateUserCode,");
            queryBuilder.Append(" MMOSC.UpdateTimestamp AS UpdateTimestamp");
            queryBuilder.Append(" FROM M_MachineOperationStandardCategories MMOSC");
            queryBuilder.Append(" WHERE MMOSC.Enabled = True");
            queryBuilder.Append(" AND MMOSC.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            queryBuilder.Append(" AND MMOSC.MachineOperationRevision = @MachineOperationRevision");
            queryBuilder.Append(" AND MMOSC.MachineOperationMonth = @MachineOperationMonth");
            queryBuilder.Append(" AND MMOSC.MachineOperationYear = @MachineOperationYear");
            // Categories come back in ascending DisplayOrder, the same number that Insert assigns,
            // so they appear in insertion order as long as DisplayOrder stays as Insert set it.
            queryBuilder.Append(" ORDER BY MMOSC.DisplayOrder");

            // The anonymous members are camel-case copies of the arguments, while the SQL uses
            // Pascal-case placeholders; Dapper binds them by name without regard to letter case,
            // so only a change of spelling breaks the binding.
            var param = new
            {
                machineOperationYear,
                machineOperationMonth,
                machineOperationRevision,
                machineOperationOrdererCategoryCode
            };
            return Connection.Query<MachineOperationStandardCategoryDBEntity>(queryBuilder.ToString(), param).ToList();
        }
        #endregion

        #region insert
        /// <summary>
        /// 挿入
        /// </summary>
        /// <param name="entity">機器装置見積形態分類</param>
        public int Insert(MachineOperationStandardCategoryDBEntity entity)
        {
            // The INSERT lists no columns, so the ten values must follow the table's column order,
            // with DisplayOrder in the seventh position.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("INSERT INTO M_MachineOperationStandardCategories");
            queryBuilder.Append(" VALUES(");
            queryBuilder.Append(" @MachineOperationYear,");
            queryBuilder.Append(" @MachineOperationMonth,");
            queryBuilder.Append(" @MachineOperationRevision,");
            queryBuilder.Append(" @MachineOperationOrdererCategoryCode,");
            queryBuilder.Append(" @MachineOperationStandardCategoryCode,");
            queryBuilder.Append(" @MachineOperationStandardCategoryName,");
            // DisplayOrder is computed across the whole four-part key, not per category code: if a
            // key already holds orders 1 to 3, the new category gets 4, and for an empty key
            // COALESCE gives 1.
            queryBuilder.Append(" (SELECT");
            queryBuilder.Append(" COALESCE(MAX(MMOSC.DisplayOrder) + 1, 1) AS DisplayOrder");
            queryBuilder.Append(" FROM M_MachineOperationStandardCategories MMOSC");
            queryBuilder.Append(" WHERE MMOSC.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            queryBuilder.Append(" AND MMOSC.MachineOperationRevision = @MachineOperationRevision");
            queryBuilder.Append(" AND MMOSC.MachineOperationMonth = @MachineOperationMonth");
            queryBuilder.Append(" AND MMOSC.MachineOperationYear = @MachineOperationYear),");
            queryBuilder.Append(" @Enabled,");
            queryBuilder.Append(" @UpdateUserCode,");
            queryBuilder.Append(" @UpdateTimestamp)");

            var param = new
            {
                entity.MachineOperationYear,
                entity.MachineOperationMonth,
                entity.MachineOperationRevision,
                entity.MachineOperationOrdererCategoryCode,
                entity.MachineOperationStandardCategoryCode,
                entity.MachineOperationStandardCategoryName,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };
            // Returns the affected-row count reported by Execute; database errors arrive as
            // exceptions.
            return this.Connection.Execute(queryBuilder.ToString(), param);
        }
        #endregion

        #region delete
        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="machineOperationYear">機器装置見積年度</param>
        /// <param name="machineOperationMonth">機器装置見積月</param>
        /// <param name="machineOperationRevision">機器装置見積改訂版</param>
        /// <param name="machineOperationOrdererCategoryCode">機器装置見積発注先区分コード</param>
        /// <returns>削除件数</returns>
        public int Delete(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode)
        {
            // Deletes every category of one year, month, revision and orderer combination, enabled
            // or not, and returns the number of rows removed, which is 0 when none matched.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("DELETE FROM M_MachineOperationStandardCategories");
            queryBuilder.Append(" WHERE MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            queryBuilder.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            queryBuilder.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            queryBuilder.Append(" AND MachineOperationYear = @MachineOperationYear");

            // The member names differ from the placeholders only in letter case, as in Select; a
            // null value binds as SQL NULL and matches no row.
            var param = new
            {
                machineOperationYear,
                machineOperationMonth,
                machineOperationRevision,
                machineOperationOrdererCategoryCode
            };
            return Connection.Execute(queryBuilder.ToString(), param);
        }
        #endregion
    }
}
