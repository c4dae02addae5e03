/*
 * Joins expense-kind aggregate master rows to the unit-price link table across two separate
 * database files. Each SelectList attaches both files to the open connection as EKA and BUP, runs
 * a join on unqualified table names, then detaches both before returning. Attach and detach must
 * pair up on every call, because SQLite rejects attaching a second database under a name already
 * in use. The two overloads differ only in an extra filter on the link's default setting.
 */
namespace Privizo.SQLite.Dao
{
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;
    using Dapper;
    using Privizo.SQLite.DBEntities;
    using Privizo.SQLite.Dao.Bases;

    /// <summary>
    /// 単価表と経費区分集計のジョイン条件データアクセスインタフェースクラス。
    /// </summary>
    public class BasicUnitPriceToExpenseKindAggregateJoinedDao : BaseDao
    {
        /// <summary>
        /// <see cref="BasicUnitPriceToExpenseKindAggregateJoinedDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        public BasicUnitPriceToExpenseKindAggregateJoinedDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 単価表と経費区分集計のジョイン条件テーブルと経費区分集計テーブルからデータリストを抽出します。
        /// </summary>
        /// <param name="expenseKindAggregateFilePath">経費区分集計テーブルファイルパス。</param>
        /// <param name="basicUnitPriceDBFile">単価表DBファイルパス。</param>
        /// <param name="basicUnitPriceCode">単価表コード。</param>
        /// <returns>エンティティリスト。</returns>
        public IEnumerable<ExpenseKindAggregateDBEntity> SelectList(string expenseKindAggregateFilePath, string basicUnitPriceDBFile, string basicUnitPriceCode)
        {
            // Attaching must come first, because the tables in the join below may exist only in
            // the attached files.
            this.AttachDatabase(expenseKindAggregateFilePath, basicUnitPriceDBFile);

            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sql.Append(" MEKA.ExpenseKindAggregateName AS ExpenseKindAggregateName,");
            sql.Append(" MEKA.Remarks AS Remarks,");
            sql.Append(" MEKA.DisplayOrder AS DisplayOrder");
            // Table names carry no schema prefix, so SQLite looks them up in the main database
            // first and then in the attached ones in attach order. A same-named table in the main
            // file is used ahead of the attached one.
            sql.Append(" FROM M_ExpenseKindAggregates MEKA");
            sql.Append(" INNER JOIN C_BasicUnitPricesToExpenseKindAggregates CBUPTEKA");
            sql.Append(" ON MEKA.ExpenseKindAggregateCode = CBUPTEKA.ExpenseKindAggregateCode");
            // INNER JOIN drops master rows that have no link for this code, and results follow the
            // master's DisplayOrder.
            sql.Append(" WHERE CBUPTEKA.BasicUnitPriceCode = @BasicUnitPriceCode");
            sql.Append(" ORDER BY MEKA.DisplayOrder");

            var param = new
            {
                BasicUnitPriceCode = basicUnitPriceCode
            };

            // Dapper's Query buffers rows by default, so all results are already in memory when
            // the detach below removes the tables.
            IEnumerable<ExpenseKindAggregateDBEntity> entities;
            try
            {
                entities = this.Connection.Query<ExpenseKindAggregateDBEntity>(sql.ToString(), param);
            }
            finally
            {
                this.DetachDatabase();
            }

            return entities;
        }

        /// <summary>
        /// 単価表と経費区分集計のジョイン条件テーブルと経費区分集計テーブルからデータリストを抽出します。
        /// </summary>
        /// <param name="expenseKindAggregateFilePath">経費区分集計テーブルファイルパス。</param>
        /// <param name="basicUnitPriceDBFile">単価表DBファイルパス。</param>
        /// <param name="basicUnitPriceCode">単価表コード。</param>
        /// <param name="defaultSetting">単価表と経費区分集計のジョイン条件テーブルのデフォルト設定値。</param>
        /// <returns>エンティティリスト。</returns>
        public IEnumerable<ExpenseKindAggregateDBEntity> SelectList(string expenseKindAggregateFilePath, string basicUnitPriceDBFile, string basicUnitPriceCode, long defaultSetting)
        {
            this.AttachDatabase(expenseKindAggregateFilePath, basicUnitPriceDBFile);

            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sql.Append(" MEKA.ExpenseKindAggregateName AS ExpenseKindAggregateName,");
            sql.Append(" MEKA.Remarks AS Remarks,");
            sql.Append(" MEKA.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_ExpenseKindAggregates MEKA");
            sql.Append(" INNER JOIN C_BasicUnitPricesToExpenseKindAggregates CBUPTEKA");
            sql.Append(" ON MEKA.ExpenseKindAggregateCode = CBUPTEKA.ExpenseKindAggregateCode");
            sql.Append(" WHERE CBUPTEKA.BasicUnitPriceCode = @BasicUnitPriceCode");
            // Only links whose DefaultSetting equals the given number are kept; for example,
            // passing 1 returns just the aggregates whose link row stores 1.
            sql.Append(" AND CBUPTEKA.DefaultSetting = @DefaultSetting");
            sql.Append(" ORDER BY MEKA.DisplayOrder");

            var param = new
            {
                BasicUnitPriceCode = basicUnitPriceCode,
                DefaultSetting = defaultSetting
            };

            IEnumerable<ExpenseKindAggregateDBEntity> entities;
            try
            {
                entities = this.Connection.Query<ExpenseKindAggregateDBEntity>(sql.ToString(), param);
            }
            finally
            {
                this.DetachDatabase();
            }

            return entities;
        }

        /// <summary>
        /// 経費区分集計テーブルのデータベースをアタッチします。
        /// </summary>
        /// <param name="expenseKindAggregateFilePath">経費区分集計テーブルファイルパス。</param>
        /// <param name="basicUnitPriceDBFile">単価表DBファイルパス。</param>
        private void AttachDatabase(string expenseKindAggregateFilePath, string basicUnitPriceDBFile)
        {
            var sql = new StringBuilder();
            // Both ATTACH statements run in one Execute call, and the file paths go in as bound
            // parameters rather than text spliced into the SQL.
            sql.Append("ATTACH DATABASE @ExpenseKindAggregateFilePath AS EKA;");
            sql.Append("ATTACH DATABASE @BasicUnitPriceDBFile AS BUP;");

            // A null path is replaced by an empty string, so both parameters are always bound with
            // a text value.
            var param = new
            {
                ExpenseKindAggregateFilePath = expenseKindAggregateFilePath ?? string.Empty,
                BasicUnitPriceDBFile = basicUnitPriceDBFile ?? string.Empty
            };

            this.Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// データベースをデタッチします。
        /// </summary>
        private void DetachDatabase()
        {
            var sql = new StringBuilder();
            // Detaching uses the same aliases as the attach and runs only after the query has
            // finished reading, since SQLite will not detach a database that a running statement
            // still uses.
            sql.Append("DETACH EKA;");
            sql.Append("DETACH BUP;");

            this.Connection.Execute(sql.ToString());
        }
    }
}
