/*
 * Lists the expense kind aggregates linked to one construction package. It joins the aggregate
 * master with the package link table while two more database files are attached to the same
 * connection. Each SelectList overload runs in three steps: AttachDatabase attaches the aggregate
 * file as EKA and the package file as CP, the join query runs, and DetachDatabase removes both
 * aliases. The second overload also filters the links by DefaultSetting. Only a constructor
 * without a transaction exists, so these reads never pass a transaction object.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;

    public class ConstructionPackageToExpenseKindAggregateJoinedDao : BaseDao
    {
        public ConstructionPackageToExpenseKindAggregateJoinedDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        //------------
        // Select
        //------------

        /// <summary>
        /// 工事種別集計リストを取得する。
        /// </summary>
        /// <param name="expenseKindAggregateFilePath">工事種別集計リストファイルパス</param>
        /// <param name="constructionPackageDBFile">施工パッケージDBファイル</param>
        /// <param name="constructionPackageCode">施工パッケージコード</param>
        /// <returns>工事種別集計リスト</returns>
        public IEnumerable<ExpenseKindAggregateDBEntity> SelectList(string expenseKindAggregateFilePath, string constructionPackageDBFile, string constructionPackageCode)
        {
            // Attaching first lets the unqualified table names below resolve in the attached
            // files. SQLite looks up an unqualified table in the temp and main databases first,
            // then in attached databases in the order they were attached.
            AttachDatabase(expenseKindAggregateFilePath, constructionPackageDBFile);

            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sql.Append(" MEKA.ExpenseKindAggregateName AS ExpenseKindAggregateName,");
            sql.Append(" MEKA.Remarks AS Remarks,");
            sql.Append(" MEKA.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_ExpenseKindAggregates MEKA");
            sql.Append(" INNER JOIN C_ConstructionPackagesToExpenseKindAggregates CCPTEKA");
            sql.Append(" ON MEKA.ExpenseKindAggregateCode = CCPTEKA.ExpenseKindAggregateCode");
            sql.Append(" WHERE CCPTEKA.ConstructionPackageCode = @ConstructionPackageCode");
            // Rows come back sorted by the aggregate's DisplayOrder. The inner join drops links
            // that have no matching aggregate row, and an unknown package code yields an empty
            // list.
            sql.Append(" ORDER BY MEKA.DisplayOrder");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode
            };

            // Dapper's Query buffers all rows by default, so the result is fully read before the
            // databases are detached below.
            try
            {
                return Connection.Query<ExpenseKindAggregateDBEntity>(sql.ToString(), param);
            }
            finally
            {
                // Detach runs whether or not Query throws, so both aliases are removed from the
                // connection and a later AttachDatabase with the same names can succeed.
                DetachDatabase();
            }
        }

        /// <summary>
        /// 工事種別集計リストを取得する。
        /// </summary>
        /// <param name="expenseKindAggregateFilePath">工事種別集計リストファイルパス</param>
        /// <param name="constructionPackageDBFile">施工パッケージDBファイル</param>
        /// <param name="constructionPackageCode">施工パッケージコード</param>
        /// <param name="defaultSetting">既定設定</param>
        /// <returns>工事種別集計リスト</returns>
        public IEnumerable<ExpenseKindAggregateDBEntity> SelectList(string expenseKindAggregateFilePath, string constructionPackageDBFile, string constructionPackageCode, long defaultSetting)
        {
            AttachDatabase(expenseKindAggregateFilePath, constructionPackageDBFile);

            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sql.Append(" MEKA.ExpenseKindAggregateName AS ExpenseKindAggregateName,");
            sql.Append(" MEKA.Remarks AS Remarks,");
            sql.Append(" MEKA.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_ExpenseKindAggregates MEKA");
            sql.Append(" INNER JOIN C_ConstructionPackagesToExpenseKindAggregates CCPTEKA");
            sql.Append(" ON MEKA.ExpenseKindAggregateCode = CCPTEKA.ExpenseKindAggregateCode");
            sql.Append(" WHERE CCPTEKA.ConstructionPackageCode = @ConstructionPackageCode");
            // DefaultSetting is compared as a long; for example, 1 keeps only links stored with
            // DefaultSetting 1.
            sql.Append(" AND CCPTEKA.DefaultSetting = @DefaultSetting");
            sql.Append(" ORDER BY MEKA.DisplayOrder");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode,
                DefaultSetting = defaultSetting
            };

            try
            {
                return Connection.Query<ExpenseKindAggregateDBEntity>(sql.ToString(), param);
            }
            finally
            {
                DetachDatabase();
            }
        }

        /// <summary>
        /// データベースをアタッチする
        /// </summary>
        /// <param name="expenseKindAggregateFilePath">工事種別集計ファイルパス</param>
        /// <param name="constructionPackageDBFile">施工パッケージファイルパス</param>
        private void AttachDatabase(string expenseKindAggregateFilePath, string constructionPackageDBFile)
        {
            var sql = new StringBuilder();

            // Both ATTACH statements run as one command, with the file paths bound as parameters.
            // The aliases EKA and CP are the names DetachDatabase removes, and an alias that is
            // already attached makes ATTACH fail.
            sql.Append("ATTACH DATABASE @ExpenseKindAggregateFilePath AS EKA;");
            sql.Append("ATTACH DATABASE @ConstructionPackageDBFile AS CP;");

            var param = new
            {
                ExpenseKindAggregateFilePath = expenseKindAggregateFilePath,
                ConstructionPackageDBFile = constructionPackageDBFile
            };

            SqlMapper.Execute(Connection, sql.ToString(), param);
        }

        /// <summary>
        /// データベースをデタッチする
        /// </summary>
        private void DetachDatabase()
        {
            var sql = new StringBuilder();

            // Both aliases are removed in one command, so the connection is left with only the
            // databases it had before AttachDatabase.
            sql.Append("DETACH EKA;");
            sql.Append("DETACH CP;");

            SqlMapper.Execute(Connection, sql.ToString());
        }
    }
}
