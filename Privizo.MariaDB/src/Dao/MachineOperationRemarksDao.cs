/*
 * Maintains M_MachineOperationRemarks, where each row is one numbered remark of a machine
 * operation code under the same five-part estimate key of year, month, revision, orderer category
 * code and standard category code. Select reads all remarks of one key, Insert and CopyInsert add
 * a single remark, and Delete removes all remarks of one code. Insert takes its sequence from the
 * private GetQuerySequence fragment, which is evaluated inside the INSERT, whereas CopyInsert
 * writes the entity's own MachineOperationRemarksSequence. Each statement is rebuilt on every call
 * and executed through Dapper on the connection held by BaseDao.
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
    /// 機器装置見積備考DAO
    /// </summary>
    public class MachineOperationRemarksDao : BaseDao
    {
        /// <summary>
        /// The connection is only passed on to BaseDao; none of the methods here opens it, closes
        /// it or wraps it in a transaction.
        /// </summary>
        public MachineOperationRemarksDao(MySqlConnection connection)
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
        public List<MachineOperationRemarksDBEntity> Select(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode)
        {
            // The AS aliases repeat the column names so that Dapper finds an entity property of
            // exactly that name for each column; Enabled is not filtered, so disabled remarks are
            // returned too.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT");
            queryBuilder.Append(" MMOR.MachineOperationYear AS MachineOperationYear,");
            queryBuilder.Append(" MMOR.MachineOperationMonth AS MachineOperationMonth,");
            queryBuilder.Append(" MMOR.MachineOperationRevision AS MachineOperationRevision,");
            queryBuilder.Append(" MMOR.MachineOperationOrdererCategoryCode AS MachineOperationOrdererCategoryCode,");
            queryBuilder.Append(" MMOR.MachineOperationStandardCategoryCode AS MachineOperationStandardCategoryCode,");
            queryBuilder.Append(" MMOR.MachineOperationCode AS MachineOperationCode,");
            queryBuilder.Append(" MMOR.MachineOperationRemarksSequence AS MachineOperationRemarksSequence,");
            queryBuilder.Append(" MMOR.Remarks AS Remarks,");
            queryBuilder.Append(" MMOR.Enabled AS Enabled,");
            queryBuilder.Append(" MMOR.UpdateUserCode AS UpdateUserCode,");
            queryBuilder.Append(" MMOR.UpdateTimestamp AS UpdateTimestamp");
            queryBuilder.Append(" FROM M_MachineOperationRemarks MMOR");
            // The key parts are listed in the reverse order of the PDF condition query, but
            // because they are joined with AND the order has no effect on the result, and all five
            // must match.
            queryBuilder.Append(" WHERE MMOR.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            queryBuilder.Append(" AND MMOR.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            queryBuilder.Append(" AND MMOR.MachineOperationRevision = @MachineOperationRevision");
            queryBuilder.Append(" AND MMOR.MachineOperationMonth = @MachineOperationMonth");
            queryBuilder.Append(" AND MMOR.MachineOperationYear = @MachineOperationYear");
            // Ordering is by MachineOperationRemarksSequence only, while Insert numbers remarks
            // per MachineOperationCode, so remarks of several codes interleave: if codes A and B
            // each have remarks 1 and 2, the rows come back as 1, 1, 2, 2, and the order between
            // equal numbers is left to the database.
            queryBuilder.Append(" ORDER BY MMOR.MachineOperationRemarksSequence");

            // The anonymous members carry the placeholder names so that Dapper can bind each
            // argument to its @ name.
            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };
            // When no rows match, the result is an empty list, never null.
            return Connection.Query<MachineOperationRemarksDBEntity>(queryBuilder.ToString(), param).ToList();
        }
        #endregion

        #region insert
        /// <summary>
        /// 挿入
        /// </summary>
        /// <param name="entity">機器装置見積備考</param>
        public int Insert(MachineOperationRemarksDBEntity entity)
        {
            // Because the INSERT lists no columns, the values must be given in table column order;
            // the eleven entries here must stay aligned with M_MachineOperationRemarks and with
            // CopyInsert.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("INSERT INTO M_MachineOperationRemarks");
            queryBuilder.Append(" VALUES ");
            queryBuilder.Append("(@MachineOperationYear,");
            queryBuilder.Append(" @MachineOperationMonth,");
            queryBuilder.Append(" @MachineOperationRevision,");
            queryBuilder.Append(" @MachineOperationOrdererCategoryCode,");
            queryBuilder.Append(" @MachineOperationStandardCategoryCode,");
            queryBuilder.Append(" @MachineOperationCode,");
            // The scalar subquery filters on the same six values as the new row, so numbering
            // restarts at 1 for each machine operation code: if remarks 1 and 3 are already stored
            // for a code, the next one becomes 4.
            queryBuilder.Append(" (" + GetQuerySequence() + "),");
            queryBuilder.Append(" @Remarks,");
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
                entity.MachineOperationRemarksSequence,
                entity.Remarks,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };
            // Returns the number of rows that Execute reports as inserted; database errors come
            // back as exceptions, not as 0.
            return this.Connection.Execute(queryBuilder.ToString(), param);
        }
        #endregion

        #region copy insert
        /// <summary>
        /// 複製挿入
        /// </summary>
        /// <param name="entity">機器装置見積備考</param>
        public int CopyInsert(MachineOperationRemarksDBEntity entity)
        {
            // Here the sequence is bound from the entity, so a copied remark keeps the number it
            // had at its source and nothing is recomputed.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("INSERT INTO M_MachineOperationRemarks");
            queryBuilder.Append(" VALUES ");
            queryBuilder.Append("(@MachineOperationYear,");
            queryBuilder.Append(" @MachineOperationMonth,");
            queryBuilder.Append(" @MachineOperationRevision,");
            queryBuilder.Append(" @MachineOperationOrdererCategoryCode,");
            queryBuilder.Append(" @MachineOperationStandardCategoryCode,");
            queryBuilder.Append(" @MachineOperationCode,");
            queryBuilder.Append(" @MachineOperationRemarksSequence,");
            queryBuilder.Append(" @Remarks,");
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
                entity.MachineOperationRemarksSequence,
                entity.Remarks,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };
            // Returns the affected-row count.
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
        public int Delete(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode,
            string machineOperationCode)
        {
            // Removes all remarks of one machine operation code under the five-part key, enabled
            // or not, and returns how many rows were deleted; 0 means nothing matched, and this
            // method does not treat that as an error.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("DELETE FROM M_MachineOperationRemarks");
            queryBuilder.Append(" WHERE MachineOperationCode = @MachineOperationCode");
            queryBuilder.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            queryBuilder.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            queryBuilder.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            queryBuilder.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            queryBuilder.Append(" AND MachineOperationYear = @MachineOperationYear");

            // A null in any of the six values binds as SQL NULL, which = never matches, so such a
            // call deletes nothing.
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

        #region etc
        /// <summary>
        /// (SQL)連番取得
        /// </summary>
        private string GetQuerySequence()
        {
            // Produces SQL text that Insert embeds as a subquery; the text reads the six @
            // parameters from Insert's parameter object, so it is usable only where those names
            // are bound.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT");
            // MAX is NULL when the code has no remarks yet, and COALESCE turns NULL + 1 into 1, so
            // the first remark gets 1 and each later one gets the current highest number plus one.
            queryBuilder.Append(" COALESCE(MAX(MMOR.MachineOperationRemarksSequence) + 1, 1) AS MachineOperationRemarksSequence");
            queryBuilder.Append(" FROM M_MachineOperationRemarks MMOR");
            queryBuilder.Append(" WHERE MMOR.MachineOperationCode = @MachineOperationCode");
            queryBuilder.Append(" AND MMOR.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            queryBuilder.Append(" AND MMOR.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            queryBuilder.Append(" AND MMOR.MachineOperationRevision = @MachineOperationRevision");
            queryBuilder.Append(" AND MMOR.MachineOperationMonth = @MachineOperationMonth");
            queryBuilder.Append(" AND MMOR.MachineOperationYear = @MachineOperationYear");
            return queryBuilder.ToString();
        }
        #endregion
    }
}
