/*
 * Bulk-loads a CSV of links between construction packages and expense-kind aggregates into a
 * temporary staging table, then copies the rows into
 * C_ConstructionPackagesToExpenseKindAggregates. The five key values passed to the public method
 * are prefixed to every copied row. A separate public Delete removes all rows for one such key.
 * Both public methods store their arguments in private properties and then call parameterless
 * private overloads. Those overloads read the properties when building the Dapper parameter
 * objects for their single SQL statements, all on the one connection and transaction. Loading
 * always runs in this order: create the staging table, fill it from the file, insert-select, then
 * drop it even on failure.
 */
using Privizo.MariaDB.Dao.Bases;
using MySql.Data.MySqlClient;
using Dapper;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public sealed class LoadConstructionPackageToExpenseKindAggregateDao : LoadBaseDao
    {
        /// <summary>
        /// These properties are shared between each public entry point and its private SQL steps.
        /// Each call replaces them, and Delete leaves CSVFilePath holding whatever the last load
        /// set.
        /// </summary>
        private string CSVFilePath { get; set; }
        private string ConstructionPackageYear { get; set; }
        private string ConstructionPackageMonth { get; set; }
        private short ConstructionPackageRevision { get; set; }
        private string ConstructionPackageOrdererCategoryCode { get; set; }
        private string ConstructionPackageStandardCategoryCode { get; set; }

        public LoadConstructionPackageToExpenseKindAggregateDao(MySqlConnection connection, MySqlTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// This overload takes the file path plus the five-part key. It does not clear existing
        /// rows for that key, so a caller replacing a package's data runs Delete first.
        /// </summary>
        public void LoadDataLocalInFile(
            string csvFilePath
            , string constructionPackageYear
            , string constructionPackageMonth
            , short constructionPackageRevision
            , string constructionPackageOrdererCategoryCode
            , string constructionPackageStandardCategoryCode)
        {
            CSVFilePath = csvFilePath;
            ConstructionPackageYear = constructionPackageYear;
            ConstructionPackageMonth = constructionPackageMonth;
            ConstructionPackageRevision = constructionPackageRevision;
            ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode;
            ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode;

            // This comes before the staging table is created. A failure here or in
            // CreateTemporaryTable escapes before the try, so no drop is attempted.
            SetCharacterSetDatabase();
            CreateTemporaryTable();
            try
            {
                LoadDataLocalInFile();
                Insert();
            }
            finally
            {
                // The finally frees the session-scoped table name so that later loads on this
                // connection can create it again, whether the load or the insert succeeded or
                // threw.
                DropTemporaryTable();
            }
        }

        public void Delete(
            string constructionPackageYear
            , string constructionPackageMonth
            , short constructionPackageRevision
            , string constructionPackageOrdererCategoryCode
            , string constructionPackageStandardCategoryCode)
        {
            ConstructionPackageYear = constructionPackageYear;
            ConstructionPackageMonth = constructionPackageMonth;
            ConstructionPackageRevision = constructionPackageRevision;
            ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode;
            ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode;
            // This binds to the private Delete(), which takes its key from the properties just
            // assigned.
            Delete();
        }

        /// <summary>
        /// The staging table has three columns, with no DefaultSettingValue. LOAD DATA fills them
        /// from each CSV line's fields in this order.
        /// </summary>
        private int CreateTemporaryTable()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("CREATE TEMPORARY TABLE W_ConstructionPackagesToExpenseKindAggregates");
            sb.Append(" (ConstructionPackageCode VARCHAR(16),");
            sb.Append(" ExpenseKindAggregateCode VARCHAR(16),");
            sb.Append(" DefaultSetting TINYINT)");
            string query = sb.ToString();
            return Connection.Execute(query, transaction: Transaction);
        }

        private int LoadDataLocalInFile()
        {
            StringBuilder sb = new StringBuilder();
            // The client sends the file at CSVFilePath to the server. It is split into
            // comma-separated fields, optionally enclosed in double quotes, and into lines ending
            // in CR LF. No lines are skipped, so a header line would also be staged.
            sb.Append("LOAD DATA LOCAL INFILE @CSVFilePath");
            sb.Append(" INTO TABLE W_ConstructionPackagesToExpenseKindAggregates");
            sb.Append(" FIELDS TERMINATED BY \",\" ENCLOSED BY '\"'");
            sb.Append(" LINES TERMINATED BY \"\\r\\n\"");
            string query = sb.ToString();
            var param = new
            {
                CSVFilePath
            };
            return Connection.Execute(query, param, Transaction);
        }

        private int Delete()
        {
            // Only rows matching all five key columns are deleted. Zero matches is not an error,
            // and Execute simply returns 0.
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM C_ConstructionPackagesToExpenseKindAggregates");
            sb.Append(" WHERE ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sb.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sb.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sb.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sb.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");
            string query = sb.ToString();
            var param = new
            {
                ConstructionPackageYear
                , ConstructionPackageMonth
                , ConstructionPackageRevision
                , ConstructionPackageOrdererCategoryCode
                , ConstructionPackageStandardCategoryCode
            };
            return Connection.Execute(query, param, Transaction);
        }

        private int Insert()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO C_ConstructionPackagesToExpenseKindAggregates");
            // Without a target column list, the eight selected values must follow the column order
            // of C_ConstructionPackagesToExpenseKindAggregates. For example, two staged rows
            // produce two inserted rows, each carrying the same year, month, revision and both
            // category codes, followed by its own code and DefaultSetting.
            sb.Append(" (SELECT");
            sb.Append(" @ConstructionPackageYear AS ConstructionPackageYear,");
            sb.Append(" @ConstructionPackageMonth AS ConstructionPackageMonth,");
            sb.Append(" @ConstructionPackageRevision AS ConstructionPackageRevision,");
            sb.Append(" @ConstructionPackageOrdererCategoryCode AS ConstructionPackageOrdererCategoryCode,");
            sb.Append(" @ConstructionPackageStandardCategoryCode AS ConstructionPackageStandardCategoryCode,");
            sb.Append(" WCPTEKA.ConstructionPackageCode AS ConstructionPackageCode,");
            sb.Append(" WCPTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sb.Append(" WCPTEKA.DefaultSetting AS DefaultSetting");
            sb.Append(" FROM W_ConstructionPackagesToExpenseKindAggregates WCPTEKA)");
            string query = sb.ToString();
            var param = new
            {
                ConstructionPackageYear
                , ConstructionPackageMonth
                , ConstructionPackageRevision
                , ConstructionPackageOrdererCategoryCode
                , ConstructionPackageStandardCategoryCode
            };
            return Connection.Execute(query, param, Transaction);
        }

        private int DropTemporaryTable()
        {
            StringBuilder sb = new StringBuilder();
            // The row count from this DROP, like the counts from the other steps, is returned but
            // unused by the public methods.
            sb.Append("DROP TEMPORARY TABLE W_ConstructionPackagesToExpenseKindAggregates");
            string query = sb.ToString();
            return Connection.Execute(query, transaction: Transaction);
        }
    }
}
