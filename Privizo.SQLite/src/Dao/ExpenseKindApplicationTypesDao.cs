/*
 * Reads the application-type rows stored for one expense kind code in
 * M_ExpenseKindApplicationTypes, using Dapper on the connection given to the constructor; the
 * class only reads, so it takes no transaction.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// DAO for ExpenseKindApplicationTypes.
    /// </summary>
    public class ExpenseKindApplicationTypesDao : Bases.BaseDao
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        public ExpenseKindApplicationTypesDao(SQLiteConnection connection) : base(connection) { }

        /// <summary>
        /// Select.
        /// </summary>
        /// <param name="expenseKindCode"> ExpenseKindCode. </param>
        /// <returns> Entities. </returns>
        public IEnumerable<ExpenseKindApplicationTypeDBEntity> Select(string expenseKindCode)
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" ExpenseKindCode,");
            sql.Append(" Sequence,");
            sql.Append(" ApplicationTypeName");
            sql.Append(" FROM M_ExpenseKindApplicationTypes");
            // The code is bound as a parameter rather than spliced into the text. A code with no
            // rows gives an empty sequence, and with no ORDER BY the rows come back in SQLite's
            // own order, so callers that need Sequence order must sort them.
            sql.Append(" WHERE ExpenseKindCode = @ExpenseKindCode");

            var param = new
            {
                ExpenseKindCode = expenseKindCode,
            };

            return Connection.Query<ExpenseKindApplicationTypeDBEntity>(sql.ToString(), param);
        }
    }
}
