/*
 * Reads and bulk-inserts the input settings of each correction code: a default value, a
 * placeholder and a check formula. SelectList returns all rows unfiltered, and Insert writes a
 * batch inside the constructor's transaction.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public class CorrectionInputValueDao : BaseDao
    {
        public CorrectionInputValueDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public CorrectionInputValueDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        public IEnumerable<CorrectionInputValueDBEntity> SelectList()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MCIV.CorrectionCode AS CorrectionCode,");
            sb.Append(" MCIV.DefaultInputValue AS DefaultInputValue,");
            sb.Append(" MCIV.PlaceHolderValue AS PlaceHolderValue,");
            sb.Append(" MCIV.InputCheckFormula AS InputCheckFormula");
            sb.Append(" FROM M_CorrectionInputValues MCIV");
            // Dapper's default buffered Query reads all rows into memory before it returns.
            return this.Connection.Query<CorrectionInputValueDBEntity>(sb.ToString());
        }

        public Task<int> Insert(
            IList<CorrectionInputValueDBEntity> entities, CancellationToken cancellationToken)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_CorrectionInputValues");
            // VALUES is positional, so adding or reordering a column in the table breaks this
            // insert until the parameter list matches.
            sb.Append(" VALUES(");
            sb.Append(" @CorrectionCode,");
            sb.Append(" @DefaultInputValue,");
            sb.Append(" @PlaceHolderValue,");
            sb.Append(" @InputCheckFormula)");
            // This call resolves to DaoExtension.ExecuteAsync because the fourth argument is a
            // CancellationToken. Dapper repeats the insert for each element.
            return this.Connection.ExecuteAsync(
                sb.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
