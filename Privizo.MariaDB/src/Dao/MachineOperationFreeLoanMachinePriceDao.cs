/*
 * Reads, inserts and deletes rows of M_MachineOperationFreeLoanMachinePrices, each tied to a
 * machine operation code inside a scope of year, month, revision, orderer category code and
 * standard category code, and each carrying a ConstitutionSequence. Select returns the whole
 * scope, Insert adds one row with the values exactly as given, and Delete removes every row of one
 * code. All three build SQL with a StringBuilder and run it through Dapper on the Connection
 * inherited from BaseDao, binding values by name from anonymous objects.
 */
using System;
using System.Collections.Generic;
using Dapper;
using Privizo.MariaDB.DBEntities;
using System.Text;
using System.Linq;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 機械運転単価情報-経費情報（損料計算機械）価格情報データアクセスオブジェクト
    /// </summary>
    /// <remarks>
    /// 機械運転単価情報-経費情報（損料計算機械）価格情報に対するCRUDを行うクラスです。
    /// </remarks>
    public class MachineOperationFreeLoanMachinePriceDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクションオブジェクト</param>
        /// <exception cref="System.ArgumentNullException">引数 connection が null参照です。</exception>
        public MachineOperationFreeLoanMachinePriceDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 機械運転単価情報-経費情報（損料計算機械）価格情報取得
        /// </summary>
        /// <param name="machineOperationYear">機械運転単価年</param>
        /// <param name="machineOperationMonth">機械運転単価月</param>
        /// <param name="machineOperationRevision">機械運転単価改訂回</param>
        /// <param name="machineOperationOrdererCategoryCode">発注者区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">積算区分コード</param>
        /// <returns>機械運転単価情報一覧</returns>
        public List<MachineOperationFreeLoanMachinePriceDBEntity> Select(string machineOperationYear, string machineOperationMonth, Int16 machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode)
        {
            // The MMF alias qualifies each column, but the result columns keep their bare names,
            // so Dapper still maps them onto entity properties named like the columns.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MMF.MachineOperationYear,");
            sql.Append(" MMF.MachineOperationMonth,");
            sql.Append(" MMF.MachineOperationRevision,");
            sql.Append(" MMF.MachineOperationOrdererCategoryCode,");
            sql.Append(" MMF.MachineOperationStandardCategoryCode,");
            sql.Append(" MMF.MachineOperationCode,");
            sql.Append(" MMF.ConstitutionSequence,");
            sql.Append(" MMF.ExpenseKindAggregateCode,");
            sql.Append(" MMF.SelectionFormula,");
            sql.Append(" MMF.InputType,");
            sql.Append(" MMF.Formula,");
            sql.Append(" MMF.RoundFormula,");
            sql.Append(" MMF.Enabled,");
            sql.Append(" MMF.UpdateUserCode,");
            sql.Append(" MMF.UpdateTimestamp");
            sql.Append(" FROM M_MachineOperationFreeLoanMachinePrices MMF");
            // The filter stops at the five scope values, so every machine operation code of the
            // scope is returned at once; to get one code's rows, the list must be filtered after
            // the call.
            sql.Append(" WHERE MMF.MachineOperationYear = @MachineOperationYear");
            sql.Append(" AND MMF.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MMF.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MMF.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            // There is no ORDER BY, so the order of the rows, including their ConstitutionSequence
            // order, is whatever the database yields; sort the list if order matters.
            sql.Append(" AND MMF.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // An empty scope gives an empty list rather than null.
            return Connection.Query<MachineOperationFreeLoanMachinePriceDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 機械運転単価情報-経費情報（損料計算機械）価格情報を登録
        /// </summary>
        /// <param name="entity">登録する機械運転単価情報</param>
        /// <returns>影響を受けた行数</returns>
        public int Insert(MachineOperationFreeLoanMachinePriceDBEntity entity)
        {
            // Positional INSERT with no column list: the fifteen values must keep the table's
            // column order. Nothing is computed in SQL, so ConstitutionSequence and the other
            // values come straight from the entity. With no ON DUPLICATE KEY clause, a key
            // collision makes Execute throw.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationFreeLoanMachinePrices");
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @ExpenseKindAggregateCode,");
            sql.Append(" @SelectionFormula,");
            sql.Append(" @InputType,");
            sql.Append(" @Formula,");
            sql.Append(" @RoundFormula,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
                ConstitutionSequence = entity.ConstitutionSequence,
                ExpenseKindAggregateCode = entity.ExpenseKindAggregateCode,
                SelectionFormula = entity.SelectionFormula,
                InputType = entity.InputType,
                Formula = entity.Formula,
                RoundFormula = entity.RoundFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count, which is 1 for the single inserted row.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 機械運転単価情報-経費情報（損料計算機械）価格情報を削除
        /// </summary>
        /// <param name="machineOperationYear">機械運転単価年</param>
        /// <param name="machineOperationMonth">機械運転単価月</param>
        /// <param name="machineOperationRevision">機械運転単価改訂回</param>
        /// <param name="machineOperationOrdererCategoryCode">発注者区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">積算区分コード</param>
        /// <param name="machineOperationCode">機械運転単価基準コード</param>
        /// <returns>影響を受けた行数</returns>
        public int Delete(string machineOperationYear, string machineOperationMonth, Int16 machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode, string machineOperationCode)
        {
            // ConstitutionSequence is not in the WHERE clause, so this removes every row of the
            // given code in the scope at once; replacing a code's rows therefore takes one Delete
            // followed by one Insert per row.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_MachineOperationFreeLoanMachinePrices");
            sql.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MachineOperationCode = @MachineOperationCode");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
                MachineOperationCode = machineOperationCode
            };

            // Returns the number of rows removed, which can be more than one, and 0 when the code
            // has no rows.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
