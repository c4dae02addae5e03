/*
 * Reads, adds and removes rows of M_MachineOperationConditionSelectionValues through Dapper, using
 * the connection held by BaseDao. Select gathers all rows for one year, month, revision, orderer
 * category and standard category, while Delete narrows those same keys to one machine operation
 * code. Insert writes one row whose values, including Node and SelectionValue, all come from the
 * entity; nothing is numbered or derived in the database. No method here changes the connection's
 * state or manages a transaction.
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
    /// 装置運転条件選択値Dao
    /// </summary>
    public class MachineOperationConditionSelectionValueDao : BaseDao
    {
        /// <summary>
        /// CTor.
        /// </summary>
        /// <param name="connection"></param>
        public MachineOperationConditionSelectionValueDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 装置運転条件選択値を取得します
        /// </summary>
        /// <param name="machineOperationYear">装置運転年</param>
        /// <param name="machineOperationMonth">装置運転月</param>
        /// <param name="machineOperationRevision">装置運転版数</param>
        /// <param name="machineOperationOrdererCategoryCode">装置発注区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">装置標準区分コード</param>
        /// <returns>装置運転条件選択値DBEntity</returns>
        public List<MachineOperationConditionSelectionValueDBEntity> Select(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode)
        {
            // After the first fragment, each fragment begins with a space so the joined statement
            // keeps its tokens apart.
            StringBuilder sql = new StringBuilder();

            sql.Append("SELECT");
            // Each column is read through the MMOCSV alias and renamed with AS to the bare column
            // name, so Dapper sees names that match the entity's properties and maps each one by
            // name.
            sql.Append(" MMOCSV.MachineOperationYear AS MachineOperationYear,");
            sql.Append(" MMOCSV.MachineOperationMonth AS MachineOperationMonth,");
            sql.Append(" MMOCSV.MachineOperationRevision AS MachineOperationRevision,");
            sql.Append(" MMOCSV.MachineOperationOrdererCategoryCode AS MachineOperationOrdererCategoryCode,");
            sql.Append(" MMOCSV.MachineOperationStandardCategoryCode AS MachineOperationStandardCategoryCode,");
            sql.Append(" MMOCSV.MachineOperationCode AS MachineOperationCode,");
            sql.Append(" MMOCSV.ConditionCode AS ConditionCode,");
            sql.Append(" MMOCSV.Node AS Node,");
            sql.Append(" MMOCSV.SelectionValue AS SelectionValue,");
            sql.Append(" MMOCSV.Enabled AS Enabled,");
            sql.Append(" MMOCSV.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MMOCSV.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_MachineOperationConditionSelectionValues MMOCSV");
            // MachineOperationCode, ConditionCode and Node are not filtered, so every selection
            // value of every machine operation code in the revision comes back. There is no ORDER
            // BY, so the row order is not defined.
            sql.Append(" WHERE MMOCSV.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MMOCSV.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MMOCSV.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MMOCSV.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MMOCSV.MachineOperationYear = @MachineOperationYear");

            // Property names here must match the @ placeholders, because Dapper binds parameters
            // by name.
            var parameter = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
            };

            // The query is materialised into a list before returning; when nothing matches, the
            // list is empty rather than null.
            return Connection.Query<MachineOperationConditionSelectionValueDBEntity>(sql.ToString(), parameter).ToList();
        }

        /// <summary>
        /// 装置運転条件選択値を保存します
        /// </summary>
        /// <param name="entity">装置運転条件選択値DBEntity</param>
        /// <returns>挿入数</returns>
        public int Insert(MachineOperationConditionSelectionValueDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();

            // Without a column list, the twelve values below are matched to the table's columns by
            // position, so they must follow the table's column order and count exactly.
            sql.Append("INSERT INTO M_MachineOperationConditionSelectionValues");
            sql.Append(" VALUES ");
            sql.Append("(@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @ConditionCode,");
            // Node and SelectionValue are stored exactly as the entity holds them; unlike the
            // inserts for material selections and correction conditions, this table gets no
            // ordering value computed by the database.
            sql.Append(" @Node,");
            sql.Append(" @SelectionValue,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // Every placeholder in the VALUES list is filled from the entity property of the same
            // name.
            var parameter = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
                ConditionCode = entity.ConditionCode,
                Node = entity.Node,
                SelectionValue = entity.SelectionValue,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            // Execute returns the affected row count, 1 when the row is written; database errors
            // are raised as exceptions rather than returned as 0.
            return Connection.Execute(sql.ToString(), parameter);
        }

        /// <summary>
        /// 装置運転条件選択値を削除します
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

            // The six-key filter removes every row of one machine operation code in the revision,
            // whatever its ConditionCode and Node, so this method cannot remove a single selection
            // value on its own.
            sql.Append("DELETE FROM M_MachineOperationConditionSelectionValues");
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

            // Returns the number of rows removed, which is 0 when nothing matched.
            return Connection.Execute(sql.ToString(), parameter);
        }
    }
}
