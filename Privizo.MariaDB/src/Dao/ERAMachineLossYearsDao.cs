/*
 * Manages the periods of M_ERAMachineLossYears, each a year string, month string and revision
 * number, through Dapper on the connection supplied to the constructor. SelectMaxRevision computes
 * one past the highest revision stored for a year and month, a number Insert can then use without
 * clashing with that period's existing rows. The two Select overloads see enabled rows only;
 * SelectMaxRevision and Delete see every row. Every statement is built in a StringBuilder and
 * receives its values as named parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;

using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    public class ERAMachineLossYearsDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// State lives in BaseDao, which keeps the connection exposed as Connection.
        /// </summary>
        public ERAMachineLossYearsDao(MySqlConnection connection) : base(connection)
        {
        }
        #endregion

        #region S E L E C T

        /// <summary>
        /// Lists all enabled periods, newest first, by sorting the text of year followed by month
        /// in descending order. The sort is chronological only if years are four characters and
        /// months two: a month of "1" would place YYYY plus "1" above YYYY plus "09". Ties on
        /// period are broken by highest revision first.
        /// </summary>
        public List<ERAMachineLossYearsDBEntity> Select()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MERAMLY.ERAMachineLossYear AS ERAMachineLossYear,");
            sql.Append(" MERAMLY.ERAMachineLossMonth AS ERAMachineLossMonth,");
            sql.Append(" MERAMLY.ERAMachineLossRevision AS ERAMachineLossRevision,");
            sql.Append(" MERAMLY.Enabled AS Enabled,");
            sql.Append(" MERAMLY.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MERAMLY.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ERAMachineLossYears MERAMLY");
            sql.Append(" WHERE MERAMLY.Enabled = True");
            sql.Append(" ORDER BY CONCAT(MERAMLY.ERAMachineLossYear, MERAMLY.ERAMachineLossMonth) DESC, MERAMLY.ERAMachineLossRevision DESC");

            return Connection.Query<ERAMachineLossYearsDBEntity>
            (
                sql.ToString()
                // buffered #true represent that Dapper read all data from server once.
            ).ToList();
        }

        /// <summary>
        /// Returns the enabled row with exactly this year, month and revision. The list is empty if
        /// that period is absent or disabled.
        /// </summary>
        public List<ERAMachineLossYearsDBEntity> Select
        (
            string eraMachineLossYear,
            string eraMachineLossMonth,
            Int16 eraMachineLossRevision
        )
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MERAMLY.ERAMachineLossYear AS ERAMachineLossYear,");
            sql.Append(" MERAMLY.ERAMachineLossMonth AS ERAMachineLossMonth,");
            sql.Append(" MERAMLY.ERAMachineLossRevision AS ERAMachineLossRevision,");
            sql.Append(" MERAMLY.Enabled AS Enabled,");
            sql.Append(" MERAMLY.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MERAMLY.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ERAMachineLossYears MERAMLY");
            sql.Append(" WHERE MERAMLY.Enabled = True");
            sql.Append(" AND MERAMLY.ERAMachineLossRevision = @ERAMachineLossRevision");
            sql.Append(" AND MERAMLY.ERAMachineLossMonth = @ERAMachineLossMonth");
            sql.Append(" AND MERAMLY.ERAMachineLossYear = @ERAMachineLossYear");

            return Connection.Query<ERAMachineLossYearsDBEntity>
            (
                sql.ToString(),
                new
                {
                    ERAMachineLossYear = eraMachineLossYear,
                    ERAMachineLossMonth = eraMachineLossMonth,
                    ERAMachineLossRevision = eraMachineLossRevision
                }
                // buffered #true represent that Dapper read all data from server once.
            ).ToList();
        }
        #endregion

        #region S E L E C T M A X  R E V I S I O N
        /// <summary>
        /// Returns the revision number a new row should take for this year and month, that is the
        /// highest stored revision plus one, not the highest itself.
        /// </summary>
        public Int16 SelectMaxRevision
        (
            string eraMachineLossYear,
            string eraMachineLossMonth
        )
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            // An aggregate with no matching rows still produces one row, and the bare column is
            // then NULL, so the IF returns 0. When rows exist it returns MAX plus 1; for example,
            // revisions 0 and 1 give 2. Disabled rows take part, but deleted ones do not, so
            // removing the top revision frees its number again.
            sql.Append(" IF(MERAMLY.ERAMachineLossRevision IS NULL, 0, MAX(MERAMLY.ERAMachineLossRevision) + 1) AS ERAMachineLossRevision");
            sql.Append(" FROM M_ERAMachineLossYears MERAMLY");
            sql.Append(" WHERE MERAMLY.ERAMachineLossMonth = @ERAMachineLossMonth");
            sql.Append(" AND MERAMLY.ERAMachineLossYear = @ERAMachineLossYear");

            var entity = Connection.Query<ERAMachineLossYearsDBEntity>
            (
                sql.ToString(),
                new
                {
                    ERAMachineLossYear = eraMachineLossYear,
                    ERAMachineLossMonth = eraMachineLossMonth
                }
                // buffered #true represent that Dapper read all data from server once.
            ).ToList();

            // A single result row is expected from the aggregate; any other count falls back to 0,
            // the value for a period with no revisions.
            if(1 != entity.Count) return 0;

            return entity[0].ERAMachineLossRevision;
        }
        #endregion

        #region I N S E R T

        /// <summary>
        /// Inserts one period row and returns the affected-row count. Values are positional, so
        /// they must stay in the table's column order, and the revision number is stored exactly as
        /// the entity carries it.
        /// </summary>
        public int Insert(ERAMachineLossYearsDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_ERAMachineLossYears");
            sql.Append(" VALUES(");
            sql.Append(" @ERAMachineLossYear,");
            sql.Append(" @ERAMachineLossMonth,");
            sql.Append(" @ERAMachineLossRevision,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            return Connection.Execute
            (
                sql.ToString(),
                new
                {
                    ERAMachineLossYear = entity.ERAMachineLossYear,
                    ERAMachineLossMonth = entity.ERAMachineLossMonth,
                    ERAMachineLossRevision = entity.ERAMachineLossRevision,
                    Enabled = entity.Enabled,
                    UpdateUserCode = entity.UpdateUserCode,
                    UpdateTimestamp = entity.UpdateTimestamp
                }
            );
        }
        #endregion

        #region D E L E T E
        /// <summary>
        /// Removes the period row with this year, month and revision regardless of Enabled,
        /// returning the rows deleted. It affects only M_ERAMachineLossYears; the statement leaves
        /// matching rows in M_ERAMachineLossDistricts untouched.
        /// </summary>
        public int Delete
        (
            string eraMachineLossYear,
            string eraMachineLossMonth,
            Int16 eraMachineLossRevision
        )
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM M_ERAMachineLossYears");
            sql.Append(" WHERE ERAMachineLossRevision = @ERAMachineLossRevision");
            sql.Append(" AND ERAMachineLossMonth = @ERAMachineLossMonth");
            sql.Append(" AND ERAMachineLossYear = @ERAMachineLossYear");

            return Connection.Execute
            (
                sql.ToString(),
                new
                {
                    ERAMachineLossYear = eraMachineLossYear,
                    ERAMachineLossMonth = eraMachineLossMonth,
                    ERAMachineLossRevision = eraMachineLossRevision
                }
            );
        }

        #endregion
    }
}
