/*
 * Reads, adds and removes rows of C_MachineOperationsToExpenseKindAggregates, which pair a machine
 * operation code with an expense kind aggregate code and a default setting. Each method assembles
 * SQL in a StringBuilder and binds its values by name from an anonymous object. Dapper then runs
 * it on the connection that BaseDao holds. Select and Delete take the same five arguments (year,
 * month, revision, orderer category and standard category), so a Delete removes precisely what a
 * Select with the same arguments would list.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    public class MachineOperationToExpenseKindAggregateDao : BaseDao
    {
        /// <summary>
        /// Only hands the connection to BaseDao; its lifetime is managed outside this class.
        /// </summary>
        public MachineOperationToExpenseKindAggregateDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Select マスタ：機械設備作業-経費区分集計メンテナンス取得
        /// </summary>
        /// <param name="machineOperationYear">機械設備作業年</param>
        /// <param name="machineOperationMonth">機械設備作業月</param>
        /// <param name="machineOperationRevision">機械設備作業改訂</param>
        /// <param name="machineOperationOrdererCategoryCode">機械設備作業発注区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">機械設備作業規格区分コード</param>
        /// <returns>マスタ：機械設備作業-経費区分集計メンテナンス取得エンティティリスト</returns>
        public List<MachineOperationToExpenseKindAggregateDBEntity> Select(
            string machineOperationYear
            , string machineOperationMonth
            , Int16 machineOperationRevision
            , string machineOperationOrdererCategoryCode
            , string machineOperationStandardCategoryCode)
        {
            // The query is not narrowed by MachineOperationCode, so the rows of every operation
            // code in the given period, revision and category pair come back together.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            // The aliases repeat the MachineOperationToExpenseKindAggregateDBEntity property names
            // that Dapper maps by; a mismatched alias leaves that property unset without any
            // error.
            sql.Append(" MMOTEKA.MachineOperationYear AS MachineOperationYear,");
            sql.Append(" MMOTEKA.MachineOperationMonth AS MachineOperationMonth,");
            sql.Append(" MMOTEKA.MachineOperationRevision AS MachineOperationRevision,");
            sql.Append(" MMOTEKA.MachineOperationOrdererCategoryCode AS MachineOperationOrdererCategoryCode,");
            sql.Append(" MMOTEKA.MachineOperationStandardCategoryCode AS MachineOperationStandardCategoryCode,");
            sql.Append(" MMOTEKA.MachineOperationCode AS MachineOperationCode,");
            sql.Append(" MMOTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sql.Append(" MMOTEKA.DefaultSetting AS DefaultSetting");
            sql.Append(" FROM C_MachineOperationsToExpenseKindAggregates MMOTEKA");
            // These are AND-joined equalities. For example, a null category code compares as NULL
            // and matches nothing, so the call returns an empty list.
            sql.Append(" WHERE MMOTEKA.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MMOTEKA.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            // The revision is an Int16, which limits the searchable range to -32768 through 32767.
            sql.Append(" AND MMOTEKA.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MMOTEKA.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MMOTEKA.MachineOperationYear = @MachineOperationYear");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // An empty match gives an empty list, not null. With no ORDER BY in the SQL, the rows
            // arrive in no guaranteed order.
            return Connection.Query<MachineOperationToExpenseKindAggregateDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// Insert マスタ：機械設備作業-経費区分集計メンテナンス登録
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>影響行数</returns>
        public int Insert(MachineOperationToExpenseKindAggregateDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO C_MachineOperationsToExpenseKindAggregates");
            // Without a column list, the eight values are matched to columns by position, so they
            // must keep the table's column order; a change to the table's columns breaks this
            // insert.
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @ExpenseKindAggregateCode,");
            sql.Append(" @DefaultSetting)");

            // Each property here feeds the same-named @ placeholder above, so the two lists must
            // be kept in step when a column is added.
            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
                ExpenseKindAggregateCode = entity.ExpenseKindAggregateCode,
                DefaultSetting = entity.DefaultSetting
            };

            // Returns 1 when the row is stored. A rejected row raises an exception from the driver
            // instead of returning 0.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// Delete 機械設備作業-経費区分集計メンテナンス削除
        /// </summary>
        /// <param name="machineOperationYear">機械設備作業年</param>
        /// <param name="machineOperationMonth">機械設備作業月</param>
        /// <param name="machineOperationRevision">機械設備作業改訂</param>
        /// <param name="machineOperationOrdererCategoryCode">機械設備作業発注区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">機械設備作業規格区分コード</param>
        /// <returns>影響行数</returns>
        public int Delete(
            string machineOperationYear
            , string machineOperationMonth
            , Int16 machineOperationRevision
            , string machineOperationOrdererCategoryCode
            , string machineOperationStandardCategoryCode)
        {
            StringBuilder sql = new StringBuilder();
            // No operation code condition is applied, so every expense kind aggregate row under
            // these five keys is removed in one statement.
            sql.Append("DELETE FROM C_MachineOperationsToExpenseKindAggregates");
            sql.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // Returns how many rows were removed: 0 when the keys match nothing, or any larger
            // count.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
