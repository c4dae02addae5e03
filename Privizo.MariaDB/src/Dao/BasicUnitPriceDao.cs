/*
 * Reads and writes rows of the M_BasicUnitPrices table through Dapper, using the MySqlConnection
 * passed to the base class. Every method works on one set of rows picked out by year, month,
 * revision and category code. Select reads the enabled rows of a set, and Insert and
 * InsertOnDuplicateKeyUpdate add one row whose DisplayOrder the database numbers within that set.
 * Delete clears a set, and the three InsertFrom methods fill a set by calling stored procedures.
 * Each call builds its SQL afresh and returns mapped entities or the server's row count; the only
 * state is the shared connection.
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
    /// Sealed data-access class with no fields of its own; every query goes through the Connection
    /// member it inherits from BaseDao.
    /// </summary>
    public sealed class BasicUnitPriceDao : BaseDao
    {
        /// <summary>
        /// Hands the connection to BaseDao, whose Connection member every method here uses.
        /// </summary>
        public BasicUnitPriceDao(MySqlConnection connection)
            : base(connection)
        {

        }
        /// <summary>
        /// Returns the enabled rows of one set, matched on all four key parts; when nothing
        /// matches, Dapper yields no rows and the caller gets an empty list rather than null.
        /// </summary>
        public List<BasicUnitPriceDBEntity> Select(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode
        )
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT");
            // Each alias repeats the column name so Dapper can map the column onto the
            // BasicUnitPriceDBEntity property of the same name; renaming an alias without the
            // property would leave that property at its default.
            strSql.Append(" MBUP.BasicUnitPriceYear AS BasicUnitPriceYear,");
            strSql.Append(" MBUP.BasicUnitPriceMonth AS BasicUnitPriceMonth,");
            strSql.Append(" MBUP.BasicUnitPriceRevision AS BasicUnitPriceRevision,");
            strSql.Append(" MBUP.BasicUnitPriceCategoryCode AS BasicUnitPriceCategoryCode,");
            strSql.Append(" MBUP.BasicUnitPriceCode AS BasicUnitPriceCode,");
            strSql.Append(" MBUP.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
            strSql.Append(" MBUP.BasicUnitPriceName AS BasicUnitPriceName,");
            strSql.Append(" MBUP.BasicUnitPriceNameKana AS BasicUnitPriceNameKana,");
            strSql.Append(" MBUP.BasicUnitPriceNameAlias AS BasicUnitPriceNameAlias,");
            strSql.Append(" MBUP.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
            strSql.Append(" MBUP.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            strSql.Append(" MBUP.DisplayOrder AS DisplayOrder,");
            strSql.Append(" MBUP.Enabled AS Enabled,");
            strSql.Append(" MBUP.UpdateUserCode AS UpdateUserCode,");
            strSql.Append(" MBUP.UpdateTimestamp AS UpdateTimestamp");
            strSql.Append(" FROM M_BasicUnitPrices MBUP");
            // Disabled rows are hidden here, but Delete and the DisplayOrder subqueries below
            // ignore Enabled, so rows missing from Select can still be removed or affect
            // numbering.
            strSql.Append(" WHERE MBUP.Enabled = True");
            strSql.Append(" AND MBUP.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            strSql.Append(" AND MBUP.BasicUnitPriceRevision = @BasicUnitPriceRevision");
            strSql.Append(" AND MBUP.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            strSql.Append(" AND MBUP.BasicUnitPriceYear = @BasicUnitPriceYear");
            // Dapper binds parameters by property name, so each property name must match its @
            // placeholder in the SQL exactly.
            var queryParameter = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
            };
            // ToList runs the query immediately, so the reader is closed before the method
            // returns.
            return Connection.Query<BasicUnitPriceDBEntity>(strSql.ToString(), queryParameter).ToList();
        }
        /// <summary>
        /// Adds one row and returns the affected-row count, normally 1. VALUES has no column list,
        /// so the placeholders must follow the table's physical column order; if a column is added
        /// or reordered, values land in the wrong columns or the statement fails.
        /// </summary>
        public int Insert(BasicUnitPriceDBEntity entity)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("INSERT INTO M_BasicUnitPrices");
            strSql.Append(" VALUES(");
            strSql.Append(" @BasicUnitPriceYear,");
            strSql.Append(" @BasicUnitPriceMonth,");
            strSql.Append(" @BasicUnitPriceRevision,");
            strSql.Append(" @BasicUnitPriceCategoryCode,");
            strSql.Append(" @BasicUnitPriceCode,");
            strSql.Append(" @BasicUnitPriceDisplayCode,");
            strSql.Append(" @BasicUnitPriceName,");
            strSql.Append(" @BasicUnitPriceNameKana,");
            strSql.Append(" @BasicUnitPriceNameAlias,");
            strSql.Append(" @BasicUnitPriceStandardName,");
            strSql.Append(" @BasicUnitPriceAggregateCategoryCode,");
            // DisplayOrder is always computed by the database, and the entity's own DisplayOrder
            // is never sent. The value is the highest DisplayOrder in the same set plus one. For
            // example, existing orders 1, 2 and 5 give 6. An empty set makes MAX return NULL, NULL
            // + 1 stays NULL, and COALESCE turns it into 1.
            strSql.Append(" (SELECT");
            strSql.Append(" COALESCE(MAX(MBUP.DisplayOrder) + 1, 1) AS DisplayOrder");
            strSql.Append(" FROM M_BasicUnitPrices MBUP");
            strSql.Append(" WHERE MBUP.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            strSql.Append(" AND MBUP.BasicUnitPriceRevision = @BasicUnitPriceRevision");
            strSql.Append(" AND MBUP.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            // The subquery has no Enabled filter, so disabled rows in the set still count toward
            // the maximum.
            strSql.Append(" AND MBUP.BasicUnitPriceYear = @BasicUnitPriceYear),");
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
                BasicUnitPriceDisplayCode = entity.BasicUnitPriceDisplayCode,
                BasicUnitPriceName = entity.BasicUnitPriceName,
                BasicUnitPriceNameKana = entity.BasicUnitPriceNameKana,
                BasicUnitPriceNameAlias = entity.BasicUnitPriceNameAlias,
                BasicUnitPriceStandardName = entity.BasicUnitPriceStandardName,
                BasicUnitPriceAggregateCategoryCode = entity.BasicUnitPriceAggregateCategoryCode,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };
            // Dapper returns the affected-row count reported by the server.
            return Connection.Execute(strSql.ToString(), queryParameter);
        }
        /// <summary>
        /// Inserts a row or, when the insert hits an existing unique or primary key, updates that
        /// row instead. The same positional VALUES order as Insert applies. The return value is
        /// MySQL's count for this statement: 1 when a row is inserted and 2 when an existing row is
        /// changed.
        /// </summary>
        public int InsertOnDuplicateKeyUpdate(BasicUnitPriceDBEntity entity)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("INSERT INTO M_BasicUnitPrices");
            strSql.Append(" VALUES(");
            strSql.Append(" @BasicUnitPriceYear,");
            strSql.Append(" @BasicUnitPriceMonth,");
            strSql.Append(" @BasicUnitPriceRevision,");
            strSql.Append(" @BasicUnitPriceCategoryCode,");
            strSql.Append(" @BasicUnitPriceCode,");
            strSql.Append(" @BasicUnitPriceDisplayCode,");
            strSql.Append(" @BasicUnitPriceName,");
            strSql.Append(" @BasicUnitPriceNameKana,");
            strSql.Append(" @BasicUnitPriceNameAlias,");
            strSql.Append(" @BasicUnitPriceStandardName,");
            strSql.Append(" @BasicUnitPriceAggregateCategoryCode,");
            // Same numbering as Insert: MAX + 1 within the set, or 1 for an empty set. It only
            // takes effect when a new row is inserted.
            strSql.Append(" ( SELECT");
            strSql.Append(" COALESCE( MAX( MBUP.DisplayOrder ) + 1, 1 ) AS DisplayOrder");
            strSql.Append(" FROM M_BasicUnitPrices MBUP");
            strSql.Append(" WHERE MBUP.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            strSql.Append(" AND MBUP.BasicUnitPriceRevision = @BasicUnitPriceRevision");
            strSql.Append(" AND MBUP.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            strSql.Append(" AND MBUP.BasicUnitPriceYear = @BasicUnitPriceYear ),");
            strSql.Append(" @Enabled,");
            strSql.Append(" @UpdateUserCode,");
            strSql.Append(" @UpdateTimestamp )");
            // Only the columns listed here are overwritten on a duplicate. Year, month, revision,
            // category code, BasicUnitPriceCode and DisplayOrder keep their stored values, so an
            // existing row keeps its position in the display order.
            strSql.Append(" ON DUPLICATE KEY UPDATE");
            strSql.Append(" BasicUnitPriceDisplayCode = @BasicUnitPriceDisplayCode,");
            strSql.Append(" BasicUnitPriceName = @BasicUnitPriceName,");
            strSql.Append(" BasicUnitPriceNameKana = @BasicUnitPriceNameKana,");
            strSql.Append(" BasicUnitPriceNameAlias = @BasicUnitPriceNameAlias,");
            strSql.Append(" BasicUnitPriceStandardName = @BasicUnitPriceStandardName,");
            strSql.Append(" BasicUnitPriceAggregateCategoryCode = @BasicUnitPriceAggregateCategoryCode,");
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
                BasicUnitPriceDisplayCode = entity.BasicUnitPriceDisplayCode,
                BasicUnitPriceName = entity.BasicUnitPriceName,
                BasicUnitPriceNameKana = entity.BasicUnitPriceNameKana,
                BasicUnitPriceNameAlias = entity.BasicUnitPriceNameAlias,
                BasicUnitPriceStandardName = entity.BasicUnitPriceStandardName,
                BasicUnitPriceAggregateCategoryCode = entity.BasicUnitPriceAggregateCategoryCode,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };
            return Connection.Execute(strSql.ToString(), queryParameter);
        }
        /// <summary>
        /// Fills a set by running the stored procedure named below. The first four arguments name
        /// the target set; the CRI and ERA groups name source rows by year, month, revision and
        /// district code. Each anonymous-object property becomes a procedure parameter of the same
        /// name, so names must match the procedure's parameter list. Returns the row count the
        /// server reports for the call.
        /// </summary>
        public int InsertFromCRIBasicUnitPrices(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision,
            string criBasicUnitPriceDistrictCode,
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            short eraBasicUnitPriceRevision,
            string eraBasicUnitPriceDistrictCode,
            int updateUserCode,
            System.DateTime updateTimestamp
        )
        {
            // With CommandType.StoredProcedure this string is the procedure name, not SQL text.
            string strSql = "InsertBasicUnitPricesFromCRIBasicUnitPrices";
            var queryParameter = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                CRIBasicUnitPriceYear = criBasicUnitPriceYear,
                CRIBasicUnitPriceMonth = criBasicUnitPriceMonth,
                CRIBasicUnitPriceRevision = criBasicUnitPriceRevision,
                CRIBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode,
                ERABasicUnitPriceYear = eraBasicUnitPriceYear,
                ERABasicUnitPriceMonth = eraBasicUnitPriceMonth,
                ERABasicUnitPriceRevision = eraBasicUnitPriceRevision,
                ERABasicUnitPriceDistrictCode = eraBasicUnitPriceDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp,
            };
            // Dapper's commandTimeout is in seconds, so the call may run for up to 1000 seconds
            // before the client gives up, instead of the connector's default command timeout.
            return Connection.Execute(strSql, queryParameter, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }
        /// <summary>
        /// Same calling pattern as InsertFromCRIBasicUnitPrices, but it runs a different procedure
        /// and adds ERAMagazineCode to the parameters. The CRI and ERA source keys are both passed
        /// even though the procedure name refers to ERA.
        /// </summary>
        public int InsertFromERABasicUnitPrices(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision,
            string criBasicUnitPriceDistrictCode,
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            short eraBasicUnitPriceRevision,
            string eraBasicUnitPriceDistrictCode,
            string eraMagazineCode,
            int updateUserCode,
            System.DateTime updateTimestamp
        )
        {
            // Procedure name; it must exist in the connected database or Execute throws.
            string strSql = "InsertBasicUnitPricesFromERABasicUnitPrices";
            var queryParameter = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
                CRIBasicUnitPriceYear = criBasicUnitPriceYear,
                CRIBasicUnitPriceMonth = criBasicUnitPriceMonth,
                CRIBasicUnitPriceRevision = criBasicUnitPriceRevision,
                CRIBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode,
                ERABasicUnitPriceYear = eraBasicUnitPriceYear,
                ERABasicUnitPriceMonth = eraBasicUnitPriceMonth,
                ERABasicUnitPriceRevision = eraBasicUnitPriceRevision,
                ERABasicUnitPriceDistrictCode = eraBasicUnitPriceDistrictCode,
                ERAMagazineCode = eraMagazineCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp,
            };
            // Same 1000-second timeout as the other stored-procedure calls.
            return Connection.Execute(strSql, queryParameter, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }
        /// <summary>
        /// Fills a set from the procedure below, passing only the target set and one machine-loss
        /// source key of year, month, revision and district code.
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
            int updateUserCode,
            System.DateTime updateTimestamp
        )
        {
            string strSql = "InsertBasicUnitPricesFromERAMachineLosses";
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
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp,
            };
            // Runs as a stored procedure with a 1000-second timeout and returns the reported row
            // count.
            return Connection.Execute(strSql, queryParameter, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }
        /// <summary>
        /// Removes every row of the set, across all BasicUnitPriceCode values and whether enabled
        /// or not. It returns how many rows were deleted, or 0 when the set is empty. Rows in
        /// M_BasicUnitPriceDetails are not touched by this statement.
        /// </summary>
        public int Delete(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode
        )
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("DELETE FROM M_BasicUnitPrices");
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
