/*
 * Keeps the periods of M_ERABasicUnitPriceYears through Dapper on the connection handed to the
 * constructor. Each period is a year and month string pair with a numbered revision.
 * SelectMaxRevision yields one more than the highest stored revision for a year and month, which
 * gives Insert a revision number not yet in use for that period. Both Select overloads hide
 * disabled rows, while SelectMaxRevision and Delete look at all rows. Each method builds its SQL
 * with a StringBuilder and binds values by parameter name.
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
    public class ERABasicUnitPriceYearsDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// Holds no state itself; the connection is stored by BaseDao and used through Connection
        /// by each method here.
        /// </summary>
        public ERABasicUnitPriceYearsDao(MySqlConnection connection) : base(connection)
        {
        }
        #endregion

        #region S E L E C T

        /// <summary>
        /// Lists every enabled period, newest first. Year and month are joined as text and sorted
        /// descending. This gives time order only when each year has four digits and each month
        /// two: with a one-digit month, YYYY plus "1" would sort above YYYY plus "09". Within one
        /// period, the highest revision comes first.
        /// </summary>
        public List<ERABasicUnitPriceYearsDBEntity> Select()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MERABUPY.ERABasicUnitPriceYear AS ERABasicUnitPriceYear,");
            sql.Append(" MERABUPY.ERABasicUnitPriceMonth AS ERABasicUnitPriceMonth,");
            sql.Append(" MERABUPY.ERABasicUnitPriceRevision AS ERABasicUnitPriceRevision,");
            sql.Append(" MERABUPY.Enabled AS Enabled,");
            sql.Append(" MERABUPY.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MERABUPY.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ERABasicUnitPriceYears MERABUPY");
            sql.Append(" WHERE MERABUPY.Enabled = True");
            sql.Append(" ORDER BY CONCAT(MERABUPY.ERABasicUnitPriceYear, MERABUPY.ERABasicUnitPriceMonth) DESC, MERABUPY.ERABasicUnitPriceRevision DESC");

            return Connection.Query<ERABasicUnitPriceYearsDBEntity>
            (
                sql.ToString()
                // buffered #true represent that Dapper read all data from server once.
            ).ToList();
        }

        /// <summary>
        /// Fetches the enabled row for an exact year, month and revision. The list is empty when
        /// that period is missing or disabled.
        /// </summary>
        public List<ERABasicUnitPriceYearsDBEntity> Select
        (
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            Int16 eraBasicUnitPriceRevision
        )
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MERABUPY.ERABasicUnitPriceYear AS ERABasicUnitPriceYear,");
            sql.Append(" MERABUPY.ERABasicUnitPriceMonth AS ERABasicUnitPriceMonth,");
            sql.Append(" MERABUPY.ERABasicUnitPriceRevision AS ERABasicUnitPriceRevision,");
            sql.Append(" MERABUPY.Enabled AS Enabled,");
            sql.Append(" MERABUPY.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MERABUPY.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ERABasicUnitPriceYears MERABUPY");
            sql.Append(" WHERE MERABUPY.Enabled = True");
            sql.Append(" AND MERABUPY.ERABasicUnitPriceRevision = @ERABasicUnitPriceRevision");
            sql.Append(" AND MERABUPY.ERABasicUnitPriceMonth = @ERABasicUnitPriceMonth");
            sql.Append(" AND MERABUPY.ERABasicUnitPriceYear = @ERABasicUnitPriceYear");

            return Connection.Query<ERABasicUnitPriceYearsDBEntity>
            (
                sql.ToString(),
                new
                {
                    ERABasicUnitPriceYear = eraBasicUnitPriceYear,
                    ERABasicUnitPriceMonth = eraBasicUnitPriceMonth,
                    ERABasicUnitPriceRevision = eraBasicUnitPriceRevision
                }
                // buffered #true represent that Dapper read all data from server once.
            ).ToList();
        }
        #endregion

        #region S E L E C T M A X  R E V I S I O N
        /// <summary>
        /// Despite the name, returns the next revision number for a year and month, not the current
        /// maximum.
        /// </summary>
        public Int16 SelectMaxRevision
        (
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth
        )
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            // When no row matches, the aggregate still yields one row whose column is NULL, so the
            // IF gives 0; otherwise it gives MAX plus 1. For example, stored revisions 0, 1 and 2
            // give 3. Disabled rows count, so a disabled revision's number is not handed out
            // again. A deleted highest revision's number can be handed out again.
            sql.Append(" IF(MERABUPY.ERABasicUnitPriceRevision IS NULL, 0, MAX(MERABUPY.ERABasicUnitPriceRevision) + 1) AS ERABasicUnitPriceRevision");
            sql.Append(" FROM M_ERABasicUnitPriceYears MERABUPY");
            sql.Append(" WHERE MERABUPY.ERABasicUnitPriceMonth = @ERABasicUnitPriceMonth");
            sql.Append(" AND MERABUPY.ERABasicUnitPriceYear = @ERABasicUnitPriceYear");

            var entity = Connection.Query<ERABasicUnitPriceYearsDBEntity>
            (
                sql.ToString(),
                new
                {
                    ERABasicUnitPriceYear = eraBasicUnitPriceYear,
                    ERABasicUnitPriceMonth = eraBasicUnitPriceMonth
                }
                // buffered #true represent that Dapper read all data from server once.
            ).ToList();

            // The aggregate query is expected to give exactly one row; any other count is treated
            // as no revisions and yields 0.
            if(1 != entity.Count) return 0;

            return entity[0].ERABasicUnitPriceRevision;
        }
        #endregion

        #region I N S E R T

        /// <summary>
        /// Adds one period row and returns Execute's affected-row count. The values are positional,
        /// so their order must match the table's columns. The revision is written as given and is
        /// not computed here.
        /// </summary>
        public int Insert(ERABasicUnitPriceYearsDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_ERABasicUnitPriceYears");
            sql.Append(" VALUES(");
            sql.Append(" @ERABasicUnitPriceYear,");
            sql.Append(" @ERABasicUnitPriceMonth,");
            sql.Append(" @ERABasicUnitPriceRevision,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            return Connection.Execute
            (
                sql.ToString(),
                new
                {
                    ERABasicUnitPriceYear = entity.ERABasicUnitPriceYear,
                    ERABasicUnitPriceMonth = entity.ERABasicUnitPriceMonth,
                    ERABasicUnitPriceRevision = entity.ERABasicUnitPriceRevision,
                    Enabled = entity.Enabled,
                    UpdateUserCode = entity.UpdateUserCode,
                    UpdateTimestamp = entity.UpdateTimestamp
                }
            );
        }
        #endregion

        #region D E L E T E
        /// <summary>
        /// Deletes the single period row matching all three key parts, enabled or not, and returns
        /// the number of rows removed. The statement touches only this table and leaves district
        /// rows for the same period in place.
        /// </summary>
        public int Delete
        (
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            Int16 eraBasicUnitPriceRevision
        )
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM M_ERABasicUnitPriceYears");
            sql.Append(" WHERE ERABasicUnitPriceRevision = @ERABasicUnitPriceRevision");
            sql.Append(" AND ERABasicUnitPriceMonth = @ERABasicUnitPriceMonth");
            sql.Append(" AND ERABasicUnitPriceYear = @ERABasicUnitPriceYear");

            return Connection.Execute
            (
                sql.ToString(),
                new
                {
                    ERABasicUnitPriceYear = eraBasicUnitPriceYear,
                    ERABasicUnitPriceMonth = eraBasicUnitPriceMonth,
                    ERABasicUnitPriceRevision = eraBasicUnitPriceRevision
                }
            );
        }

        #endregion
    }
}
