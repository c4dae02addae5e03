/*
 * Reads, inserts and deletes orderer categories in M_MachineOperationOrdererCategories, scoped
 * only by year, month and revision rather than by the five values that the other machine operation
 * tables use. Select returns the enabled categories in display order, Insert appends one with a
 * display order computed in SQL, and Delete clears all categories of a scope at once. SQL is built
 * with a StringBuilder and run through Dapper on the Connection inherited from BaseDao.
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
    /// 機械運転単価情報-発注者区分情報データアクセスオブジェクト
    /// </summary>
    /// <remarks>
    /// 機械運転単価情報-発注者区分情報に対するCRUDを行うクラスです。
    /// </remarks>
    public class MachineOperationOrdererCategoryDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクションオブジェクト</param>
        /// <exception cref="System.ArgumentNullException">引数 connection が null参照です。</exception>
        public MachineOperationOrdererCategoryDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 機械運転単価情報-発注者区分情報取得
        /// </summary>
        /// <param name="machineOperationYear">機械運転単価年</param>
        /// <param name="machineOperationMonth">機械運転単価月</param>
        /// <param name="machineOperationRevision">機械運転単価改訂回</param>
        /// <returns>機械運転単価情報一覧</returns>
        public List<MachineOperationOrdererCategoryDBEntity> Select(string machineOperationYear, string machineOperationMonth, Int16 machineOperationRevision)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            // The AS aliases repeat the column names, so the result column names, and the entity
            // properties Dapper fills, are the same as they would be without them.
            sql.Append(" MMOOC.MachineOperationYear AS MachineOperationYear,");
            sql.Append(" MMOOC.MachineOperationMonth AS MachineOperationMonth,");
            sql.Append(" MMOOC.MachineOperationRevision AS MachineOperationRevision,");
            sql.Append(" MMOOC.MachineOperationOrdererCategoryCode AS MachineOperationOrdererCategoryCode,");
            sql.Append(" MMOOC.MachineOperationOrdererCategoryName AS MachineOperationOrdererCategoryName,");
            sql.Append(" MMOOC.DisplayOrder AS DisplayOrder,");
            sql.Append(" MMOOC.Enabled AS Enabled,");
            sql.Append(" MMOOC.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MMOOC.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_MachineOperationOrdererCategories MMOOC");
            // Only rows with Enabled true are returned, so a disabled category stays in the table
            // but never appears in this list; no method in this class reads disabled rows.
            sql.Append(" WHERE MMOOC.Enabled = True");
            sql.Append(" AND MMOOC.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MMOOC.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MMOOC.MachineOperationYear = @MachineOperationYear");
            sql.Append(" ORDER BY MMOOC.DisplayOrder");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision
            };

            // Returns an empty list when the scope has no enabled category.
            return Connection.Query<MachineOperationOrdererCategoryDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 機械運転単価情報-発注者区分情報を登録
        /// </summary>
        /// <param name="entity">登録する機械運転単価情報-発注者区分情報</param>
        /// <returns>影響を受けた行数</returns>
        public int Insert(MachineOperationOrdererCategoryDBEntity entity)
        {
            // Positional INSERT with no column list: the nine values, counting the subquery, must
            // keep the table's column order.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationOrdererCategories");
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationOrdererCategoryName,");
            // The subquery numbers categories within one year, month and revision. With categories
            // at DisplayOrder 1, 2 and 3 in the scope, the new one gets 4; in an empty scope MAX
            // is NULL and COALESCE gives 1. Disabled rows count toward MAX as well, because the
            // subquery has no Enabled filter.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MMOOC.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_MachineOperationOrdererCategories MMOOC");
            sql.Append(" WHERE MMOOC.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MMOOC.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MMOOC.MachineOperationYear = @MachineOperationYear),");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // The entity's own DisplayOrder is not read; the stored value always comes from the
            // subquery.
            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationOrdererCategoryName = entity.MachineOperationOrdererCategoryName,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // With no ON DUPLICATE KEY clause, a row that collides with an existing key is
            // rejected and Execute throws; otherwise the count is 1.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 機械運転単価情報-発注者区分情報を削除
        /// </summary>
        /// <param name="machineOperationYear">機械運転単価年</param>
        /// <param name="machineOperationMonth">機械運転単価月</param>
        /// <param name="machineOperationRevision">機械運転単価改訂回</param>
        /// <returns>影響を受けた行数</returns>
        public int Delete(string machineOperationYear, string machineOperationMonth, Int16 machineOperationRevision)
        {
            // The WHERE clause has no category code, so this removes every orderer category of the
            // given year, month and revision, whether it is enabled or not.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_MachineOperationOrdererCategories");
            sql.Append(" WHERE MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationYear = @MachineOperationYear");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision
            };

            // Returns the number of rows removed; 0 means the scope held no categories.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
