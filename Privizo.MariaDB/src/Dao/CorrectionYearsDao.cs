/*
 * Manages M_CorrectionYears, the register of year/month/revision combinations that share their key
 * columns with the other correction tables. Select lists enabled combinations newest first.
 * SelectMaxRevision returns the next unused revision number for a year and month, which a caller
 * can pass to Insert to add a revision. Delete removes one combination. Delete affects only this
 * table, so rows in the other correction tables with the same year, month and revision remain.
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
    /// 修正年DAOクラス
    /// </summary>
    /// <seealso cref="Privizo.MariaDB.Dao.Bases.BaseDao" />
    public class CorrectionYearsDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public CorrectionYearsDao(MySqlConnection connection)
             : base(connection)
        {
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 修正年情報を取得
        /// </summary>
        /// <returns>修正年情報リスト</returns>
        public List<CorrectionYearsDBEntity> Select()
        {
            // SQLの組立
            var sb = new StringBuilder();
            // The columns are aliased to CorrectionYearsDBEntity property names for Dapper
            // mapping.
            sb.Append("SELECT");
            sb.Append(" MCY.CorrectionYear AS CorrectionYear,");
            sb.Append(" MCY.CorrectionMonth AS CorrectionMonth,");
            sb.Append(" MCY.CorrectionRevision AS CorrectionRevision,");
            sb.Append(" MCY.Enabled AS Enabled,");
            sb.Append(" MCY.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MCY.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_CorrectionYears MCY");
            // Disabled combinations are excluded, unlike the other Select methods here.
            sb.Append(" WHERE MCY.Enabled = True");
            // CONCAT joins year and month as text, so year 2024 with month 03 sorts as 202403,
            // above 202312. The order is chronological only when year and month have fixed widths.
            // Within one year and month, the highest revision comes first.
            sb.Append(" ORDER BY CONCAT(MCY.CorrectionYear, MCY.CorrectionMonth) DESC, MCY.CorrectionRevision DESC");

            // Returns an empty list when no enabled rows exist.
            return Connection.Query<CorrectionYearsDBEntity>(sb.ToString()).ToList();
        }

        /// <summary>
        /// 最大修正改訂版数情報を取得
        /// </summary>
        /// <param name="basicUnitPriceYear">基準単価年</param>
        /// <param name="basicUnitPriceMonth">基準単価月</param>
        /// <returns>次の修正改訂版数</returns>
        public short SelectMaxRevision(string basicUnitPriceYear, string basicUnitPriceMonth)
        {
            // SQLの組立
            var sb = new StringBuilder();
            sb.Append("SELECT");
            // An aggregate with no GROUP BY returns exactly one row. When the month has no rows,
            // the bare column is NULL and the result is 0. With revisions 0 and 1 present, MAX + 1
            // gives 2.
            sb.Append(" IF(MCY.CorrectionRevision IS NULL, 0, MAX(MCY.CorrectionRevision) + 1) AS CorrectionRevision");
            sb.Append(" FROM M_CorrectionYears MCY");
            // The filter uses year and month only, so every revision of that month counts toward
            // the maximum, including disabled ones.
            sb.Append(" WHERE MCY.CorrectionMonth = @CorrectionMonth");
            sb.Append(" AND MCY.CorrectionYear = @CorrectionYear");

            // The basicUnitPrice arguments bind to the CorrectionYear and CorrectionMonth
            // placeholders.
            var param = new
            {
                CorrectionYear = basicUnitPriceYear,
                CorrectionMonth = basicUnitPriceMonth
            };

            // The result is read through CorrectionYearsDBEntity so that the aliased
            // CorrectionRevision column lands in its property.
            var entities = Connection.Query<CorrectionYearsDBEntity>(sb.ToString(), param).ToList();
            // Any row count other than one falls back to 0, the same value as for a month with no
            // revisions.
            if (entities.Count != 1)
            {
                return 0;
            }

            // This is the next revision number, not the current maximum that the method name
            // suggests.
            return entities[0].CorrectionRevision;
        }

        /// <summary>
        /// 修正年情報レコードを登録
        /// </summary>
        /// <param name="entity">修正年エンティティ</param>
        /// <returns>登録件数</returns>
        public int Insert(CorrectionYearsDBEntity entity)
        {
            // SQLの組立
            var sb = new StringBuilder();
            // The six values are positional and must follow the table's column order. The revision
            // is whatever the entity carries; nothing here checks it against SelectMaxRevision.
            sb.Append("INSERT INTO M_CorrectionYears");
            sb.Append(" VALUES(");
            sb.Append(" @CorrectionYear,");
            sb.Append(" @CorrectionMonth,");
            sb.Append(" @CorrectionRevision,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            // The property names match the placeholders for by-name binding.
            var param = new
            {
                entity.CorrectionYear,
                entity.CorrectionMonth,
                entity.CorrectionRevision,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Returns 1 when the row is inserted.
            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// 修正年情報レコードを削除
        /// </summary>
        /// <param name="basicUnitPriceYear">修正年</param>
        /// <param name="basicUnitPriceMonth">修正月</param>
        /// <param name="basicUnitPriceRevision">修正改訂版数</param>
        /// <returns>削除件数</returns>
        public int Delete(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision)
        {
            // SQLの組立
            var sb = new StringBuilder();
            // Removes exactly one year/month/revision combination, and other revisions of the
            // month remain. For example, deleting revision 2 from revisions 0, 1 and 2 makes
            // SelectMaxRevision return 2 again.
            sb.Append("DELETE FROM M_CorrectionYears");
            sb.Append(" WHERE CorrectionRevision = @CorrectionRevision");
            sb.Append(" AND CorrectionMonth = @CorrectionMonth");
            sb.Append(" AND CorrectionYear = @CorrectionYear");

            // Maps the method arguments to the placeholder names.
            var param = new
            {
                CorrectionYear = basicUnitPriceYear,
                CorrectionMonth = basicUnitPriceMonth,
                CorrectionRevision = basicUnitPriceRevision
            };

            // Returns 0 when the combination did not exist.
            return Connection.Execute(sb.ToString(), param);
        }

        #endregion
    }
}
