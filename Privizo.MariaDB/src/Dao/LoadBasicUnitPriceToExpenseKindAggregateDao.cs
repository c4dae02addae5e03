/*
 * Loads a CSV that links basic unit price codes to expense kind aggregate codes into
 * C_BasicUnitPricesToExpenseKindAggregates for one year, month, revision and category key, and
 * deletes one key's rows. LoadDataLocalInFile reads the file into a session temporary table,
 * copies every row into the target table with the key added, and drops the temporary table even if
 * the load or copy fails. The public methods first store their arguments in private properties.
 * The private SQL methods then read those properties as Dapper parameters, so they must be set
 * before each private call. Every statement passes the given transaction.
 */
using Privizo.MariaDB.Dao.Bases;
using MySql.Data.MySqlClient;
using Dapper;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public sealed class LoadBasicUnitPriceToExpenseKindAggregateDao : LoadBaseDao
    {
        /// <summary>
        /// Set by the public methods and read by the private ones. Delete sets only the four key
        /// properties and leaves CSVFilePath as it was.
        /// </summary>
        private string CSVFilePath { get; set; }
        private string BasicUnitPriceYear { get; set; }
        private string BasicUnitPriceMonth { get; set; }
        private short BasicUnitPriceRevision { get; set; }
        private string BasicUnitPriceCategoryCode { get; set; }

        public LoadBasicUnitPriceToExpenseKindAggregateDao(MySqlConnection connection, MySqlTransaction transaction) : base(connection, transaction)
        {
        }

        public void LoadDataLocalInFile(
            string csvFilePath
            , string basicUnitPriceYear
            , string basicUnitPriceMonth
            , short basicUnitPriceRevision
            , string basicUnitPriceCategoryCode)
        {
            CSVFilePath = csvFilePath;
            BasicUnitPriceYear = basicUnitPriceYear;
            BasicUnitPriceMonth = basicUnitPriceMonth;
            BasicUnitPriceRevision = basicUnitPriceRevision;
            BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;

            SetCharacterSetDatabase();
            // The table is created outside the try, so a failed creation leaves nothing to drop.
            // Once it exists, finally drops it, which lets the same connection load again. A
            // second CREATE TEMPORARY TABLE of the same name would fail while the first still
            // exists.
            CreateTemporaryTable();
            try
            {
                LoadDataLocalInFile();
                Insert();
            }
            finally
            {
                DropTemporaryTable();
            }
        }

        public void Delete(
            string basicUnitPriceYear
            , string basicUnitPriceMonth
            , short basicUnitPriceRevision
            , string basicUnitPriceCategoryCode)
        {
            BasicUnitPriceYear = basicUnitPriceYear;
            BasicUnitPriceMonth = basicUnitPriceMonth;
            BasicUnitPriceRevision = basicUnitPriceRevision;
            BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;
            Delete();
        }

        /// <summary>
        /// Three columns that take the file's three fields in order. A temporary table is visible
        /// only to this connection's session.
        /// </summary>
        private int CreateTemporaryTable()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("CREATE TEMPORARY TABLE W_BasicUnitPricesToExpenseKindAggregates");
            sb.Append(" (BasicUnitPriceCode VARCHAR(16),");
            sb.Append(" ExpenseKindAggregateCode VARCHAR(16),");
            sb.Append(" DefaultSetting TINYINT)");
            string query = sb.ToString();
            return Connection.Execute(query, transaction: Transaction);
        }

        private int LoadDataLocalInFile()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("LOAD DATA LOCAL INFILE @CSVFilePath");
            sb.Append(" INTO TABLE W_BasicUnitPricesToExpenseKindAggregates");
            sb.Append(" FIELDS TERMINATED BY \",\" ENCLOSED BY '\"'");
            sb.Append(" LINES TERMINATED BY \"\\r\\n\"");
            string query = sb.ToString();
            var param = new
            {
                CSVFilePath
            };
            return Connection.Execute(query, param, Transaction);
        }

        /// <summary>
        /// Removes every row whose four key parts all match. Rows of other revisions or months of
        /// the same category stay.
        /// </summary>
        private int Delete()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM C_BasicUnitPricesToExpenseKindAggregates");
            sb.Append(" WHERE BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            sb.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sb.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sb.Append(" AND BasicUnitPriceYear = @BasicUnitPriceYear");
            string query = sb.ToString();
            var param = new
            {
                BasicUnitPriceYear
                , BasicUnitPriceMonth
                , BasicUnitPriceRevision
                , BasicUnitPriceCategoryCode
            };
            return Connection.Execute(query, param, Transaction);
        }

        /// <summary>
        /// The parenthesised SELECT names no target columns, so its seven expressions must follow
        /// the target table's column order. The four key parameters are constants repeated on every
        /// row: a three-row file gives three inserted rows sharing one key.
        /// </summary>
        private int Insert()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO C_BasicUnitPricesToExpenseKindAggregates");
            sb.Append(" (SELECT");
            sb.Append(" @BasicUnitPriceYear AS BasicUnitPriceYear,");
            sb.Append(" @BasicUnitPriceMonth AS BasicUnitPriceMonth,");
            sb.Append(" @BasicUnitPriceRevision AS BasicUnitPriceRevision,");
            sb.Append(" @BasicUnitPriceCategoryCode AS BasicUnitPriceCategoryCode,");
            sb.Append(" WBUPTEKA.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sb.Append(" WBUPTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sb.Append(" WBUPTEKA.DefaultSetting AS DefaultSetting");
            sb.Append(" FROM W_BasicUnitPricesToExpenseKindAggregates WBUPTEKA)");
            string query = sb.ToString();
            var param = new
            {
                BasicUnitPriceYear
                , BasicUnitPriceMonth
                , BasicUnitPriceRevision
                , BasicUnitPriceCategoryCode
            };
            return Connection.Execute(query, param, Transaction);
        }

        /// <summary>
        /// Runs from the finally block, so a failure here replaces any exception raised by the load
        /// or the insert.
        /// </summary>
        private int DropTemporaryTable()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DROP TEMPORARY TABLE W_BasicUnitPricesToExpenseKindAggregates");
            string query = sb.ToString();
            return Connection.Execute(query, transaction: Transaction);
        }
    }
}
