/*
 * Reads and bulk-inserts the reports linked to unit price kinds in C_UnitPriceKindsToReports. Each
 * report is named by year, month, revision and category code, with a Priority. Select returns all
 * rows sorted by Priority, and Insert writes a list of entities through the constructor's
 * Transaction. Priority values are stored as given, so the returned order depends entirely on what
 * callers insert.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Dapper;

using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;

namespace Privizo.SQLite.Dao {
    public sealed class UnitPriceKindToReportDao : BaseDao {
        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクションを伴わない場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        public UnitPriceKindToReportDao(SQLiteConnection connection) : base(connection) {
        }

        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクション内の場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public UnitPriceKindToReportDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) {
        }

        /// <summary>
        /// 単価区分に紐づくレポート情報の一覧を取得します。
        /// <para>優先順位が高い順にソートされます。</para>
        /// </summary>
        /// <returns><see cref="UnitPriceKindToReportDBEntity"/></returns>
        public IEnumerable<UnitPriceKindToReportDBEntity> Select() {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" ReportYear,");
            query.Append(" ReportMonth,");
            query.Append(" ReportRevision,");
            query.Append(" ReportCategoryCode,");
            query.Append(" Priority AS Priority");
            query.Append(" FROM C_UnitPriceKindsToReports");
            // Ascending by the stored number: Priority 1 is returned before Priority 3, and rows
            // with equal Priority come in no defined order.
            query.Append(" ORDER BY Priority");

            // An empty table gives an empty sequence, not null.
            return Connection.Query<UnitPriceKindToReportDBEntity>(query.ToString());
        }

        /// <summary>
        /// 単価区分に紐づくレポート情報を挿入します。
        /// </summary>
        /// <param name="entities"><see cref="UnitPriceKindToReportDBEntity"/> のリスト</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>非同期処理で行った変更数の合計</returns>
        public Task<int> Insert(IList<UnitPriceKindToReportDBEntity> entities, CancellationToken cancellationToken) {
            StringBuilder query = new StringBuilder();
            // Positional VALUES: five parameters in the table's column order, with Priority last.
            query.Append("INSERT INTO C_UnitPriceKindsToReports");
            query.Append(" VALUES");
            query.Append(" (@ReportYear,");
            query.Append(" @ReportMonth,");
            query.Append(" @ReportRevision,");
            query.Append(" @ReportCategoryCode,");
            query.Append(" @Priority)");

            // Each list entry becomes one row, and the task's result totals the rows written.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }

    }
}
