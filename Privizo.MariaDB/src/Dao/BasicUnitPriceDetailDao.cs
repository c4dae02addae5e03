/*
 * Reads and writes rows of M_BasicUnitPriceDetails through Dapper, with sets keyed by year, month,
 * revision and category code and, within a set, by BasicUnitPriceCode plus a sequence number.
 * Select returns a set's enabled detail rows, and Delete clears a set. Insert appends a row whose
 * sequence the database numbers per BasicUnitPriceCode. InsertOnDuplicateKeyUpdate writes with
 * sequence fixed at 1, and InsertFromERAMachineLosses fills a set through a stored procedure.
 * Calls share only the inherited connection and return entities or row counts.
 */
using Privizo.MariaDB.DBEntities;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Dapper;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// Sealed data-access class with no fields of its own; all SQL runs on the Connection inherited
    /// from BaseDao.
    /// </summary>
    public sealed class BasicUnitPriceDetailDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao, whose Connection member every method below uses.
        /// </summary>
        public BasicUnitPriceDetailDao(MySqlConnection connection)
            : base(connection)
        {

        }
        /// <summary>
        /// Returns the enabled detail rows of one set for every BasicUnitPriceCode in it; an empty
        /// list, not null, when none match. No ORDER BY is given, so row order is whatever the
        /// server returns.
        /// </summary>
        public List<BasicUnitPriceDetailDBEntity> Select(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode
        )
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT");
            strSql.Append(" MBUPD.BasicUnitPriceYear AS BasicUnitPriceYear,");
            strSql.Append(" MBUPD.BasicUnitPriceMonth AS BasicUnitPriceMonth,");
            strSql.Append(" MBUPD.BasicUnitPriceRevision AS BasicUnitPriceRevision,");
            strSql.Append(" MBUPD.BasicUnitPriceCategoryCode AS BasicUnitPriceCategoryCode,");
            strSql.Append(" MBUPD.BasicUnitPriceCode AS BasicUnitPriceCode,");
            // The sequence is the per-code counter that Insert fills in, so several detail rows
            // can share one BasicUnitPriceCode.
            strSql.Append(" MBUPD.BasicUnitPriceSequence AS BasicUnitPriceSequence,");
            strSql.Append(" MBUPD.BasicUnitPriceType AS BasicUnitPriceType,");
            strSql.Append(" MBUPD.Unit AS Unit,");
            strSql.Append(" MBUPD.UnitPrice AS UnitPrice,");
            strSql.Append(" MBUPD.UnitPriceType AS UnitPriceType,");
            strSql.Append(" MBUPD.IsNotSiteClosingCorrectionTarget AS IsNotSiteClosingCorrectionTarget,");
            strSql.Append(" MBUPD.Document AS Document,");
            strSql.Append(" MBUPD.SelectionUnitPrice AS SelectionUnitPrice,");
            strSql.Append(" MBUPD.UpdateDate AS UpdateDate,");
            strSql.Append(" MBUPD.Remarks AS Remarks,");
            strSql.Append(" MBUPD.Enabled AS Enabled,");
            strSql.Append(" MBUPD.UpdateUserCode AS UpdateUserCode,");
            strSql.Append(" MBUPD.UpdateTimestamp AS UpdateTimestamp");
            strSql.Append(" FROM M_BasicUnitPriceDetails MBUPD");
            // Only enabled rows are returned. Delete and the sequence subquery in Insert do not
            // filter on Enabled.
            strSql.Append(" WHERE MBUPD.Enabled = True");
            strSql.Append(" AND MBUPD.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            strSql.Append(" AND MBUPD.BasicUnitPriceRevision = @BasicUnitPriceRevision");
            strSql.Append(" AND MBUPD.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            strSql.Append(" AND MBUPD.BasicUnitPriceYear = @BasicUnitPriceYear");
            var queryParameter = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
            };
            // ToList materializes the rows before returning.
            return Connection.Query<BasicUnitPriceDetailDBEntity>(strSql.ToString(), queryParameter).ToList();
        }
        /// <summary>
        /// Appends one detail row and returns the affected-row count. VALUES is positional, so
        /// placeholder order must match the table's column order. The entity's own sequence value
        /// is not used.
        /// </summary>
        public int Insert(BasicUnitPriceDetailDBEntity entity)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("INSERT INTO M_BasicUnitPriceDetails");
            strSql.Append(" VALUES(");
            strSql.Append(" @BasicUnitPriceYear,");
            strSql.Append(" @BasicUnitPriceMonth,");
            strSql.Append(" @BasicUnitPriceRevision,");
            strSql.Append(" @BasicUnitPriceCategoryCode,");
            strSql.Append(" @BasicUnitPriceCode,");
            // The sequence counts per BasicUnitPriceCode within the set: the highest existing
            // sequence for that code plus one. For example, sequences 1 and 2 for a code give 3,
            // while a code with no rows gets MAX = NULL and COALESCE turns it into 1. Disabled
            // rows are counted too.
            strSql.Append(" (SELECT");
            strSql.Append(" COALESCE(MAX(MBUPD.BasicUnitPriceSequence) + 1, 1) AS BasicUnitPriceSequence");
            strSql.Append(" FROM M_BasicUnitPriceDetails MBUPD");
            strSql.Append(" WHERE MBUPD.BasicUnitPriceCode = @BasicUnitPriceCode");
            strSql.Append(" AND MBUPD.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            strSql.Append(" AND MBUPD.BasicUnitPriceRevision = @BasicUnitPriceRevision");
            strSql.Append(" AND MBUPD.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            strSql.Append(" AND MBUPD.BasicUnitPriceYear = @BasicUnitPriceYear),");
            strSql.Append(" @BasicUnitPriceType,");
            strSql.Append(" @Unit,");
            strSql.Append(" @UnitPrice,");
            strSql.Append(" @UnitPriceType,");
            strSql.Append(" @IsNotSiteClosingCorrectionTarget,");
            strSql.Append(" @Document,");
            strSql.Append(" @SelectionUnitPrice,");
            strSql.Append(" @UpdateDate,");
            strSql.Append(" @Remarks,");
            strSql.Append(" @Enabled,");
            strSql.Append(" @UpdateUserCode,");
            strSql.Append(" @UpdateTimestamp)");
            var queryParameter = new
            {
                BasicUnitPriceYear = entity.BasicUnitPriceYear,
                BasicUnitPriceMonth = entity.BasicUnitPriceMonth,
                BasicUnitPriceRevision = entity.BasicUnitPriceRevision,
                BasicUnitPriceCategoryCode = entity.BasicUnitPriceCategoryCode,
                BasicUnitPriceCode = entity.BasicUnitPriceCode,
                BasicUnitPriceType = entity.BasicUnitPriceType ,
                Unit = entity.Unit,
                UnitPrice = entity.UnitPrice,
                UnitPriceType = entity.UnitPriceType,
                IsNotSiteClosingCorrectionTarget = entity.IsNotSiteClosingCorrectionTarget,
                Document = entity.Document,
                SelectionUnitPrice = entity.SelectionUnitPrice,
                UpdateDate = entity.UpdateDate,
                Remarks = entity.Remarks,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };
            return Connection.Execute(strSql.ToString(), queryParameter);
        }
        /// <summary>
        /// Inserts or updates one detail row. Unlike Insert, the sequence is always the literal 1,
        /// so each call targets the first row of a code. Any further rows for that code are never
        /// reached by this method. Returns MySQL's count: 1 for an insert, 2 for a changed row.
        /// </summary>
        public int InsertOnDuplicateKeyUpdate(BasicUnitPriceDetailDBEntity entity)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("INSERT INTO M_BasicUnitPriceDetails");
            strSql.Append(" VALUES(");
            strSql.Append(" @BasicUnitPriceYear,");
            strSql.Append(" @BasicUnitPriceMonth,");
            strSql.Append(" @BasicUnitPriceRevision,");
            strSql.Append(" @BasicUnitPriceCategoryCode,");
            strSql.Append(" @BasicUnitPriceCode,");
            // Fixed sequence value in the sixth column position; the entity's sequence is ignored.
            strSql.Append(" 1,");
            strSql.Append(" @BasicUnitPriceType,");
            strSql.Append(" @Unit,");
            strSql.Append(" @UnitPrice,");
            strSql.Append(" @UnitPriceType,");
            strSql.Append(" @IsNotSiteClosingCorrectionTarget,");
            strSql.Append(" @Document,");
            strSql.Append(" @SelectionUnitPrice,");
            strSql.Append(" @UpdateDate,");
            strSql.Append(" @Remarks,");
            strSql.Append(" @Enabled,");
            strSql.Append(" @UpdateUserCode,");
            strSql.Append(" @UpdateTimestamp)");
            // On a duplicate, only these columns are overwritten. The four set-key parts,
            // BasicUnitPriceCode and the sequence keep their stored values.
            strSql.Append(" ON DUPLICATE KEY UPDATE");
            strSql.Append(" BasicUnitPriceType = @BasicUnitPriceType,");
            strSql.Append(" Unit = @Unit,");
            strSql.Append(" UnitPrice = @UnitPrice,");
            strSql.Append(" UnitPriceType = @UnitPriceType,");
            strSql.Append(" IsNotSiteClosingCorrectionTarget = @IsNotSiteClosingCorrectionTarget,");
            strSql.Append(" Document = @Document,");
            strSql.Append(" SelectionUnitPrice = @SelectionUnitPrice,");
            strSql.Append(" UpdateDate = @UpdateDate,");
            strSql.Append(" Remarks = @Remarks,");
            strSql.Append(" Enabled = @Enabled,");
            strSql.Append(" UpdateUserCode = @UpdateUserCode,");
            strSql.Append(" UpdateTimestamp = @UpdateTimestamp");
            var queryParameter = new
            {
                BasicUnitPriceYear = entity.BasicUnitPriceYear,
                BasicUnitPriceMonth = entity.BasicUnitPriceMonth,
                BasicUnitPriceRevision = entity.BasicUnitPriceRevision,
                BasicUnitPriceCategoryCode = entity.BasicUnitPriceCategoryCode,
                BasicUnitPriceCode = entity.BasicUnitPriceCode,
                BasicUnitPriceType = entity.BasicUnitPriceType,
                Unit = entity.Unit,
                UnitPrice = entity.UnitPrice,
                UnitPriceType = entity.UnitPriceType,
                IsNotSiteClosingCorrectionTarget = entity.IsNotSiteClosingCorrectionTarget,
                Document = entity.Document,
                SelectionUnitPrice = entity.SelectionUnitPrice,
                UpdateDate = entity.UpdateDate,
                Remarks = entity.Remarks,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };
            return Connection.Execute(strSql.ToString(), queryParameter);
        }
        /// <summary>
        /// Fills detail rows of a set through a stored procedure, passing the target set, one
        /// machine-loss source key and an UpdateDate alongside the audit user and timestamp.
        /// Property names must equal the procedure's parameter names.
        /// </summary>
        public int InsertFromERAMachineLosses(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string eraMachineLossYear,
            string eraMachineLossMonth,
            short eraMachineLossRevision,
            string eraMachineLossDistrictCode,
            System.DateTime updateDate,
            int updateUserCode,
            System.DateTime updateTimestamp
        )
        {
            // The procedure name, sent as the command text because commandType is StoredProcedure.
            string strSql = "InsertBasicUnitPriceDetailsFromERAMachineLosses";
            var queryParameter = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                ERAMachineLossYear = eraMachineLossYear,
                ERAMachineLossMonth = eraMachineLossMonth,
                ERAMachineLossRevision = eraMachineLossRevision,
                ERAMachineLossDistrictCode = eraMachineLossDistrictCode,
                UpdateDate = updateDate,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp,
            };
            // The command timeout is 1000 seconds, in Dapper's seconds unit, and the method
            // returns the server's reported row count.
            return Connection.Execute(strSql, queryParameter, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }
        /// <summary>
        /// Deletes every detail row of the set for all codes and sequences, enabled or not, and
        /// returns the number removed. It uses the same four-part filter as
        /// BasicUnitPriceDao.Delete, but each statement touches only its own table.
        /// </summary>
        public int Delete(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode
        )
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("DELETE FROM M_BasicUnitPriceDetails");
            strSql.Append(" WHERE BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            strSql.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            strSql.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            strSql.Append(" AND BasicUnitPriceYear = @BasicUnitPriceYear");
            var queryParameter = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
            };
            return Connection.Execute(strSql.ToString(), queryParameter);
        }
    }
}
