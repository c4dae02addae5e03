/*
 * Reads, adds and removes rows of M_MachineOperationConditionInputValues, each holding, for one
 * ConditionCode and Node of a machine operation, three formula columns for a default input value,
 * a placeholder value and an input check. Select returns every row under the five-part year,
 * month, revision, orderer category and standard category key; Delete clears all rows of one
 * MachineOperationCode in that key; Insert writes one row. The formulas are stored and returned as
 * given, and nothing here evaluates them.
 */
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using Dapper;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 機種工種工事条件入力値Dao
    /// </summary>
    public class MachineOperationConditionInputValueDao : BaseDao
    {
        /// <summary>
        /// DB接続を渡して初期化
        /// </summary>
        /// <param name="connection">接続(接続、トランザクション情報を含む)</param>
        public MachineOperationConditionInputValueDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 機種工種工事条件入力値情報取得
        /// </summary>
        /// <param name="machineOperationYear"></param>
        /// <param name="machineOperationMonth"></param>
        /// <param name="machineOperationRevision"></param>
        /// <param name="machineOperationOrdererCategoryCode"></param>
        /// <param name="machineOperationStandardCategoryCode"></param>
        /// <returns></returns>
        public List<MachineOperationConditionInputValueDBEntity> Select(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode
        )
        {
            var sql = new StringBuilder();
            // Columns are selected bare, without a table alias or AS, which works because only one
            // table is read; Dapper maps each column to the entity property with the same name.
            sql.Append("SELECT");
            sql.Append(" MachineOperationYear,");
            sql.Append(" MachineOperationMonth,");
            sql.Append(" MachineOperationRevision,");
            sql.Append(" MachineOperationOrdererCategoryCode,");
            sql.Append(" MachineOperationStandardCategoryCode,");
            sql.Append(" MachineOperationCode,");
            sql.Append(" ConditionCode,");
            sql.Append(" Node,");
            sql.Append(" DefaultInputValueFormula,");
            sql.Append(" PlaceHolderValueFormula,");
            sql.Append(" InputCheckFormula,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_MachineOperationConditionInputValues");
            // All five key terms must match by equality; a null argument never equals a stored
            // value in SQL, so it yields an empty list rather than an error.
            sql.Append(" WHERE MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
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
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // No ORDER BY is given, so rows for different codes and nodes may come back in any
            // order.
            return Connection.Query<MachineOperationConditionInputValueDBEntity>(sql.ToString(), parameters).ToList();
        }

        /// <summary>
        /// 機種工種工事条件入力値情報登録
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int Insert(MachineOperationConditionInputValueDBEntity entity)
        {
            var sql = new StringBuilder();
            // There are fourteen positional values and no column list, so they must stay in the
            // table's column order, which is also the order Select lists its columns; a change to
            // the table needs both statements updated.
            sql.Append("INSERT INTO M_MachineOperationConditionInputValues");
            sql.Append(" VALUES ");
            sql.Append("(@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @Node,");
            sql.Append(" @DefaultInputValueFormula,");
            sql.Append(" @PlaceHolderValueFormula,");
            sql.Append(" @InputCheckFormula,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // Member names come from the entity properties and must equal the placeholders above
            // for Dapper to bind them.
            var parameters = new
            {
                entity.MachineOperationYear,
                entity.MachineOperationMonth,
                entity.MachineOperationRevision,
                entity.MachineOperationOrdererCategoryCode,
                entity.MachineOperationStandardCategoryCode,
                entity.MachineOperationCode,
                entity.ConditionCode,
                entity.Node,
                entity.DefaultInputValueFormula,
                entity.PlaceHolderValueFormula,
                entity.InputCheckFormula,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Returns the affected row count, 1 when the row is written; a rejected row raises an
            // exception from the driver.
            return Connection.Execute(sql.ToString(), parameters);
        }

        /// <summary>
        /// 機種工種工事条件入力値情報削除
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
            sql.Append("DELETE FROM M_MachineOperationConditionInputValues");
            // Unlike Select, this requires MachineOperationCode, so it removes every ConditionCode
            // and Node row for that code at once; this method cannot delete a single condition.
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

            // Returns the number of rows deleted; it is 0 when the code had no rows, and nothing
            // is raised in that case.
            return Connection.Execute(sql.ToString(), parameters);
        }
    }
}
