/*
 * Two DAOs load CSV files of unit price categories into M_CRIBasicUnitPriceCategories1 and
 * M_CRIBasicUnitPriceCategories2 for one year, month, revision and district key. Each switches the
 * session's file character set and creates a session temporary table. It then loads the file into
 * that table, copies its rows into the master table with the key and update values added, and
 * drops the temporary table even when a step fails. Delete is separate and removes one key's rows.
 * The two classes differ only in their table names, the width of the code column and how the code
 * is split.
 */
using Privizo.MariaDB.Dao.Bases;
using MySql.Data.MySqlClient;
using Dapper;
using System;

using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// Holds no transaction: each Execute runs directly on the connection it was given.
    /// </summary>
    public class LoadCRIBasicUnitPriceCategory1Dao : BaseDao
    {
        public LoadCRIBasicUnitPriceCategory1Dao(MySqlConnection connection) : base(connection)
        {
        }

        public void LoadDataLocalInFile(
            string criBasicUnitPriceYear
            , string criBasicUnitPriceMonth
            , short criBasicUnitPriceRevision
            , string criBasicUnitPriceDistrictCode
            , string inFile
            , int updateUserCode
            )
        {
            SetCharacterSetDatabase();
            // Created outside the try, so a failed creation leaves nothing to drop. The finally
            // drop lets the same connection load again, since a repeated CREATE TEMPORARY TABLE of
            // the same name would fail.
            CreateTemporaryTable();
            try
            {
                LoadDataLocalInFile(inFile);
                Insert(criBasicUnitPriceYear, criBasicUnitPriceMonth, criBasicUnitPriceRevision, criBasicUnitPriceDistrictCode, updateUserCode);
            }
            finally
            {
                DropTemporaryTable();
            }
        }

        /// <summary>
        /// Sets the session's character_set_database to sjis. LOAD DATA without a CHARACTER SET
        /// clause reads the file in that character set, so this must run before the load.
        /// </summary>
        private int SetCharacterSetDatabase()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SET CHARACTER_SET_DATABASE = sjis");
            return Connection.Execute(sb.ToString());
        }

        /// <summary>
        /// Three columns take the file's three fields in order. CRIReserve is loaded but never
        /// copied by Insert.
        /// </summary>
        private int CreateTemporaryTable()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("CREATE TEMPORARY TABLE W_CRIBasicUnitPriceCategories1");
            sb.Append(" (CRICategoryCode CHAR(2),");
            sb.Append(" CRICategory1Name VARCHAR(64),");
            sb.Append(" CRIReserve VARCHAR(64))");
            return Connection.Execute(sb.ToString());
        }

        private int LoadDataLocalInFile(string inFile)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("LOAD DATA LOCAL INFILE @InFile");
            sb.Append(" INTO TABLE W_CRIBasicUnitPriceCategories1");
            sb.Append(" FIELDS TERMINATED BY \",\" ENCLOSED BY '\"'");
            sb.Append(" LINES TERMINATED BY \"\\r\\n\"");
            return Connection.Execute(sb.ToString(), new { InFile = inFile });
        }

        /// <summary>
        /// Public and separate from the load. Loading does not remove earlier rows of the same key,
        /// and this method removes all rows matching all four key parts.
        /// </summary>
        public int Delete(
            string criBasicUnitPriceYear
            , string criBasicUnitPriceMonth
            , short criBasicUnitPriceRevision
            , string criBasicUnitPriceDistrictCode
            )
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM M_CRIBasicUnitPriceCategories1");
            sb.Append(" WHERE CRIBasicUnitPriceDistrictCode = @CRIBasicUnitPriceDistrictCode");
            sb.Append(" AND CRIBasicUnitPriceRevision = @CRIBasicUnitPriceRevision");
            sb.Append(" AND CRIBasicUnitPriceMonth = @CRIBasicUnitPriceMonth");
            sb.Append(" AND CRIBasicUnitPriceYear = @CRIBasicUnitPriceYear");
            return Connection.Execute(sb.ToString(), new
            {
                CRIBasicUnitPriceYear = criBasicUnitPriceYear
                , CRIBasicUnitPriceMonth = criBasicUnitPriceMonth
                , CRIBasicUnitPriceRevision = criBasicUnitPriceRevision
                , CRIBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode
            });
        }

        /// <summary>
        /// The parenthesised SELECT names no target columns, so its expressions must follow the
        /// master table's column order. SUBSTRING(code, 1, 2) takes the first two characters, which
        /// for a CHAR(2) code is the whole code.
        /// </summary>
        private int Insert(
            string criBasicUnitPriceYear
            , string criBasicUnitPriceMonth
            , short criBasicUnitPriceRevision
            , string criBasicUnitPriceDistrictCode
            , int updateUserCode)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO M_CRIBasicUnitPriceCategories1");
            sb.Append(" (SELECT");
            sb.Append(" @CRIBasicUnitPriceYear AS CRIBasicUnitPriceYear,");
            sb.Append(" @CRIBasicUnitPriceMonth AS CRIBasicUnitPriceMonth,");
            sb.Append(" @CRIBasicUnitPriceRevision AS CRIBasicUnitPriceRevision,");
            sb.Append(" @CRIBasicUnitPriceDistrictCode AS CRIBasicUnitPriceDistrictCode,");
            sb.Append(" SUBSTRING(WCRIBUPC1.CRICategoryCode, 1, 2) AS CRICategory1Code,");
            sb.Append(" WCRIBUPC1.CRICategory1Name AS CRICategory1Name,");
            sb.Append(" @Enabled AS Enabled,");
            sb.Append(" @UpdateUserCode AS UpdateUserCode,");
            sb.Append(" @UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM W_CRIBasicUnitPriceCategories1 WCRIBUPC1)");
            // Enabled is true on every inserted row. DateTime.Now is read once per call, so every
            // row of one load shares one UpdateTimestamp.
            return Connection.Execute(sb.ToString(), new
            {
                CRIBasicUnitPriceYear = criBasicUnitPriceYear
                , CRIBasicUnitPriceMonth = criBasicUnitPriceMonth
                , CRIBasicUnitPriceRevision = criBasicUnitPriceRevision
                , CRIBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode
                , Enabled = true
                , UpdateUserCode = updateUserCode
                , UpdateTimestamp = DateTime.Now
            });
        }

        /// <summary>
        /// Runs from the finally block, so a failure here replaces any exception raised by the load
        /// or the insert.
        /// </summary>
        private int DropTemporaryTable()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DROP TEMPORARY TABLE W_CRIBasicUnitPriceCategories1");
            return Connection.Execute(sb.ToString());
        }
    }

    /// <summary>
    /// Follows the same create, load, insert, drop order as the level-one DAO, with its own
    /// temporary table and master table.
    /// </summary>
    public class LoadCRIBasicUnitPriceCategory2Dao : BaseDao
    {
        public LoadCRIBasicUnitPriceCategory2Dao(MySqlConnection connection) : base(connection)
        {
        }

        public void LoadDataLocalInFile(
            string criBasicUnitPriceYear
            , string criBasicUnitPriceMonth
            , short criBasicUnitPriceRevision
            , string criBasicUnitPriceDistrictCode
            , string inFile
            , int updateUserCode
            )
        {
            // Needed before the load for the same reason as in the level-one DAO: the file is read
            // in the character set set here.
            SetCharacterSetDatabase();
            // The finally drop matters most when loading fails, since otherwise the table would
            // stay for the rest of the session and block the next load.
            CreateTemporaryTable();
            try
            {
                LoadDataLocalInFile(inFile);
                Insert(criBasicUnitPriceYear, criBasicUnitPriceMonth, criBasicUnitPriceRevision, criBasicUnitPriceDistrictCode, updateUserCode);
            }
            finally
            {
                DropTemporaryTable();
            }
        }

        private int SetCharacterSetDatabase()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SET CHARACTER_SET_DATABASE = sjis");
            return Connection.Execute(sb.ToString());
        }

        private int CreateTemporaryTable()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("CREATE TEMPORARY TABLE W_CRIBasicUnitPriceCategories2");
            // Four characters wide, unlike the two of the level-one table, because Insert splits
            // this code into two parts.
            sb.Append(" (CRICategoryCode char(4),");
            sb.Append(" CRICategory2Name varchar(64),");
            sb.Append(" CRIReserve varchar(64))");
            return Connection.Execute(sb.ToString());
        }

        private int LoadDataLocalInFile(string inFile)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("LOAD DATA LOCAL INFILE @InFile");
            sb.Append(" INTO TABLE W_CRIBasicUnitPriceCategories2");
            sb.Append(" FIELDS TERMINATED BY \",\" ENCLOSED BY '\"'");
            sb.Append(" LINES TERMINATED BY \"\\r\\n\"");
            return Connection.Execute(sb.ToString(), new { InFile = inFile });
        }

        /// <summary>
        /// Clears all rows of one year, month, revision and district. It does not touch the
        /// level-one table for the same key.
        /// </summary>
        public int Delete(
            string criBasicUnitPriceYear
            , string criBasicUnitPriceMonth
            , short criBasicUnitPriceRevision
            , string criBasicUnitPriceDistrictCode
            )
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM M_CRIBasicUnitPriceCategories2");
            sb.Append(" WHERE CRIBasicUnitPriceDistrictCode = @CRIBasicUnitPriceDistrictCode");
            sb.Append(" AND CRIBasicUnitPriceRevision = @CRIBasicUnitPriceRevision");
            sb.Append(" AND CRIBasicUnitPriceMonth = @CRIBasicUnitPriceMonth");
            sb.Append(" AND CRIBasicUnitPriceYear = @CRIBasicUnitPriceYear");
            return Connection.Execute(sb.ToString(), new
            {
                CRIBasicUnitPriceYear = criBasicUnitPriceYear
                , CRIBasicUnitPriceMonth = criBasicUnitPriceMonth
                , CRIBasicUnitPriceRevision = criBasicUnitPriceRevision
                , CRIBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode
            });
        }

        private int Insert(
            string criBasicUnitPriceYear
            , string criBasicUnitPriceMonth
            , short criBasicUnitPriceRevision
            , string criBasicUnitPriceDistrictCode
            , int updateUserCode)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO M_CRIBasicUnitPriceCategories2");
            sb.Append(" (SELECT");
            sb.Append(" @CRIBasicUnitPriceYear AS CRIBasicUnitPriceYear,");
            sb.Append(" @CRIBasicUnitPriceMonth AS CRIBasicUnitPriceMonth,");
            sb.Append(" @CRIBasicUnitPriceRevision AS CRIBasicUnitPriceRevision,");
            sb.Append(" @CRIBasicUnitPriceDistrictCode AS CRIBasicUnitPriceDistrictCode,");
            // A four-character code splits into two pairs: 0102 gives CRICategory1Code 01 and
            // CRICategory2Code 02.
            sb.Append(" SUBSTRING(WCRIBUPC2.CRICategoryCode, 1, 2) AS CRICategory1Code,");
            sb.Append(" SUBSTRING(WCRIBUPC2.CRICategoryCode, 3, 2) AS CRICategory2Code,");
            sb.Append(" WCRIBUPC2.CRICategory2Name AS CRICategory2Name,");
            sb.Append(" @Enabled AS Enabled,");
            sb.Append(" @UpdateUserCode AS UpdateUserCode,");
            sb.Append(" @UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM W_CRIBasicUnitPriceCategories2 WCRIBUPC2)");
            // Enabled is true on every row, and DateTime.Now is read once, so all rows of one load
            // share one UpdateTimestamp.
            return Connection.Execute(sb.ToString(), new
            {
                CRIBasicUnitPriceYear = criBasicUnitPriceYear
                , CRIBasicUnitPriceMonth = criBasicUnitPriceMonth
                , CRIBasicUnitPriceRevision = criBasicUnitPriceRevision
                , CRIBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode
                , Enabled = true
                , UpdateUserCode = updateUserCode
                , UpdateTimestamp = DateTime.Now
            });
        }

        /// <summary>
        /// Runs even when the load or insert throws, and a failure here replaces that exception.
        /// </summary>
        private int DropTemporaryTable()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DROP TEMPORARY TABLE W_CRIBasicUnitPriceCategories2");
            return Connection.Execute(sb.ToString());
        }
    }
}
