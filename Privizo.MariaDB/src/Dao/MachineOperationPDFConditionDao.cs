/*
 * Reads, inserts and deletes rows of M_MachineOperationPDFConditions, each tied to a machine
 * operation code inside the scope of year, month, revision, orderer category code and standard
 * category code. Each row also carries an UpdateDate, an Enabled flag and the update user and
 * timestamp. Select returns a whole scope sorted by code, Insert adds one row with the values as
 * given, and Delete removes the rows of one code. Statements are built with a StringBuilder and
 * executed through Dapper on the Connection from BaseDao, with anonymous objects supplying the @
 * parameters by name.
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
    /// 機械運転単価情報-派遣条件DAO
    /// </summary>
    /// <remarks>
    /// 機械運転単価情報-派遣条件に対するCRUDを行うクラスです。
    /// </remarks>
    public class MachineOperationPDFConditionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクションオブジェクト</param>
        /// <exception cref="System.ArgumentNullException">引数 connection が null参照です。</exception>
        public MachineOperationPDFConditionDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 機械運転単価情報-派遣条件を取得
        /// </summary>
        /// <param name="machineOperationYear">機械運転単価年</param>
        /// <param name="machineOperationMonth">機械運転単価月</param>
        /// <param name="machineOperationRevision">機械運転単価改訂回</param>
        /// <param name="machineOperationOrdererCategoryCode">発注者区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">積算区分コード</param>
        /// <returns>機械運転単価情報-派遣条件</returns>
        public List<MachineOperationPDFConditionDBEntity> Select(string machineOperationYear, string machineOperationMonth, Int16 machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode)
        {
            // The select reads the same ten columns that Insert writes, so a stored row comes back
            // in full. The MMOPC prefix does not change the result column names Dapper maps onto
            // the entity.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MMOPC.MachineOperationYear,");
            sql.Append(" MMOPC.MachineOperationMonth,");
            sql.Append(" MMOPC.MachineOperationRevision,");
            sql.Append(" MMOPC.MachineOperationOrdererCategoryCode,");
            sql.Append(" MMOPC.MachineOperationStandardCategoryCode,");
            sql.Append(" MMOPC.MachineOperationCode,");
            sql.Append(" MMOPC.UpdateDate,");
            sql.Append(" MMOPC.Enabled,");
            sql.Append(" MMOPC.UpdateUserCode,");
            sql.Append(" MMOPC.UpdateTimestamp");
            sql.Append(" FROM M_MachineOperationPDFConditions MMOPC");
            // There is no Enabled condition, so disabled rows are returned alongside enabled ones;
            // telling them apart is left to the caller.
            sql.Append(" WHERE MMOPC.MachineOperationYear = @MachineOperationYear");
            sql.Append(" AND MMOPC.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MMOPC.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MMOPC.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MMOPC.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            // コードによってソートする
            sql.Append(" ORDER BY MMOPC.MachineOperationCode");
            
            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // Returns an empty list when the scope holds no rows.
            return Connection.Query<MachineOperationPDFConditionDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 機械運転単価情報-派遣条件を登録
        /// </summary>
        /// <param name="entity">登録する機械運転単価情報-派遣条件</param>
        /// <returns>影響を受けた行数</returns>
        public int Insert(MachineOperationPDFConditionDBEntity entity)
        {
            // Positional INSERT with no column list: the ten values must keep the table's column
            // order. UpdateDate and UpdateTimestamp are taken from the entity, not set here, so
            // the caller must fill them. With no ON DUPLICATE KEY clause, a key collision makes
            // Execute throw.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationPDFConditions");
            sql.Append(" VALUES (");
            sql.Append(" @MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @UpdateDate,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp) ");

            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
                UpdateDate = entity.UpdateDate,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count, which is 1 for the inserted row.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 機械運転単価情報-派遣条件を削除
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
            // All six values must match, so only the given code's rows in the scope are removed.
            // These are the same six values that the Delete methods of MachineOperationDao and
            // MachineOperationFreeLoanMachinePriceDao take.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_MachineOperationPDFConditions");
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

            // Returns the number of rows removed; 0 means no row matched.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
