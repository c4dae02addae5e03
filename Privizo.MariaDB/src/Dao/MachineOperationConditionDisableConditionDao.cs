/*
 * Keeps the rows of M_MachineOperationConditionDisableConditions, each identified by the five-part
 * year, month, revision, orderer category and standard category key plus a MachineOperationCode
 * and a DisableConditionSequence. Select reads every row under the five-part key, and Delete
 * removes every sequence of one code under it. There are two insert paths: Insert lets the
 * database number the new row as one past the highest sequence already stored for the same code,
 * while CopyInsert stores the sequence carried by the entity. All statements are built as text
 * with @ placeholders and run through Dapper on the Connection from BaseDao.
 */
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Text;
using System.Collections.Generic;
using Dapper;
using System.Linq;

namespace Privizo.MariaDB.Dao

{
    /// <summary>
    /// 機種工種工事条件無効条件Dao
    /// </summary>
    public class MachineOperationConditionDisableConditionDao
          : BaseDao
    {
        /// <summary>
        /// DB接続を渡して初期化
        /// </summary>
        /// <param name="connection">接続(接続、トランザクション情報を含む)</param>
        public MachineOperationConditionDisableConditionDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 機種工種工事条件無効条件取得
        /// </summary>
        /// <param name="machineOperationYear"></param>
        /// <param name="machineOperationMonth"></param>
        /// <param name="machineOperationRevision"></param>
        /// <param name="machineOperationOrdererCategoryCode"></param>
        /// <param name="machineOperationStandardCategoryCode"></param>
        /// <returns></returns>
        public List<MachineOperationConditionDisableConditionDBEntity> Select(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode
        )
        {
            // Each column is aliased to its own name, and Dapper maps by that alias onto the
            // entity property of the same name, so changing an alias alone would leave the
            // matching property unset.
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MMOCDC.MachineOperationYear AS MachineOperationYear,");
            sql.Append(" MMOCDC.MachineOperationMonth AS MachineOperationMonth,");
            sql.Append(" MMOCDC.MachineOperationRevision AS MachineOperationRevision,");
            sql.Append(" MMOCDC.MachineOperationOrdererCategoryCode AS MachineOperationOrdererCategoryCode,");
            sql.Append(" MMOCDC.MachineOperationStandardCategoryCode AS MachineOperationStandardCategoryCode,");
            sql.Append(" MMOCDC.MachineOperationCode AS MachineOperationCode,");
            sql.Append(" MMOCDC.DisableConditionSequence AS DisableConditionSequence,");
            sql.Append(" MMOCDC.DisableConditionFormula AS DisableConditionFormula,");
            sql.Append(" MMOCDC.DisableConditionCode AS DisableConditionCode,");
            sql.Append(" MMOCDC.DisableConditionItemCode AS DisableConditionItemCode,");
            sql.Append(" MMOCDC.Enabled AS Enabled,");
            sql.Append(" MMOCDC.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MMOCDC.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_MachineOperationConditionDisableConditions MMOCDC");
            // The key columns are compared in the reverse of the parameter order, which does not
            // change the result since all conditions are ANDed; a null argument matches no row and
            // yields an empty list.
            sql.Append(" WHERE MMOCDC.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MMOCDC.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MMOCDC.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MMOCDC.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MMOCDC.MachineOperationYear = @MachineOperationYear");

            var parameters = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // Rows come back in no specified order because there is no ORDER BY, so a caller that
            // needs them by DisableConditionSequence must sort them itself.
            return Connection.Query<MachineOperationConditionDisableConditionDBEntity>(sql.ToString(), parameters).ToList();
        }

        /// <summary>
        /// 機種工種工事条件無効条件登録
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int Insert(MachineOperationConditionDisableConditionDBEntity entity)
        {
            var sql = new StringBuilder();

            // The VALUES list has no column list, so its thirteen values must follow the table's
            // column order, with the subquery in the seventh slot where DisableConditionSequence
            // sits.
            sql.Append("INSERT INTO M_MachineOperationConditionDisableConditions");
            sql.Append(" VALUES ");
            sql.Append("(@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            // The sequence is computed over rows sharing all six key values of the new row,
            // including MachineOperationCode; MAX is NULL when no such row exists, and NULL + 1
            // stays NULL, so COALESCE falls back to 1. Example: stored sequences 1, 2 and 5 give
            // 6, and gaps are not refilled; with no rows yet for that code the first insert gets
            // 1.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MMOUPTCDC.DisableConditionSequence) + 1, 1) AS DisableConditionSequence");
            sql.Append(" FROM M_MachineOperationConditionDisableConditions MMOUPTCDC");
            sql.Append(" WHERE MMOUPTCDC.MachineOperationCode = @MachineOperationCode");
            sql.Append(" AND MMOUPTCDC.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MMOUPTCDC.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MMOUPTCDC.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MMOUPTCDC.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MMOUPTCDC.MachineOperationYear = @MachineOperationYear),");
            sql.Append(" @DisableConditionFormula,");
            sql.Append(" @DisableConditionCode,");
            sql.Append(" @DisableConditionItemCode,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // The stored sequence comes only from the subquery; the entity's
            // DisableConditionSequence, though listed here, has no placeholder to bind to and does
            // not reach the table.
            var parameters = new
            {
                entity.MachineOperationYear,
                entity.MachineOperationMonth,
                entity.MachineOperationRevision,
                entity.MachineOperationOrdererCategoryCode,
                entity.MachineOperationStandardCategoryCode,
                entity.MachineOperationCode,
                entity.DisableConditionSequence,
                entity.DisableConditionFormula,
                entity.DisableConditionCode,
                entity.DisableConditionItemCode,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Returns the affected row count from Execute, 1 when the row is written.
            return Connection.Execute(sql.ToString(), parameters);
        }

        /// <summary>
        /// 機種工種工事条件無効条件登録
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int CopyInsert(MachineOperationConditionDisableConditionDBEntity entity)
        {
            var sql = new StringBuilder();

            // Takes the same thirteen positional values as Insert, except that the seventh is the
            // caller's @DisableConditionSequence rather than a computed one, so a row read by
            // Select can be written back with its numbering unchanged.
            sql.Append("INSERT INTO M_MachineOperationConditionDisableConditions");
            sql.Append(" VALUES ");
            sql.Append("(@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            // The value is written as given, with no lookup against existing rows, so the caller
            // decides the numbering; for example, copying rows 1 to 3 of one key keeps them as 1
            // to 3.
            sql.Append(" @DisableConditionSequence,");
            sql.Append(" @DisableConditionFormula,");
            sql.Append(" @DisableConditionCode,");
            sql.Append(" @DisableConditionItemCode,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var parameters = new
            {
                entity.MachineOperationYear,
                entity.MachineOperationMonth,
                entity.MachineOperationRevision,
                entity.MachineOperationOrdererCategoryCode,
                entity.MachineOperationStandardCategoryCode,
                entity.MachineOperationCode,
                entity.DisableConditionSequence,
                entity.DisableConditionFormula,
                entity.DisableConditionCode,
                entity.DisableConditionItemCode,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            return Connection.Execute(sql.ToString(), parameters);
        }

        /// <summary>
        /// 機種工種工事条件無効条件削除
        /// </summary>
        /// <param name="machineOperationYear"></param>
        /// <param name="machineOperationMonth"></param>
        /// <param name="machineOperationRevision"></param>
        /// <param name="machineOperationOrdererCategoryCode"></param>
        /// <param name="machineOperationStandardCategoryCode"></param>
        /// <param name="machineOperationCode"></param>
        /// <returns></returns>
        public int Delete(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode,
            string machineOperationCode
        )
        {
            var sql = new StringBuilder();

            sql.Append("DELETE FROM M_MachineOperationConditionDisableConditions");
            // Every DisableConditionSequence of the given code under the five-part key is removed
            // together; this method cannot delete a single condition by its sequence.
            sql.Append(" WHERE MachineOperationCode = @MachineOperationCode");
            sql.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationYear = @MachineOperationYear");

            var parameters = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
                MachineOperationCode = machineOperationCode
            };

            // Returns how many sequences were removed, 0 when the code had none.
            return Connection.Execute(sql.ToString(), parameters);
        }
    }
}
