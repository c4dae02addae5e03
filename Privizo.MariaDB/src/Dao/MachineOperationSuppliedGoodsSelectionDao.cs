/*
 * Maintains M_MachineOperationSuppliedGoodsSelections, where each row ties a machine operation
 * code and a constitution sequence to an expense kind aggregate code and a selection formula under
 * the five-part estimate key. Select reads all rows of a key, Insert writes one row exactly as the
 * entity holds it, and Delete removes all rows of one code. Unlike the remarks and PDF condition
 * DAOs, no sequence is computed here, so ConstitutionSequence must come from the caller.
 * SelectionFormula is stored and returned as given, and nothing here evaluates it.
 */
namespace Privizo.MariaDB.Dao
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Dapper;
    using MariaDB.DBEntities;
    using MySql.Data.MySqlClient;
    using Privizo.MariaDB.Dao.Bases;

    /// <summary>
    /// 機器装置見積構成品選定DAO
    /// </summary>
    public class MachineOperationSuppliedGoodsSelectionDao : BaseDao
    {
        /// <summary>
        /// The connection is only passed to BaseDao; every statement runs on the inherited
        /// Connection.
        /// </summary>
        public MachineOperationSuppliedGoodsSelectionDao(MySqlConnection connection)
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
        /// <param name="machineOperationStandardCategoryCode">機器装置見積形態分類コード</param>
        /// <returns>取得結果</returns>
        public List<MachineOperationSuppliedGoodsSelectionDBEntity> Select(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode)
        {
            // Rows are returned whether or not Enabled is set, so any filtering on it is up to the
            // caller.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT");
            queryBuilder.Append(" MMS.MachineOperationYear,");
            queryBuilder.Append(" MMS.MachineOperationMonth,");
            queryBuilder.Append(" MMS.MachineOperationRevision,");
            queryBuilder.Append(" MMS.MachineOperationOrdererCategoryCode,");
            queryBuilder.Append(" MMS.MachineOperationStandardCategoryCode,");
            queryBuilder.Append(" MMS.MachineOperationCode,");
            queryBuilder.Append(" MMS.ConstitutionSequence,");
            queryBuilder.Append(" MMS.ExpenseKindAggregateCode,");
            queryBuilder.Append(" MMS.SelectionFormula,");
            queryBuilder.Append(" MMS.Enabled,");
            queryBuilder.Append(" MMS.UpdateUserCode,");
            queryBuilder.Append(" MMS.UpdateTimestamp");
            queryBuilder.Append(" FROM M_MachineOperationSuppliedGoodsSelections MMS");
            queryBuilder.Append(" WHERE MMS.MachineOperationYear = @MachineOperationYear");
            queryBuilder.Append(" AND MMS.MachineOperationMonth = @MachineOperationMonth");
            queryBuilder.Append(" AND MMS.MachineOperationRevision = @MachineOperationRevision");
            queryBuilder.Append(" AND MMS.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            // The query has no ORDER BY, so the order of rows, including by MachineOperationCode
            // or ConstitutionSequence, is whatever the database returns and should not be relied
            // on.
            queryBuilder.Append(" AND MMS.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");

            // The property names equal the placeholders, so Dapper binds each argument to its @
            // name.
            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };
            // Each column maps onto the entity property of the same name; when nothing matches,
            // the result is an empty list rather than null.
            return Connection.Query<MachineOperationSuppliedGoodsSelectionDBEntity>(queryBuilder.ToString(), param).ToList();
        }
        #endregion

        #region insert
        /// <summary>
        /// 挿入
        /// </summary>
        /// <param name="entity">機器装置見積構成品選定</param>
        public int Insert(MachineOperationSuppliedGoodsSelectionDBEntity entity)
        {
            // With no column list, the twelve values bind by position to the table's columns, so
            // their order here must match the table exactly.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("INSERT INTO M_MachineOperationSuppliedGoodsSelections");
            queryBuilder.Append(" VALUES(");
            queryBuilder.Append(" @MachineOperationYear,");
            queryBuilder.Append(" @MachineOperationMonth,");
            queryBuilder.Append(" @MachineOperationRevision,");
            queryBuilder.Append(" @MachineOperationOrdererCategoryCode,");
            queryBuilder.Append(" @MachineOperationStandardCategoryCode,");
            queryBuilder.Append(" @MachineOperationCode,");
            // ConstitutionSequence is taken from the entity unchanged, so the caller chooses the
            // number, for example 1, 2 and 3 for three rows of one code.
            queryBuilder.Append(" @ConstitutionSequence,");
            queryBuilder.Append(" @ExpenseKindAggregateCode,");
            queryBuilder.Append(" @SelectionFormula,");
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
                entity.MachineOperationCode,
                entity.ConstitutionSequence,
                entity.ExpenseKindAggregateCode,
                entity.SelectionFormula,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };
            // Returns the affected-row count from Execute; database errors come back as exceptions
            // rather than as 0.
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
        /// <param name="machineOperationStandardCategoryCode">機器装置見積形態分類コード</param>
        /// <param name="machineOperationCode">機器装置見積コード</param>
        /// <returns>削除件数</returns>
        public int Delete(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode,
            string machineOperationCode)
        {
            // Removes all selection rows of one machine operation code under the five-part key and
            // returns how many were deleted, which is 0 when none matched.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("DELETE FROM M_MachineOperationSuppliedGoodsSelections");
            queryBuilder.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            queryBuilder.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            queryBuilder.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            queryBuilder.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            queryBuilder.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            queryBuilder.Append(" AND MachineOperationCode = @MachineOperationCode");

            // Every value must be non-null to match anything, because a null binds as SQL NULL and
            // = never matches NULL.
            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
                MachineOperationCode = machineOperationCode
            };
            return Connection.Execute(queryBuilder.ToString(), param);
        }
        #endregion
    }
}
