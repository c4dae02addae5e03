/*
 * Stores the site closing correction reference that unit price kinds use, in
 * C_UnitPriceKindsToSiteClosingCorrections. The reference is a year, month, revision and orderer
 * category code. Unlike the other single-row readers here, Select does not require exactly one
 * row: it returns the first row read, or null when the table is empty. Insert writes one row
 * through the constructor's Transaction.
 */
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Dapper;

using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;

namespace Privizo.SQLite.Dao {
    public sealed class UnitPriceKindToSiteClosingCorrectionDao : BaseDao {
        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクションを伴わない場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        public UnitPriceKindToSiteClosingCorrectionDao(SQLiteConnection connection) : base(connection) {
        }

        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクション内の場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public UnitPriceKindToSiteClosingCorrectionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) {
        }

        /// <summary>
        /// 単価区分に紐づく現場補正情報を取得します。
        /// <para>情報が無い場合は <c>null</c> を返却する。</para>
        /// </summary>
        /// <returns><see cref="UnitPriceKindToSiteClosingCorrectionDBEntity"/></returns>
        public UnitPriceKindToSiteClosingCorrectionDBEntity Select() {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" SiteClosingCorrectionYear,");
            query.Append(" SiteClosingCorrectionMonth,");
            query.Append(" SiteClosingCorrectionRevision,");
            query.Append(" SiteClosingCorrectionOrdererCategoryCode");
            // There is no WHERE or ORDER BY clause, so when several rows exist, which one comes
            // first depends on SQLite's row order.
            query.Append(" FROM C_UnitPriceKindsToSiteClosingCorrections");
            // QueryFirstOrDefault takes only the first row. An empty table yields null, and extra
            // rows are ignored rather than turning the result into null.
            return Connection.QueryFirstOrDefault<UnitPriceKindToSiteClosingCorrectionDBEntity>(query.ToString());
        }

        /// <summary>
        /// 単価区分に紐づく現場補正情報を挿入します。
        /// </summary>
        /// <param name="entity"><see cref="UnitPriceKindToSiteClosingCorrectionDBEntity"/></param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>非同期処理で行った変更数の合計</returns>
        public Task<int> Insert(UnitPriceKindToSiteClosingCorrectionDBEntity entity, CancellationToken cancellationToken) {
            StringBuilder query = new StringBuilder();
            // Values go into the table's four columns by position, so this order must match the
            // table definition.
            query.Append("INSERT INTO C_UnitPriceKindsToSiteClosingCorrections ");
            query.Append(" VALUES ( ");
            query.Append(" @SiteClosingCorrectionYear,");
            query.Append(" @SiteClosingCorrectionMonth,");
            query.Append(" @SiteClosingCorrectionRevision,");
            query.Append(" @SiteClosingCorrectionOrdererCategoryCode)");
            
            // The task's result is the affected-row count, 1 when the row is written.
            return Connection.ExecuteAsync(query.ToString(), entity, Transaction, cancellationToken);
        }
    }
}
