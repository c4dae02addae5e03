/*
 * Manages the list of stack-area versions, each a year, month and revision triple. Select lists
 * them newest first, and SelectMaxRevision works out the next revision number for a given year and
 * month. Insert and Delete add or remove a single version row. A caller creating a version can
 * take the revision from SelectMaxRevision and set it on the entity passed to Insert.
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
    /// 工事分野年テーブルのDaoクラスです
    /// </summary>
    public class StackAreaYearsDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySqlの接続情報</param>
        public StackAreaYearsDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 工事分野年一覧情報を取得します
        /// </summary>
        /// <returns>工事分野年情報</returns>
        public IEnumerable<StackAreaYearsDBEntity> Select()
        {

            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" StackAreaYear,");
            query.Append(" StackAreaMonth,");
            query.Append(" StackAreaRevision,");
            query.Append(" Enabled,");
            query.Append(" UpdateUserCode,");
            query.Append(" UpdateTimestamp");
            query.Append(" FROM M_StackAreaYears");
            // Year and month are joined as text before sorting. For example, year "2024" with
            // month "04" gives "202404", which lists ahead of "202403". Within one year-month, the
            // highest revision comes first.
            query.Append(" ORDER BY CONCAT(StackAreaYear, StackAreaMonth) DESC, StackAreaRevision DESC");

            return Connection.Query<StackAreaYearsDBEntity>(query.ToString());
        }

        /// <summary>
        /// Returns the next free revision rather than the current maximum. For stored revisions 0,
        /// 1 and 2 the query yields 3, and for a year and month with no rows it yields 0.
        /// </summary>
        public short SelectMaxRevision(string stackAreaYear, string stackAreaMonth)
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            // MAX makes this an aggregate with no GROUP BY, so one row comes back even when
            // nothing matches. In that case StackAreaRevision is NULL and IF picks 0; otherwise
            // the value is MAX plus one.
            query.Append(" IF(StackAreaRevision IS NULL, 0, MAX(StackAreaRevision) + 1) AS StackAreaRevision");
            query.Append(" FROM M_StackAreaYears");
            query.Append(" WHERE StackAreaYear = @StackAreaYear");
            query.Append(" AND StackAreaMonth = @StackAreaMonth");
            var param = new
            {
                StackAreaYear = stackAreaYear,
                StackAreaMonth = stackAreaMonth,
            };

            // The aliased column is mapped onto a full entity only so that its StackAreaRevision
            // property can be read.
            var result = Connection.Query<StackAreaYearsDBEntity>(query.ToString(), param);
            // Any row count other than one falls back to revision 0.
            if (result.Count() != 1)
            {
                return 0;
            }

            return result.ElementAt(0).StackAreaRevision;
        }

        /// <summary>
        /// 工事分野年テーブルにインサートする
        /// </summary>
        /// <param name="entity">挿入するレコード</param>
        public int Insert(StackAreaYearsDBEntity entity)
        {
            // No column list is given, so the six placeholders fill the table's columns by
            // position and must follow its column order.
            var query = new StringBuilder();
            query.Append("INSERT INTO M_StackAreaYears");
            query.Append(" VALUES(");
            query.Append(" @StackAreaYear,");
            query.Append(" @StackAreaMonth,");
            query.Append(" @StackAreaRevision,");
            query.Append(" @Enabled,");
            query.Append(" @UpdateUserCode,");
            query.Append(" @UpdateTimestamp)");
            var param = new
            {
                entity.StackAreaYear,
                entity.StackAreaMonth,
                entity.StackAreaRevision,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp,
            };

            return Connection.Execute(query.ToString(), param);
        }

        /// <summary>
        /// 工事分野年テーブルから削除する
        /// </summary>
        /// <param name="stackAreaYear">対象年</param>
        /// <param name="stackAreaMonth">対象月</param>
        /// <param name="stackAreaRevision">対象リビジョン</param>
        public int Delete(string stackAreaYear, string stackAreaMonth, short stackAreaRevision)
        {
            // Deletes only the one matching version row; this statement does not touch rows in
            // other tables keyed by the same version.
            var query = new StringBuilder();
            query.Append("DELETE FROM M_StackAreaYears");
            query.Append(" WHERE StackAreaYear = @StackAreaYear");
            query.Append(" AND StackAreaMonth = @StackAreaMonth");
            query.Append(" AND StackAreaRevision = @StackAreaRevision");
            var param = new
            {
                StackAreaYear = stackAreaYear,
                StackAreaMonth = stackAreaMonth,
                StackAreaRevision = stackAreaRevision,
            };

            return Connection.Execute(query.ToString(), param);
        }

    }
}
