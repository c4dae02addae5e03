/*
 * Imports one comma-separated file of basic unit prices into M_ERABasicUnitPrices under a
 * caller-given year, month, revision and district. The public LoadDataLocalInFile runs its steps
 * in a fixed order on one connection. It sets the session's file character set to Shift JIS,
 * creates a temporary staging table, bulk-loads the file into it, copies every staged row into the
 * master table with keys and audit values added, and drops the staging table in a finally block.
 * The connection must stay the same throughout, because a temporary table exists only in the
 * session that created it. Delete is a separate public call; the load never removes existing rows
 * itself.
 */
using System;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using Dapper;
using Privizo.MariaDB.Dao.Bases;
using Privizo.Types;

namespace Privizo.MariaDB.Dao
{
    public class LoadERABasicUnitPriceDao : BaseDao
    {
        public LoadERABasicUnitPriceDao(MySqlConnection connection)
            : base(connection)
        {            
        }

        /// <summary>
        /// The two setup steps sit outside the try, so if either throws, no drop is attempted. Once
        /// the staging table exists, it is dropped whether the load or the insert fails, and the
        /// exception still reaches the caller. Row counts are discarded, so an empty file simply
        /// inserts nothing.
        /// </summary>
        public void LoadDataLocalInFile(
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            short eraBasicUnitPriceRevision,
            string eraBasicUnitPriceDistrictCode,
            string inFile,
            int updateUserCode)
        {
            // Must run before the load, because LOAD DATA reads the file in the character set
            // named by character_set_database. The session keeps sjis after this method returns.
            SetCharacterSetDatabase();
            // Plain CREATE TEMPORARY TABLE fails if the table already exists in this session. The
            // drop in the finally block is what lets a second call on the same connection succeed.
            CreateTemporaryTable();
            try
            {
                LoadDataLocalInFile(inFile);
                Insert(
                    eraBasicUnitPriceYear,
                    eraBasicUnitPriceMonth,
                    eraBasicUnitPriceRevision,
                    eraBasicUnitPriceDistrictCode,
                    updateUserCode);
            }
            finally
            {
                DropTemporaryTable();
            }
        }

        private int SetCharacterSetDatabase()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SET CHARACTER_SET_DATABASE = sjis");

            return Connection.Execute(sql.ToString());
        }

        /// <summary>
        /// Columns follow the file's field order, because LOAD DATA without a column list assigns
        /// fields to columns by position. Inserting or reordering a column shifts every later
        /// value. All values stay text, and ERAReserve is loaded but never copied on.
        /// </summary>
        private int CreateTemporaryTable()
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("CREATE TEMPORARY TABLE W_ERABasicUnitPrices");
            sql.Append(" (ERATargetCityName varchar(20),");
            sql.Append(" ERAIssue char(6),");
            sql.Append(" ERAMaterialCode char(12),");
            sql.Append(" ERAItemName varchar(48),");
            sql.Append(" ERAStandardName varchar(48),");
            sql.Append(" ERAUnitName varchar(8),");
            sql.Append(" ERAUnitPrice varchar(12),");
            sql.Append(" ERARemarks varchar(40),");
            sql.Append(" ERAPostedPage varchar(4),");
            sql.Append(" ERAPublishingCityName varchar(20),");
            sql.Append(" ERAUnitCode char(2),");
            sql.Append(" ERACityCode char(5),");
            sql.Append(" ERAInvestigationStageCode char(2),");
            sql.Append(" ERATransactionQuantityCode char(2),");
            sql.Append(" ERAHandoverCode char(1),");
            sql.Append(" ERAMagazineCode char(1),");
            sql.Append(" ERACategory1Code char(3),");
            sql.Append(" ERACategory2Code char(4),");
            sql.Append(" ERATableCode char(5),");
            sql.Append(" ERAReserve varchar(46))");

            return Connection.Execute(sql.ToString());
        }

        /// <summary>
        /// LOCAL makes the client read the path in inFile and send its contents, so the path is
        /// resolved where this code runs. Fields are comma-separated and may be wrapped in double
        /// quotes. The C# escapes put the SQL text \r\n into the statement, so each record must end
        /// with carriage return plus line feed.
        /// </summary>
        private int LoadDataLocalInFile(string inFile)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("LOAD DATA LOCAL INFILE @InFile");
            sql.Append(" INTO TABLE W_ERABasicUnitPrices");
            sql.Append(" FIELDS TERMINATED BY \",\" ENCLOSED BY '\"'");
            sql.Append(" LINES TERMINATED BY \"\\r\\n\"");

            return Connection.Execute(sql.ToString(), new { InFile = inFile });
        }

        /// <summary>
        /// Removes master rows matching all four keys, the same values Insert stamps on loaded
        /// rows. Returns the number deleted, zero when none match.
        /// </summary>
        public int Delete(
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            short eraBasicUnitPriceRevision,
            string eraBasicUnitPriceDistrictCode)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("DELETE FROM M_ERABasicUnitPrices");
            sql.Append(" WHERE ERABasicUnitPriceDistrictCode = @ERABasicUnitPriceDistrictCode");
            sql.Append(" AND ERABasicUnitPriceRevision = @ERABasicUnitPriceRevision");
            sql.Append(" AND ERABasicUnitPriceMonth = @ERABasicUnitPriceMonth");
            sql.Append(" AND ERABasicUnitPriceYear = @ERABasicUnitPriceYear");

            var parameters = new
            {
                ERABasicUnitPriceYear = eraBasicUnitPriceYear,
                ERABasicUnitPriceMonth = eraBasicUnitPriceMonth,
                ERABasicUnitPriceRevision = eraBasicUnitPriceRevision,
                ERABasicUnitPriceDistrictCode = eraBasicUnitPriceDistrictCode,
            };

            return Connection.Execute(sql.ToString(), parameters);
        }

        /// <summary>
        /// INSERT ... SELECT with no target column list fills M_ERABasicUnitPrices by position. The
        /// SELECT order must therefore match the master table's columns, not the staging table's;
        /// ERAMaterialCode is selected before ERATargetCityName for this reason.
        /// </summary>
        private int Insert(
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            short eraBasicUnitPriceRevision,
            string eraBasicUnitPriceDistrictCode,
            int updateUserCode)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("INSERT INTO M_ERABasicUnitPrices");
            sql.Append(" SELECT");
            sql.Append(" @ERABasicUnitPriceYear AS ERABasicUnitPriceYear,");
            sql.Append(" @ERABasicUnitPriceMonth AS ERABasicUnitPriceMonth,");
            sql.Append(" @ERABasicUnitPriceRevision AS ERABasicUnitPriceRevision,");
            sql.Append(" @ERABasicUnitPriceDistrictCode AS ERABasicUnitPriceDistrictCode,");
            sql.Append(" WERABUP.ERAMaterialCode AS ERAMaterialCode,");
            sql.Append(" WERABUP.ERATargetCityName AS ERATargetCityName,");
            sql.Append(" WERABUP.ERAIssue AS ERAIssue,");
            sql.Append(" WERABUP.ERAItemName AS ERAItemName,");
            sql.Append(" WERABUP.ERAStandardName AS ERAStandardName,");
            sql.Append(" WERABUP.ERAUnitName AS ERAUnitName,");
            sql.Append(" WERABUP.ERAUnitPrice AS ERAUnitPrice,");
            sql.Append(" WERABUP.ERARemarks AS ERARemarks,");
            sql.Append(" WERABUP.ERAPostedPage AS ERAPostedPage,");
            sql.Append(" WERABUP.ERAPublishingCityName AS ERAPublishingCityName,");
            sql.Append(" WERABUP.ERAUnitCode AS ERAUnitCode,");
            sql.Append(" WERABUP.ERACityCode AS ERACityCode,");
            sql.Append(" WERABUP.ERAInvestigationStageCode AS ERAInvestigationStageCode,");
            sql.Append(" WERABUP.ERATransactionQuantityCode AS ERATransactionQuantityCode,");
            sql.Append(" WERABUP.ERAHandoverCode AS ERAHandoverCode,");
            sql.Append(" WERABUP.ERAMagazineCode AS ERAMagazineCode,");
            sql.Append(" WERABUP.ERACategory1Code AS ERACategory1Code,");
            sql.Append(" WERABUP.ERACategory2Code AS ERACategory2Code,");
            sql.Append(" WERABUP.ERATableCode AS ERATableCode,");
            sql.Append(" @Enabled AS Enabled,");
            sql.Append(" @UpdateUserCode AS UpdateUserCode,");
            sql.Append(" @UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM W_ERABasicUnitPrices WERABUP");

            // Enabled is always true. DateTime.Now is read once here, so every row from one load
            // shares the same local timestamp.
            var parameters = new
            {
                ERABasicUnitPriceYear = eraBasicUnitPriceYear,
                ERABasicUnitPriceMonth = eraBasicUnitPriceMonth,
                ERABasicUnitPriceRevision = eraBasicUnitPriceRevision,
                ERABasicUnitPriceDistrictCode = eraBasicUnitPriceDistrictCode,
                Enabled = true,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = DateTime.Now,
            };

            return Connection.Execute(sql.ToString(), parameters);
        }

        private int DropTemporaryTable()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DROP TEMPORARY TABLE W_ERABasicUnitPrices");

            return Connection.Execute(sql.ToString());
        }
    }
}
