/*
 * Bulk loads links between basic unit price codes and correction codes for one year, month,
 * revision and category from a CSV file. The public LoadDataLocalInFile first stores its arguments
 * in private properties. The private steps then run in order: set the character set, create a
 * session temporary table, load the file into it, copy its rows into
 * C_BasicUnitPricesToCorrections with the four key values added, and drop the table. Delete stores
 * the key the same way before removing rows, and every statement runs on the connection and
 * transaction given to the constructor.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public sealed class LoadBasicUnitPriceToCorrectionDao : LoadBaseDao
    {
        #region Properties
        /// <summary>
        /// These properties hold the arguments of the latest public call so the private steps,
        /// which take no parameters, can read them. Each public method sets the properties its
        /// steps need before running them.
        /// </summary>
        private string CSVFilePath { get; set; }

        private string BasicUnitPriceYear { get; set; }

        private string BasicUnitPriceMonth { get; set; }

        private short BasicUnitPriceRevision { get; set; }

        private string BasicUnitPriceCategoryCode { get; set; }
        #endregion

        public LoadBasicUnitPriceToCorrectionDao(MySqlConnection connection, MySqlTransaction transaction)
            : base(connection, transaction)
        {
        }

        public void LoadDataLocalInFile(
            string csvFilePath,
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode)
        {
            CSVFilePath = csvFilePath;
            BasicUnitPriceYear = basicUnitPriceYear;
            BasicUnitPriceMonth = basicUnitPriceMonth;
            BasicUnitPriceRevision = basicUnitPriceRevision;
            BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;

            SetCharacterSetDatabase();
            // Creation happens outside the try block, so no drop is attempted if creation fails.
            // Once the table exists, the finally block drops it even when the load or insert
            // throws, so a later call on the same session can create it again.
            CreateTemporaryTable();
            try
            {
                LoadDataLocalInFile();
                // Only adds rows; existing rows for the same key are not removed here, and the
                // public Delete is the separate call that clears them.
                Insert();
            }
            finally
            {
                DropTemporaryTable();
            }
        }

        /// <summary>
        /// Removes all correction links for one year, month, revision and category through the
        /// private Delete, inside the transaction given to the constructor.
        /// </summary>
        public void Delete(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode)
        {
            BasicUnitPriceYear = basicUnitPriceYear;
            BasicUnitPriceMonth = basicUnitPriceMonth;
            BasicUnitPriceRevision = basicUnitPriceRevision;
            BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;

            Delete();
        }

        /// <summary>
        /// The five columns define the CSV layout: each line must hold basic unit price code,
        /// correction code, default setting, default setting value and default invalid setting, in
        /// that order. As a temporary table it is visible only to this connection's session.
        /// </summary>
        private int CreateTemporaryTable()
        {
            var builder = new StringBuilder();

            builder.Append("CREATE TEMPORARY TABLE W_BasicUnitPricesToCorrections");
            builder.Append(" (BasicUnitPriceCode VARCHAR(16),");
            builder.Append(" CorrectionCode VARCHAR(16),");
            builder.Append(" DefaultSetting TINYINT,");
            builder.Append(" DefaultSettingValue VARCHAR(64),");
            builder.Append(" DefaultInvalidSetting TINYINT)");

            return Connection.Execute(builder.ToString(), null, Transaction);
        }

        private int LoadDataLocalInFile()
        {
            var builder = new StringBuilder();

            // The file is read from the client side. Fields are separated by commas and may be
            // wrapped in double quotes, and lines must end in CR LF, so a file with LF-only
            // endings would not be split into rows as intended.
            builder.Append("LOAD DATA LOCAL INFILE @CSVFilePath");
            builder.Append(" INTO TABLE W_BasicUnitPricesToCorrections");
            builder.Append(" FIELDS TERMINATED BY \",\" ENCLOSED BY '\"'");
            builder.Append(" LINES TERMINATED BY \"\\r\\n\"");

            var para = new
            {
                CSVFilePath = CSVFilePath,
            };

            return Connection.Execute(builder.ToString(), para, Transaction);
        }

        private int Delete()
        {
            var builder = new StringBuilder();

            builder.Append("DELETE FROM C_BasicUnitPricesToCorrections");
            builder.Append(" WHERE BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            builder.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            builder.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            builder.Append(" AND BasicUnitPriceYear = @BasicUnitPriceYear");

            var para = new
            {
                BasicUnitPriceYear = BasicUnitPriceYear,
                BasicUnitPriceMonth = BasicUnitPriceMonth,
                BasicUnitPriceRevision = BasicUnitPriceRevision,
                BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode,
            };

            return Connection.Execute(builder.ToString(), para, Transaction);
        }

        /// <summary>
        /// INSERT with SELECT and no column list, so the nine selected columns must match the
        /// target table's order. The four key values come from parameters and are repeated on every
        /// loaded row: a file of 3 lines adds 3 rows that share the same year, month, revision and
        /// category.
        /// </summary>
        private int Insert()
        {
            var builder = new StringBuilder();

            builder.Append("INSERT INTO C_BasicUnitPricesToCorrections");
            builder.Append(" (SELECT");
            builder.Append(" @BasicUnitPriceYear AS BasicUnitPriceYear,");
            builder.Append(" @BasicUnitPriceMonth AS BasicUnitPriceMonth,");
            builder.Append(" @BasicUnitPriceRevision AS BasicUnitPriceRevision,");
            builder.Append(" @BasicUnitPriceCategoryCode AS BasicUnitPriceCategoryCode,");
            builder.Append(" WBUPTC.BasicUnitPriceCode AS BasicUnitPriceCode,");
            builder.Append(" WBUPTC.CorrectionCode AS CorrectionCode,");
            builder.Append(" WBUPTC.DefaultSetting AS DefaultSetting,");
            builder.Append(" WBUPTC.DefaultSettingValue AS DefaultSettingValue,");
            builder.Append(" WBUPTC.DefaultInvalidSetting AS DefaultInvalidSetting");
            builder.Append(" FROM W_BasicUnitPricesToCorrections WBUPTC)");

            var para = new
            {
                BasicUnitPriceYear = BasicUnitPriceYear,
                BasicUnitPriceMonth = BasicUnitPriceMonth,
                BasicUnitPriceRevision = BasicUnitPriceRevision,
                BasicUnitPriceCategoryCode = BasicUnitPriceCategoryCode,
            };

            return Connection.Execute(builder.ToString(), para, Transaction);
        }

        /// <summary>
        /// Called from the finally block, so the table is dropped explicitly rather than left until
        /// the session ends.
        /// </summary>
        private int DropTemporaryTable()
        {
            var builder = new StringBuilder();

            builder.Append("DROP TEMPORARY TABLE W_BasicUnitPricesToCorrections");

            return Connection.Execute(builder.ToString(), null, Transaction);
        }
    }
}
