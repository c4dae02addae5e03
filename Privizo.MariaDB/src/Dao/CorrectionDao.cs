/*
 * Manages M_Corrections, the per-revision set of correction codes, each with a Priority and a
 * DisplayOrder. Select reads one year/month/revision set sorted by DisplayOrder.
 * InsertOnDuplicateKeyUpdate adds a code to the end of that set, numbering Priority and
 * DisplayOrder from the set's current maxima. If the new row collides with an existing unique key,
 * it only refreshes that row's Enabled flag and update stamp. Delete removes one code from the
 * set. Priority and DisplayOrder are assigned only on first insert and are never renumbered on
 * delete, so gaps can remain.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Privizo.MariaDB.DBEntities;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 修正DAOクラス
    /// </summary>
    /// <seealso cref="Privizo.MariaDB.Dao.Bases.BaseDao" />
    public class CorrectionDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public CorrectionDao(MySqlConnection connection)
             : base(connection)
        {
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 修正情報を取得
        /// </summary>
        /// <param name="correctionYear">修正年</param>
        /// <param name="correctionMonth">修正月</param>
        /// <param name="correctionRevision">修正改訂版数</param>
        /// <returns>修正情報リスト</returns>
        public List<CorrectionDBEntity> Select(string correctionYear, string correctionMonth, short correctionRevision)
        {
            // SQLの組立
            var sb = new StringBuilder();
            // Every column is aliased to its entity property name so that Dapper maps the
            // MC-prefixed columns onto CorrectionDBEntity.
            sb.Append("SELECT");
            sb.Append(" MC.CorrectionYear AS CorrectionYear,");
            sb.Append(" MC.CorrectionMonth AS CorrectionMonth,");
            sb.Append(" MC.CorrectionRevision AS CorrectionRevision,");
            sb.Append(" MC.CorrectionCode AS CorrectionCode,");
            sb.Append(" MC.Priority AS Priority,");
            sb.Append(" MC.DisplayOrder AS DisplayOrder,");
            sb.Append(" MC.Enabled AS Enabled,");
            sb.Append(" MC.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MC.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_Corrections MC");
            // Returns the rows of all codes in the given year, month and revision, whether enabled
            // or not.
            sb.Append(" WHERE MC.CorrectionRevision = @CorrectionRevision");
            sb.Append(" AND MC.CorrectionMonth = @CorrectionMonth");
            sb.Append(" AND MC.CorrectionYear = @CorrectionYear");
            // DisplayOrder is assigned as max+1 by the insert below, so codes added through it
            // come back in the order they were first added.
            sb.Append(" ORDER BY MC.DisplayOrder");

            var param = new
            {
                CorrectionYear = correctionYear,
                CorrectionMonth = correctionMonth,
                CorrectionRevision = correctionRevision
            };

            // Returns an empty list when the revision has no rows.
            return Connection.Query<CorrectionDBEntity>(sb.ToString(), param).ToList();
        }

        /// <summary>
        /// 修正情報レコードを登録・更新
        /// </summary>
        /// <param name="entity">修正エンティティ</param>
        /// <returns>登録・更新件数</returns>
        public int InsertOnDuplicateKeyUpdate(CorrectionDBEntity entity)
        {
            // SQLの組立
            var sb = new StringBuilder();
            // The VALUES list is positional: year, month, revision, code, Priority, DisplayOrder,
            // Enabled, UpdateUserCode and UpdateTimestamp must match the table's column order.
            sb.Append("INSERT INTO M_Corrections");
            sb.Append(" VALUES ");
            sb.Append("(@CorrectionYear,");
            sb.Append(" @CorrectionMonth,");
            sb.Append(" @CorrectionRevision,");
            sb.Append(" @CorrectionCode,");
            // Priority is the next number within this year/month/revision set. With existing
            // priorities 1, 2 and 5 the new row gets 6. With no rows, MAX is NULL, NULL + 1 is
            // NULL, and COALESCE yields 1.
            sb.Append(" (SELECT");
            sb.Append(" COALESCE(MAX(MC.Priority) + 1, 1) AS Priority");
            sb.Append(" FROM M_Corrections MC");
            sb.Append(" WHERE MC.CorrectionRevision = @CorrectionRevision");
            sb.Append(" AND MC.CorrectionMonth = @CorrectionMonth");
            sb.Append(" AND MC.CorrectionYear = @CorrectionYear),");
            // DisplayOrder is computed the same way but from its own maximum in the same set,
            // independently of Priority.
            sb.Append(" (SELECT");
            sb.Append(" COALESCE(MAX(MC.DisplayOrder) + 1, 1) AS DisplayOrder");
            sb.Append(" FROM M_Corrections MC");
            sb.Append(" WHERE MC.CorrectionRevision = @CorrectionRevision");
            sb.Append(" AND MC.CorrectionMonth = @CorrectionMonth");
            sb.Append(" AND MC.CorrectionYear = @CorrectionYear),");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");
            // On a key collision the existing row keeps its Priority and DisplayOrder and only
            // these three columns are overwritten, so saving an existing code again never moves
            // its position.
            sb.Append(" ON DUPLICATE KEY UPDATE");
            sb.Append(" Enabled = @Enabled,");
            sb.Append(" UpdateUserCode = @UpdateUserCode,");
            sb.Append(" UpdateTimestamp = @UpdateTimestamp");

            // There is no Priority or DisplayOrder parameter; any values the entity carries for
            // them are ignored because the subqueries compute them.
            var param = new
            {
                entity.CorrectionYear,
                entity.CorrectionMonth,
                entity.CorrectionRevision,
                entity.CorrectionCode,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // MySQL and MariaDB count 1 for a newly inserted row and 2 for an existing row whose
            // values changed, so the result is not a simple record count.
            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// 修正情報レコードを削除
        /// </summary>
        /// <param name="correctionYear">修正年</param>
        /// <param name="correctionMonth">修正月</param>
        /// <param name="correctionRevision">修正改訂版数</param>
        /// <param name="correctionCode">修正コード</param>
        /// <returns>削除件数</returns>
        public int Delete(string correctionYear, string correctionMonth, short correctionRevision, string correctionCode)
        {
            // SQLの組立
            var sb = new StringBuilder();
            // Removes one code from the set. The remaining rows keep their Priority and
            // DisplayOrder, so gaps stay and the next insert still numbers from the maximum.
            sb.Append("DELETE FROM M_Corrections");
            sb.Append(" WHERE CorrectionCode = @CorrectionCode");
            sb.Append(" AND CorrectionRevision = @CorrectionRevision");
            sb.Append(" AND CorrectionMonth = @CorrectionMonth");
            sb.Append(" AND CorrectionYear = @CorrectionYear");

            var param = new
            {
                CorrectionYear = correctionYear,
                CorrectionMonth = correctionMonth,
                CorrectionRevision = correctionRevision,
                CorrectionCode = correctionCode
            };

            // Returns 0 when no row matched all four values.
            return Connection.Execute(sb.ToString(), param);
        }

        #endregion
    }
}
