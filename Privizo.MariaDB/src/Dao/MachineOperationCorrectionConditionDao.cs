/*
 * Manages rows of M_MachineOperationCorrectionConditions with Dapper, over the connection kept by
 * BaseDao. Select returns all rows for one year, month, revision, orderer category and standard
 * category, while Delete removes only the rows of one machine operation code under those keys.
 * Insert gives the new row the next CorrectionConditionSequence for its machine operation code,
 * computed in the database, whereas CopyInsert keeps the sequence already in the entity, so copied
 * rows retain their numbering. Both inserts write columns by position and must follow the table's
 * column order. Transactions and connection state are not handled here.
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
    /// 装置補正条件Dao
    /// </summary>
    public class MachineOperationCorrectionConditionDao : BaseDao
    {
        /// <summary>
        /// CTor.
        /// </summary>
        /// <param name="connection"></param>
        public MachineOperationCorrectionConditionDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 装置補正条件を取得します
        /// </summary>
        /// <param name="machineOperationYear">装置運転年</param>
        /// <param name="machineOperationMonth">装置運転月</param>
        /// <param name="machineOperationRevision">装置運転版数</param>
        /// <param name="machineOperationOrdererCategoryCode">装置発注区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">装置標準区分コード</param>
        /// <returns>装置補正条件DBEntity</returns>
        public List<MachineOperationCorrectionConditionDBEntity> Select(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode)
        {
            // After the first fragment, each fragment starts with a space so the concatenated SQL
            // keeps its keywords and names separated.
            StringBuilder sql = new StringBuilder();

            // Dapper maps each listed column to the entity property with the same name; a column
            // with no matching property is skipped silently, so names here and in the entity must
            // agree.
            sql.Append("SELECT");
            sql.Append(" MachineOperationYear,");
            sql.Append(" MachineOperationMonth,");
            sql.Append(" MachineOperationRevision,");
            sql.Append(" MachineOperationOrdererCategoryCode,");
            sql.Append(" MachineOperationStandardCategoryCode,");
            sql.Append(" MachineOperationCode,");
            sql.Append(" CorrectionConditionSequence,");
            sql.Append(" CorrectionTargetConstitutionSequence,");
            sql.Append(" CorrectionTargetBasicUnitPriceCodeFormula,");
            sql.Append(" CorrectionCodeFormula,");
            sql.Append(" CorrectionValueFormula,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_MachineOperationCorrectionConditions");
            // This five-key filter has no MachineOperationCode, so the result covers every machine
            // operation code of the revision. With no ORDER BY, nothing here sorts the rows by
            // CorrectionConditionSequence.
            sql.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");

            // Dapper binds these by name, so each property must match an @ placeholder in the
            // WHERE clause.
            var parameter = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
            };

            // Materialises the rows into a list, which is empty rather than null when nothing
            // matches.
            return Connection.Query<MachineOperationCorrectionConditionDBEntity>(sql.ToString(), parameter).ToList();
        }

        /// <summary>
        /// 装置補正条件を登録します
        /// </summary>
        /// <param name="entity">装置補正条件DBEntity</param>
        /// <returns>影響を受けた行数</returns>
        public int Insert(MachineOperationCorrectionConditionDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();

            // No column list is given, so the values are matched to the table's columns by
            // position and must stay in the table's column order.
            sql.Append("INSERT INTO M_MachineOperationCorrectionConditions");
            sql.Append(" VALUES ");
            sql.Append("(@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            // CorrectionConditionSequence is the highest existing sequence for the same six keys
            // plus 1, which keeps numbering separate for each machine operation code. A code that
            // already has sequences 1 and 2 gets 3. Another code in the same revision with no rows
            // gets a NULL MAX, which COALESCE turns into 1. Gaps are not filled: existing
            // sequences 1 and 4 give 5.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MMOCC.CorrectionConditionSequence) + 1, 1) AS CorrectionConditionSequence");
            sql.Append(" FROM M_MachineOperationCorrectionConditions MMOCC");
            sql.Append(" WHERE MMOCC.MachineOperationYear = @MachineOperationYear");
            sql.Append(" AND MMOCC.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MMOCC.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MMOCC.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MMOCC.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MMOCC.MachineOperationCode = @MachineOperationCode),");
            // The target constitution sequence and the three formula columns are stored exactly as
            // given; nothing here evaluates or checks them.
            sql.Append(" @CorrectionTargetConstitutionSequence,");
            sql.Append(" @CorrectionTargetBasicUnitPriceCodeFormula,");
            sql.Append(" @CorrectionCodeFormula,");
            sql.Append(" @CorrectionValueFormula,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // The same named values feed both the inserted columns and the subquery's filter, so
            // the sequence is counted inside the new row's own group.
            var parameter = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
                CorrectionConditionSequence = entity.CorrectionConditionSequence,
                CorrectionTargetConstitutionSequence = entity.CorrectionTargetConstitutionSequence,
                CorrectionTargetBasicUnitPriceCodeFormula = entity.CorrectionTargetBasicUnitPriceCodeFormula,
                CorrectionCodeFormula = entity.CorrectionCodeFormula,
                CorrectionValueFormula = entity.CorrectionValueFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected row count, 1 for the single row written; failures are raised as
            // exceptions.
            return Connection.Execute(sql.ToString(), parameter);
        }

        /// <summary>
        /// 履歴保存を行います
        /// </summary>
        /// <param name="entity">装置補正条件DBEntity</param>
        /// <returns>影響を受けた行数</returns>
        public int CopyInsert(MachineOperationCorrectionConditionDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();

            // This statement has the same shape and positional order as Insert, so both must
            // change together if the table's columns change.
            sql.Append("INSERT INTO M_MachineOperationCorrectionConditions");
            sql.Append(" VALUES ");
            sql.Append("(@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            // The sequence is bound from the entity instead of being computed, so a row copied
            // with sequence 2 is written as 2 rather than renumbered after the group's current
            // maximum.
            sql.Append(" @CorrectionConditionSequence,");
            sql.Append(" @CorrectionTargetConstitutionSequence,");
            sql.Append(" @CorrectionTargetBasicUnitPriceCodeFormula,");
            sql.Append(" @CorrectionCodeFormula,");
            sql.Append(" @CorrectionValueFormula,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // Every placeholder, including @CorrectionConditionSequence, is filled from the entity
            // property of the same name.
            var parameter = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
                CorrectionConditionSequence = entity.CorrectionConditionSequence,
                CorrectionTargetConstitutionSequence = entity.CorrectionTargetConstitutionSequence,
                CorrectionTargetBasicUnitPriceCodeFormula = entity.CorrectionTargetBasicUnitPriceCodeFormula,
                CorrectionCodeFormula = entity.CorrectionCodeFormula,
                CorrectionValueFormula = entity.CorrectionValueFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected row count in the same way as Insert.
            return Connection.Execute(sql.ToString(), parameter);
        }

        /// <summary>
        /// 装置補正条件を削除します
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

            // The filter adds MachineOperationCode to the keys Select uses, so it removes every
            // sequence of that one code. Afterwards, the next Insert for that code starts
            // numbering again at 1.
            sql.Append("DELETE FROM M_MachineOperationCorrectionConditions");
            sql.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MachineOperationCode = @MachineOperationCode");

            var parameter = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
                MachineOperationCode = machineOperationCode,
            };

            // Returns the number of deleted rows; a result of 0 means no row matched.
            return Connection.Execute(sql.ToString(), parameter);
        }
    }
}
