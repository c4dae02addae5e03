/*
 * Imports a CSV of expense-kind aggregate codes and default settings into
 * C_DetailsToExpenseKindAggregates for one year, month and revision. Every statement carries the
 * transaction passed to the constructor, so the inserted and deleted rows commit or roll back with
 * the caller's transaction. The public methods store their arguments in private properties, which
 * the parameterless private helpers then read; the instance keeps the last values between calls.
 * LoadDataLocalInFile calls the inherited SetCharacterSetDatabase, creates a temporary table,
 * bulk-loads the file into it, copies the rows on with the key columns added, and drops the table
 * in a finally block.
 */
namespace Privizo.MariaDB.Dao
{
    using Bases;
    using Dapper;
    using MySql.Data.MySqlClient;
    using System.Text;

    /// <summary>
    /// 内訳距離2次情報（経費項目属性）読込Daoクラスです。
    /// </summary>
    public sealed class LoadDetailToExpenseKindAggregateDao : LoadBaseDao
    {
        /// <summary>
        /// CSVファイルパスを取得または設定します。
        /// </summary>
        private string CSVFilePath { get; set; }
        /// <summary>
        /// 経費項目集計対象年度を取得または設定します。
        /// </summary>
        private string ExpenseKindAggregateYear { get; set; }
        /// <summary>
        /// 経費項目集計対象月を取得または設定します。
        /// </summary>
        private string ExpenseKindAggregateMonth { get; set; }
        /// <summary>
        /// 改訂版数を取得または設定します。
        /// </summary>
        private short ExpenseKindAggregateRevision { get; set; }

        /// <summary>
        /// <see cref="LoadDetailToExpenseKindAggregateDao"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">コネクション</param>
        public LoadDetailToExpenseKindAggregateDao(MySqlConnection connection, MySqlTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// 内訳距離2次情報（経費項目属性）読み込み用CSVファイルをデータベースに登録します。
        /// </summary>
        /// <param name="csvFilePath">取込元ファイルのパス</param>
        /// <param name="expenseKindAggregateYear">経費項目集計対象年度</param>
        /// <param name="expenseKindAggregateMonth">経費項目集計対象月</param>
        /// <param name="expenseKindAggregateRevision">改訂版数</param>
        public void LoadDataLocalInFile(string csvFilePath, string expenseKindAggregateYear, string expenseKindAggregateMonth, short expenseKindAggregateRevision)
        {
            // These must be set before the helpers run, because the private LoadDataLocalInFile()
            // and Insert() read these properties instead of taking arguments.
            CSVFilePath = csvFilePath;
            ExpenseKindAggregateYear = expenseKindAggregateYear;
            ExpenseKindAggregateMonth = expenseKindAggregateMonth;
            ExpenseKindAggregateRevision = expenseKindAggregateRevision;

            //文字セットをsjisに設定
            SetCharacterSetDatabase();

            // 一時テーブルを作成
            CreateTemporaryTable();

            // The finally removes the temporary table whether or not the load and insert succeed,
            // so a later CREATE of the same name on this connection does not fail. Earlier rows
            // for the same key are not deleted here.
            try
            {
                // CSVファイルの内容を反映
                LoadDataLocalInFile();

                // 本テーブルに登録
                Insert();
            }
            finally
            {
                // 一時テーブルを削除
                DropTemporaryTable();
            }
        }

        /// <summary>
        /// 指定された条件に基づいてデータを削除します。
        /// </summary>
        /// <param name="expenseKindAggregateYear">経費項目集計対象年度</param>
        /// <param name="expenseKindAggregateMonth">経費項目集計対象月</param>
        /// <param name="expenseKindAggregateRevision">改訂版数</param>
        public void Delete(string expenseKindAggregateYear, string expenseKindAggregateMonth, short expenseKindAggregateRevision)
        {
            // Only the key properties change. CSVFilePath is left from any earlier load and is not
            // used by Delete().
            ExpenseKindAggregateYear = expenseKindAggregateYear;
            ExpenseKindAggregateMonth = expenseKindAggregateMonth;
            ExpenseKindAggregateRevision = expenseKindAggregateRevision;

            Delete();
        }

        /// <summary>
        /// 一時テーブルを作成します。
        /// </summary>
        private int CreateTemporaryTable()
        {
            // Two columns, code then setting, is the field order each record in the file must
            // follow.
            var query = new StringBuilder();

            query.Append("CREATE TEMPORARY TABLE W_DetailsToExpenseKindAggregates");
            query.Append(" (ExpenseKindAggregateCode VARCHAR(16),");
            query.Append(" DefaultSetting TINYINT)");

            // transaction is passed by name because this statement has no parameter object to fill
            // Dapper's second argument.
            return Connection.Execute(query.ToString(), transaction: Transaction);
        }

        /// <summary>
        /// CSVファイルの内容を反映します。
        /// </summary>
        private int LoadDataLocalInFile()
        {
            var query = new StringBuilder();
            // The stored path is bound as a parameter. Fields are split on commas with optional
            // double quotes, and each record must end in CR LF. No header is skipped, so a header
            // line would become a data row.
            var parameters = new { CSVFilePath = CSVFilePath };

            query.Append("LOAD DATA LOCAL INFILE @CSVFilePath");
            query.Append(" INTO TABLE W_DetailsToExpenseKindAggregates");
            query.Append(" FIELDS TERMINATED BY \",\" ENCLOSED BY '\"'");
            query.Append(" LINES TERMINATED BY \"\\r\\n\"");

            return Connection.Execute(query.ToString(), parameters, Transaction);
        }

        /// <summary>
        /// 本テーブルデータを削除します。
        /// </summary>
        private int Delete()
        {
            var query = new StringBuilder();
            // Rows are deleted only where year, month and revision all equal the stored values. No
            // match deletes nothing.
            var parameters = new
            {
                ExpenseKindAggregateYear = ExpenseKindAggregateYear,
                ExpenseKindAggregateMonth = ExpenseKindAggregateMonth,
                ExpenseKindAggregateRevision = ExpenseKindAggregateRevision
            };

            query.Append("DELETE FROM C_DetailsToExpenseKindAggregates");
            query.Append(" WHERE ExpenseKindAggregateRevision = @ExpenseKindAggregateRevision");
            query.Append(" AND ExpenseKindAggregateMonth = @ExpenseKindAggregateMonth");
            query.Append(" AND ExpenseKindAggregateYear = @ExpenseKindAggregateYear");

            return Connection.Execute(query.ToString(), parameters, Transaction);
        }

        /// <summary>
        /// 本テーブルに登録します。
        /// </summary>
        private int Insert()
        {
            var query = new StringBuilder();
            var parameters = new
            {
                ExpenseKindAggregateYear = ExpenseKindAggregateYear,
                ExpenseKindAggregateMonth = ExpenseKindAggregateMonth,
                ExpenseKindAggregateRevision = ExpenseKindAggregateRevision
            };

            // There is no column list, so the SELECT's three key values and two loaded fields go
            // in by position and must follow the table's column order.
            query.Append("INSERT INTO C_DetailsToExpenseKindAggregates");
            query.Append(" (SELECT");
            query.Append(" @ExpenseKindAggregateYear AS ExpenseKindAggregateYear,");
            query.Append(" @ExpenseKindAggregateMonth AS ExpenseKindAggregateMonth,");
            query.Append(" @ExpenseKindAggregateRevision AS ExpenseKindAggregateRevision,");
            query.Append(" WDTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            query.Append(" WDTEKA.DefaultSetting AS DefaultSetting");
            query.Append(" FROM W_DetailsToExpenseKindAggregates WDTEKA)");

            return Connection.Execute(query.ToString(), parameters, Transaction);
        }

        /// <summary>
        /// 一時テーブルを削除します。
        /// </summary>
        private int DropTemporaryTable()
        {
            // Runs from the finally block. The table would otherwise remain on the session until
            // the session closes.
            var query = new StringBuilder();

            query.Append("DROP TEMPORARY TABLE W_DetailsToExpenseKindAggregates");

            return Connection.Execute(query.ToString(), transaction: Transaction);
        }
    }
}
