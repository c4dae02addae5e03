/*
 * Imports one file of machine loss categories into M_ERAMachineLossCategories for a caller-given
 * year, month, revision and district. It follows the same staged order as the basic unit price
 * loader: set the session's file character set to Shift JIS, create a six-column temporary table,
 * and load the file into it. It then copies all rows into the master table with keys and audit
 * values, and drops the staging table in a finally block. The LOAD DATA statement and its
 * parameters come from QueryHelper. Every call must use one connection, since the temporary table
 * lives only in its session.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using Dapper;
using Privizo.MariaDB.Dao.Bases;
using Privizo.Types;
using Privizo.MariaDB.Commons;

namespace Privizo.MariaDB.Dao
{
    public class LoadERAMachineLossCategoryDao : BaseDao
    {
        public LoadERAMachineLossCategoryDao(IDbConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Setup runs outside the try, so a failure there skips the drop. Once the staging table
        /// exists, it is dropped whether loading or inserting fails, and the exception is passed on
        /// to the caller.
        /// </summary>
        public void LoadDataLocalInFile(
            string eraMachineLossYear,
            string eraMachineLossMonth,
            short eraMachineLossRevision,
            string eraMachineLossDistrictCode,
            string inFile,
            int updateUserCode)
        {
            SetCharacterSetDatabase();
            CreateTemporaryTable();
            try
            {
                LoadDataLocalInFile(inFile);
                Insert(
                    eraMachineLossYear,
                    eraMachineLossMonth,
                    eraMachineLossRevision,
                    eraMachineLossDistrictCode,
                    updateUserCode);
            }
            finally
            {
                DropTemporaryTable();
            }
        }

        private int SetCharacterSetDatabase()
        {
            var sql = new StringBuilder();
            // The load that follows reads the file as character_set_database unless its statement
            // names a character set. The session keeps sjis afterwards.
            sql.Append("SET CHARACTER_SET_DATABASE = sjis");

            return Connection.Execute(sql.ToString());
        }

        /// <summary>
        /// Column order must follow the file's field order, because the load fills columns by
        /// position. Without IF NOT EXISTS, creating the table again in the same session raises an
        /// error.
        /// </summary>
        private int CreateTemporaryTable()
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("CREATE TEMPORARY TABLE W_ERAMachineLossCategories");
            sql.Append(" (ERAHierarchyFlag char(1),");
            sql.Append(" ERACategory1Code char(2),");
            sql.Append(" ERACategory2Code char(2),");
            sql.Append(" ERACategory3Code char(2),");
            sql.Append(" ERACategory4Code char(1),");
            sql.Append(" ERACategoryName varchar(48))");

            return Connection.Execute(sql.ToString());
        }

        /// <summary>
        /// Builds the LOAD DATA statement for the staging table through QueryHelper and runs it
        /// with the parameters returned alongside. The field and line format is decided by that
        /// helper.
        /// </summary>
        private int LoadDataLocalInFile(string inFile)
        {
            var (sql, parameters) = QueryHelper.LoadDataLocalInfile(
                "W_ERAMachineLossCategories",
                inFile);

            return Connection.Execute(sql, parameters);
        }

        /// <summary>
        /// Deletes master rows matching all four keys and returns how many were removed. The load
        /// does not call it.
        /// </summary>
        public int Delete(
            string eraMachineLossYear,
            string eraMachineLossMonth,
            short eraMachineLossRevision,
            string eraMachineLossDistrictCode)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("DELETE FROM M_ERAMachineLossCategories");
            sql.Append(" WHERE ERAMachineLossDistrictCode = @ERAMachineLossDistrictCode");
            sql.Append(" AND ERAMachineLossRevision = @ERAMachineLossRevision");
            sql.Append(" AND ERAMachineLossMonth = @ERAMachineLossMonth");
            sql.Append(" AND ERAMachineLossYear = @ERAMachineLossYear");

            var parameters = new
            {
                ERAMachineLossYear = eraMachineLossYear,
                ERAMachineLossMonth = eraMachineLossMonth,
                ERAMachineLossRevision = eraMachineLossRevision,
                ERAMachineLossDistrictCode = eraMachineLossDistrictCode,
            };

            return Connection.Execute(sql.ToString(), parameters);
        }

        /// <summary>
        /// The SELECT is wrapped in parentheses and the target has no column list, so values land
        /// in M_ERAMachineLossCategories by position. All six staged columns are copied, between
        /// the four key parameters and the Enabled, user and timestamp values.
        /// </summary>
        private int Insert(
            string eraMachineLossYear,
            string eraMachineLossMonth,
            short eraMachineLossRevision,
            string eraMachineLossDistrictCode,
            int updateUserCode)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("INSERT INTO M_ERAMachineLossCategories");
            sql.Append(" (SELECT");
            sql.Append(" @ERAMachineLossYear AS ERAMachineLossYear,");
            sql.Append(" @ERAMachineLossMonth AS ERAMachineLossMonth,");
            sql.Append(" @ERAMachineLossRevision AS ERAMachineLossRevision,");
            sql.Append(" @ERAMachineLossDistrictCode AS ERAMachineLossDistrictCode,");
            sql.Append(" WERAMLC.ERAHierarchyFlag AS ERAHierarchyFlag,");
            sql.Append(" WERAMLC.ERACategory1Code AS ERACategory1Code,");
            sql.Append(" WERAMLC.ERACategory2Code AS ERACategory2Code,");
            sql.Append(" WERAMLC.ERACategory3Code AS ERACategory3Code,");
            sql.Append(" WERAMLC.ERACategory4Code AS ERACategory4Code,");
            sql.Append(" WERAMLC.ERACategoryName AS ERACategoryName,");
            sql.Append(" @Enabled AS Enabled,");
            sql.Append(" @UpdateUserCode AS UpdateUserCode,");
            sql.Append(" @UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM W_ERAMachineLossCategories WERAMLC)");

            // One DateTime.Now is read per call, so all rows from one load share a timestamp.
            var parameters = new
            {
                ERAMachineLossYear = eraMachineLossYear,
                ERAMachineLossMonth = eraMachineLossMonth,
                ERAMachineLossRevision = eraMachineLossRevision,
                ERAMachineLossDistrictCode = eraMachineLossDistrictCode,
                Enabled = true,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = DateTime.Now,
            };

            return Connection.Execute(sql.ToString(), parameters);
        }

        /// <summary>
        /// Public, unlike the other helpers. Without IF EXISTS, calling it when the staging table
        /// is absent from the session throws.
        /// </summary>
        public int DropTemporaryTable()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DROP TEMPORARY TABLE W_ERAMachineLossCategories");

            return Connection.Execute(sql.ToString());
        }
    }
}
