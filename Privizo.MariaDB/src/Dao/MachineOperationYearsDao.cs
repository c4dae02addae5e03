/*
 * Reads, adds and removes rows of M_MachineOperationYears, whose key is a year string, a month
 * string and a short revision. Each method runs its SQL through Dapper on the MySqlConnection kept
 * by BaseDao. Both Select overloads return only enabled rows, newest period first, and the second
 * keeps only periods for which the given orderer category and standard category both exist. Insert
 * and Delete each run a single statement and return the affected row count. No method opens,
 * closes or commits the connection, so transactions are left to the caller.
 */
using Dapper;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class MachineOperationYearsDao : BaseDao
    {
        /// <summary>
        /// Every method below runs its statement on this connection through BaseDao's Connection
        /// property.
        /// </summary>
        public MachineOperationYearsDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Lists all enabled periods with no other filter; the List is empty, not null, when no row
        /// is enabled.
        /// </summary>
        public List<MachineOperationYearsDBEntity> Select()
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MMOY.MachineOperationYear AS MachineOperationYear,");
            sql.Append(" MMOY.MachineOperationMonth AS MachineOperationMonth,");
            sql.Append(" MMOY.MachineOperationRevision AS MachineOperationRevision,");
            sql.Append(" MMOY.Enabled AS Enabled,");
            sql.Append(" MMOY.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MMOY.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_MachineOperationYears MMOY");
            sql.Append(" WHERE MMOY.Enabled = True");
            // Year and month are joined into one string before sorting, so year 2023 with month 04
            // sorts by 202304. Periods with equal keys then list the highest revision first.
            sql.Append(" ORDER BY CONCAT(MMOY.MachineOperationYear, MMOY.MachineOperationMonth) DESC, MMOY.MachineOperationRevision DESC");

            return Connection.Query<MachineOperationYearsDBEntity>(sql.ToString()).ToList();
        }

        /// <summary>
        /// Keeps a period only when M_MachineOperationOrdererCategories holds the given orderer
        /// code for the same year, month and revision. M_MachineOperationStandardCategories must
        /// also hold the given standard code under that orderer code and period.
        /// </summary>
        public List<MachineOperationYearsDBEntity> Select(string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode)
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MMOY.MachineOperationYear AS MachineOperationYear,");
            sql.Append(" MMOY.MachineOperationMonth AS MachineOperationMonth,");
            sql.Append(" MMOY.MachineOperationRevision AS MachineOperationRevision,");
            sql.Append(" MMOY.Enabled AS Enabled,");
            sql.Append(" MMOY.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MMOY.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_MachineOperationYears MMOY");
            // These are inner joins with no DISTINCT. A period is dropped when either category row
            // is missing, and it appears once for each matching pair of category rows.
            sql.Append(" INNER JOIN M_MachineOperationOrdererCategories MMOOC");
            sql.Append(" ON MMOOC.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MMOOC.MachineOperationRevision = MMOY.MachineOperationRevision");
            sql.Append(" AND MMOOC.MachineOperationMonth = MMOY.MachineOperationMonth");
            sql.Append(" AND MMOOC.MachineOperationYear = MMOY.MachineOperationYear");
            sql.Append(" INNER JOIN M_MachineOperationStandardCategories MMOSC");
            sql.Append(" ON MMOSC.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MMOSC.MachineOperationOrdererCategoryCode = MMOOC.MachineOperationOrdererCategoryCode");
            sql.Append(" AND MMOSC.MachineOperationRevision = MMOOC.MachineOperationRevision");
            sql.Append(" AND MMOSC.MachineOperationMonth = MMOOC.MachineOperationMonth");
            sql.Append(" AND MMOSC.MachineOperationYear = MMOOC.MachineOperationYear");
            sql.Append(" WHERE MMOY.Enabled = True");
            sql.Append(" ORDER BY CONCAT(MMOY.MachineOperationYear, MMOY.MachineOperationMonth) DESC, MMOY.MachineOperationRevision DESC");

            return Connection.Query<MachineOperationYearsDBEntity>(sql.ToString(), new { MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode }).ToList();
        }

        /// <summary>
        /// The INSERT names no columns, so the six values fill the table's columns by position and
        /// must stay in the table's column order. Returns 1 when the row is added; a rejected row,
        /// such as a duplicate key, surfaces as an exception.
        /// </summary>
        public int Insert(MachineOperationYearsDBEntity entity)
        {
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_MachineOperationYears");
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            return Connection.Execute(sql.ToString(),
                              new
                              {
                                  MachineOperationYear = entity.MachineOperationYear,
                                  MachineOperationMonth = entity.MachineOperationMonth,
                                  MachineOperationRevision = entity.MachineOperationRevision,
                                  Enabled = entity.Enabled,
                                  UpdateUserCode = entity.UpdateUserCode,
                                  UpdateTimestamp = entity.UpdateTimestamp
                              });
        }

        /// <summary>
        /// Removes the rows matching all three key parts, whether enabled or not. Returns how many
        /// were removed, and 0 when none matched.
        /// </summary>
        public int Delete(string machineOperationYear, string machineOperationMonth, short machineOperationRevision)
        {
            var sql = new StringBuilder();

            sql.Append("DELETE FROM M_MachineOperationYears");
            sql.Append(" WHERE MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationYear = @MachineOperationYear");

            return Connection.Execute(sql.ToString(),
                              new
                              {
                                  MachineOperationYear = machineOperationYear,
                                  MachineOperationMonth = machineOperationMonth,
                                  MachineOperationRevision = machineOperationRevision
                              });
        }

    }
}
