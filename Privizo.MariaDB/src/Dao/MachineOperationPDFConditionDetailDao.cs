/*
 * Reads, adds, copies and removes rows of M_MachineOperationPDFConditionDetails, where each row is
 * one numbered condition of a machine operation code under a five-part estimate key of year,
 * month, revision, orderer category code and standard category code. Every method builds its SQL
 * text with a StringBuilder and sends the caller's values only as named Dapper parameters, on the
 * connection given to the constructor. Insert numbers the new row itself by embedding the subquery
 * from GetQuerySequence, while CopyInsert writes the sequence carried by the entity, so copied
 * rows keep their numbering. Delete clears every condition of one code at once, so a code's
 * conditions can be replaced by a delete followed by inserts.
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
    /// 機器装置別見積条件PDFDAO（詳細）
    /// </summary>
    public class MachineOperationPDFConditionDetailDao : BaseDao
    {
        /// <summary>
        /// The constructor only hands the connection to BaseDao; every query in this class runs on
        /// the inherited Connection member, and nothing here opens it, closes it or starts a
        /// transaction.
        /// </summary>
        public MachineOperationPDFConditionDetailDao(MySqlConnection connection)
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
        public List<MachineOperationPDFConditionDetailDBEntity> Select(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode)
        {
            // The query returns every condition row of one estimate key whatever its Enabled
            // value, so callers that want only enabled rows must filter them themselves.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT");
            queryBuilder.Append(" MMOPCD.MachineOperationYear,");
            queryBuilder.Append(" MMOPCD.MachineOperationMonth,");
            queryBuilder.Append(" MMOPCD.MachineOperationRevision,");
            queryBuilder.Append(" MMOPCD.MachineOperationOrdererCategoryCode,");
            queryBuilder.Append(" MMOPCD.MachineOperationStandardCategoryCode,");
            queryBuilder.Append(" MMOPCD.MachineOperationCode,");
            queryBuilder.Append(" MMOPCD.ConditionSequence,");
            queryBuilder.Append(" MMOPCD.ConditionCode,");
            queryBuilder.Append(" MMOPCD.ConditionItemCode,");
            queryBuilder.Append(" MMOPCD.ConditionTitleRegex,");
            queryBuilder.Append(" MMOPCD.Enabled,");
            queryBuilder.Append(" MMOPCD.UpdateUserCode,");
            queryBuilder.Append(" MMOPCD.UpdateTimestamp");
            queryBuilder.Append(" FROM M_MachineOperationPDFConditionDetails MMOPCD");
            queryBuilder.Append(" WHERE MMOPCD.MachineOperationYear = @MachineOperationYear");
            queryBuilder.Append(" AND MMOPCD.MachineOperationMonth = @MachineOperationMonth");
            queryBuilder.Append(" AND MMOPCD.MachineOperationRevision = @MachineOperationRevision");
            queryBuilder.Append(" AND MMOPCD.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            queryBuilder.Append(" AND MMOPCD.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            // Rows come back grouped by MachineOperationCode and in ConditionSequence order within
            // each group, for example code A with sequences 1 and 2 before code B with sequence 1.
            queryBuilder.Append(" ORDER BY MMOPCD.MachineOperationCode, MMOPCD.ConditionSequence");

            // The property names of the anonymous object match the @ placeholders, and Dapper
            // binds each one by name, so renaming only one side leaves a placeholder without a
            // value.
            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };
            // Dapper maps each result column onto the entity property of the same name; when no
            // rows match, the result is an empty list, not null.
            return Connection.Query<MachineOperationPDFConditionDetailDBEntity>(queryBuilder.ToString(), param).ToList();
        }
        #endregion

        #region insert
        /// <summary>
        /// 挿入
        /// </summary>
        /// <param name="entity">機器装置別見積条件PDF（詳細）</param>
        public int Insert(MachineOperationPDFConditionDetailDBEntity entity)
        {
            // The INSERT has no column list, so the thirteen values bind by position and must
            // follow the table's column order exactly; adding or reordering a table column breaks
            // this statement and CopyInsert alike.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("INSERT INTO M_MachineOperationPDFConditionDetails");
            queryBuilder.Append(" VALUES (");
            queryBuilder.Append(" @MachineOperationYear,");
            queryBuilder.Append(" @MachineOperationMonth,");
            queryBuilder.Append(" @MachineOperationRevision,");
            queryBuilder.Append(" @MachineOperationOrdererCategoryCode,");
            queryBuilder.Append(" @MachineOperationStandardCategoryCode,");
            queryBuilder.Append(" @MachineOperationCode,");
            // The sequence is computed inside the statement from the five-part key plus
            // MachineOperationCode, using the parameters bound below; for a code that already
            // holds sequences 1, 2 and 5 the new row gets 6, and for a code with no rows COALESCE
            // turns the NULL maximum into 1.
            queryBuilder.Append(" (" + GetQuerySequence() + "),");
            queryBuilder.Append(" @ConditionCode,");
            queryBuilder.Append(" @ConditionItemCode,");
            queryBuilder.Append(" @ConditionTitleRegex,");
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
                entity.ConditionSequence,
                entity.ConditionCode,
                entity.ConditionItemCode,
                entity.ConditionTitleRegex,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };
            // Returns the affected-row count that Dapper's Execute reports, which is 1 when the
            // row is written; database errors surface as exceptions rather than as a return of 0.
            return this.Connection.Execute(queryBuilder.ToString(), param);
        }
        #endregion

        #region copy insert
        /// <summary>
        /// 複製挿入
        /// </summary>
        /// <param name="entity">機器装置別見積条件PDF（詳細）</param>
        public int CopyInsert(MachineOperationPDFConditionDetailDBEntity entity)
        {
            // Unlike Insert, the sequence comes from @ConditionSequence, so the entity's own
            // number is written unchanged and rows copied from another key keep their original
            // numbering.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("INSERT INTO M_MachineOperationPDFConditionDetails");
            queryBuilder.Append(" VALUES (");
            queryBuilder.Append(" @MachineOperationYear,");
            queryBuilder.Append(" @MachineOperationMonth,");
            queryBuilder.Append(" @MachineOperationRevision,");
            queryBuilder.Append(" @MachineOperationOrdererCategoryCode,");
            queryBuilder.Append(" @MachineOperationStandardCategoryCode,");
            queryBuilder.Append(" @MachineOperationCode,");
            queryBuilder.Append(" @ConditionSequence,");
            queryBuilder.Append(" @ConditionCode,");
            queryBuilder.Append(" @ConditionItemCode,");
            queryBuilder.Append(" @ConditionTitleRegex,");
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
                entity.ConditionSequence,
                entity.ConditionCode,
                entity.ConditionItemCode,
                entity.ConditionTitleRegex,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };
            // Returns the affected-row count reported by Execute.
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
            // Deletes every condition row of one machine operation code under the five-part key,
            // whatever its sequence or Enabled flag, and returns the number of rows removed, which
            // is 0 when none matched.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("DELETE FROM M_MachineOperationPDFConditionDetails");
            queryBuilder.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            queryBuilder.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            queryBuilder.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            queryBuilder.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            queryBuilder.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            queryBuilder.Append(" AND MachineOperationCode = @MachineOperationCode");

            // All six values take part in the match; a null binds as SQL NULL, and because = never
            // matches NULL, such a call deletes nothing.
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
        /// (SQL) シーケンス取得
        /// </summary>
        /// <returns>(SQL) シーケンス取得</returns>
        public static string GetQuerySequence()
        {
            // Returns SQL text, not a number; the fragment refers to six @ parameters, so it works
            // only inside a statement whose parameter object supplies all of them, as Insert does
            // when it wraps the fragment in parentheses as a scalar subquery.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT");
            // MAX over no rows is NULL and NULL + 1 stays NULL, so COALESCE supplies 1 for the
            // first condition of a code; otherwise the result is one more than the highest
            // existing number, not the first gap.
            queryBuilder.Append(" COALESCE(MAX(MMOPCD.ConditionSequence) + 1, 1) AS ConditionSequence");
            queryBuilder.Append(" FROM M_MachineOperationPDFConditionDetails MMOPCD");
            queryBuilder.Append(" WHERE MMOPCD.MachineOperationYear = @MachineOperationYear");
            queryBuilder.Append(" AND MMOPCD.MachineOperationMonth = @MachineOperationMonth");
            queryBuilder.Append(" AND MMOPCD.MachineOperationRevision = @MachineOperationRevision");
            queryBuilder.Append(" AND MMOPCD.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            queryBuilder.Append(" AND MMOPCD.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            queryBuilder.Append(" AND MMOPCD.MachineOperationCode = @MachineOperationCode");
            return queryBuilder.ToString();
        }
        #endregion
    }
}
