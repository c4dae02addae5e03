/*
 * Reads and writes M_PriceTableYears, the table of year, month and revision combinations, through
 * Dapper on the MySqlConnection held by BaseDao. Each method builds its SQL in a StringBuilder and
 * passes values as named parameters from an anonymous object. On reads, Dapper maps each result
 * column to the PriceTableYearsDBEntity property with the same name as its alias.
 * SelectMaxRevision returns the number one above the highest stored revision for a year and month.
 * The two Select methods see only enabled rows, while SelectMaxRevision and Delete also match
 * disabled ones.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 年月改訂別価格表マスタにアクセスするDaoクラス
    /// </summary>
    public class PriceTableYearsDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">データベース接続</param>
        public PriceTableYearsDao(MySqlConnection connection) : base(connection) { }


        /// <summary>
        /// 年月改訂別価格表マスタ情報の一覧を取得します
        /// </summary>
        /// <returns>取得したデータ</returns>
        public List<PriceTableYearsDBEntity> Select()
        {
            // Each column is aliased to an entity property name because Dapper fills
            // PriceTableYearsDBEntity by matching names; a column whose alias matches no property
            // is ignored, and that property keeps its default value.
            var sb = new StringBuilder();

            sb.Append("SELECT");
            sb.Append(" MPTY.PriceTableYear AS PriceTableYear,");
            sb.Append(" MPTY.PriceTableMonth AS PriceTableMonth,");
            sb.Append(" MPTY.PriceTableRevision AS PriceTableRevision,");
            sb.Append(" MPTY.Enabled AS Enabled,");
            sb.Append(" MPTY.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MPTY.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_PriceTableYears MPTY");
            sb.Append(" WHERE MPTY.Enabled = True");
            // The year and month are joined as text, so the sort is a string comparison: for
            // example, 2023 and 04 give 202304, which sorts below 202312. Within one year and
            // month, the highest revision comes first.
            sb.Append(" ORDER BY CONCAT(MPTY.PriceTableYear, MPTY.PriceTableMonth) DESC, MPTY.PriceTableRevision DESC");

            // ToList reads every row into memory, so callers get a complete list, which is empty
            // when no enabled row exists.
            return Connection.Query<PriceTableYearsDBEntity>(sb.ToString()).ToList();
        }


        /// <summary>
        /// 条件に当てはまる年月改訂別価格表マスタ情報を取得します
        /// </summary>
        /// <param name="priceTableYear">条件とする価格表作成年</param>
        /// <param name="priceTableMonth">条件とする価格表作成月</param>
        /// <param name="priceTableRevision">条件とする価格表改訂番号</param>
        /// <returns>取得したデータ</returns>
        public List<PriceTableYearsDBEntity> Select(string priceTableYear, string priceTableMonth, short priceTableRevision)
        {
            var sb = new StringBuilder();

            sb.Append("SELECT");
            sb.Append(" MPTY.PriceTableYear AS PriceTableYear,");
            sb.Append(" MPTY.PriceTableMonth AS PriceTableMonth,");
            sb.Append(" MPTY.PriceTableRevision AS PriceTableRevision,");
            sb.Append(" MPTY.Enabled AS Enabled,");
            sb.Append(" MPTY.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MPTY.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_PriceTableYears MPTY");
            sb.Append(" WHERE MPTY.Enabled = True");
            // All three parts of the year, month and revision combination must match. Disabled
            // rows are excluded, so an empty list can mean the row is missing or the row is
            // disabled.
            sb.Append(" AND MPTY.PriceTableRevision = @PriceTableRevision");
            sb.Append(" AND MPTY.PriceTableMonth = @PriceTableMonth");
            sb.Append(" AND MPTY.PriceTableYear = @PriceTableYear");

            // Property names here must equal the @ placeholders, because Dapper binds parameters
            // by name; the order of the properties does not matter.
            var param = new
            {
                PriceTableYear = priceTableYear,
                PriceTableMonth = priceTableMonth,
                PriceTableRevision = priceTableRevision,
            };

            return Connection.Query<PriceTableYearsDBEntity>(sb.ToString(), param).ToList();
        }


        /// <summary>
        /// 年月改訂別価格表マスタの最大改訂番号を取得します
        /// </summary>
        /// <param name="priceTableYear">条件とする価格表作成年</param>
        /// <param name="priceTableMonth">条件とする価格表作成月</param>
        /// <returns>取得したデータ</returns>
        public short SelectMaxRevision(string priceTableYear, string priceTableMonth)
        {
            var sb = new StringBuilder();

            sb.Append("SELECT");
            // When no row exists for the year and month, MAX has nothing to aggregate and the bare
            // column is NULL, so the result is 0. Otherwise the result is the highest revision
            // plus one: stored revisions 0, 1 and 2 give 3.
            sb.Append(" IF(MPTY.PriceTableRevision IS NULL, 0, MAX(MPTY.PriceTableRevision) + 1) AS PriceTableRevision");
            sb.Append(" FROM M_PriceTableYears MPTY");
            // There is no Enabled filter, so disabled revisions still count toward the maximum,
            // and their numbers are never handed out again.
            sb.Append(" WHERE MPTY.PriceTableMonth = @PriceTableMonth");
            sb.Append(" AND MPTY.PriceTableYear = @PriceTableYear");

            var param = new
            {
                PriceTableYear = priceTableYear,
                PriceTableMonth = priceTableMonth,
            };

            // The value is read through PriceTableYearsDBEntity only to reach the column aliased
            // PriceTableRevision; every other property stays at its default.
            var result = Connection.Query<PriceTableYearsDBEntity>(sb.ToString(), param).ToList();

            // An aggregate query without GROUP BY yields one row. If the count differs anyway, the
            // method falls back to 0, the same value returned for a year and month that has no
            // rows.
            if (result.Count != 1)
            {
                return 0;
            }

            return result[0].PriceTableRevision;
        }


        /// <summary>
        /// 年月改訂別価格表マスタにデータを挿入します
        /// </summary>
        /// <param name="entity">挿入するデータ</param>
        /// <returns>挿入されたデータ数</returns>
        public int Insert(PriceTableYearsDBEntity entity)
        {
            var sb = new StringBuilder();

            sb.Append("INSERT INTO M_PriceTableYears");
            // No column list is given, so the placeholders must follow the table's column order
            // exactly: year, month, revision, Enabled, update user code, then timestamp.
            sb.Append(" VALUES(");
            sb.Append(" @PriceTableYear,");
            sb.Append(" @PriceTableMonth,");
            sb.Append(" @PriceTableRevision,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            var param = new
            {
                PriceTableYear = entity.PriceTableYear,
                PriceTableMonth = entity.PriceTableMonth,
                PriceTableRevision = entity.PriceTableRevision,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            // Execute returns the number of affected rows, which is 1 when the insert succeeds.
            return Connection.Execute(sb.ToString(), param);
        }


        /// <summary>
        /// 年月改訂別価格表マスタのデータを削除します
        /// </summary>
        /// <param name="priceTableYear">条件とする価格表作成年</param>
        /// <param name="priceTableMonth">条件とする価格表作成月</param>
        /// <param name="priceTableRevision">条件とする価格表改訂番号</param>
        /// <returns>削除されたデータ数</returns>
        public int Delete(string priceTableYear, string priceTableMonth, short priceTableRevision)
        {
            var sb = new StringBuilder();

            // This deletes regardless of Enabled, so it also removes a disabled revision, which
            // the Select methods cannot see.
            sb.Append("DELETE FROM M_PriceTableYears");
            sb.Append(" WHERE PriceTableRevision = @PriceTableRevision");
            sb.Append(" AND PriceTableMonth = @PriceTableMonth");
            sb.Append(" AND PriceTableYear = @PriceTableYear");

            var param = new
            {
                PriceTableYear = priceTableYear,
                PriceTableMonth = priceTableMonth,
                PriceTableRevision = priceTableRevision,
            };

            // Returns 0 when no row matches the year, month and revision.
            return Connection.Execute(sb.ToString(), param);
        }
    }
}
