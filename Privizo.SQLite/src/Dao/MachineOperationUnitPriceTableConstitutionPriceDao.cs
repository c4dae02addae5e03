/*
 * Bulk-inserts the price settings of constitution rows. Each row is keyed by machine operation
 * code and constitution sequence and holds an input type, a formula and a round formula.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    public class MachineOperationUnitPriceTableConstitutionPriceDao : Bases.BaseDao
    {
        public MachineOperationUnitPriceTableConstitutionPriceDao(SQLiteConnection connection) :
            base(connection)
        { }

        public MachineOperationUnitPriceTableConstitutionPriceDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        /// <summary>
        /// The placeholders follow the table's column order, since VALUES names no columns. The
        /// unawaited task must finish before the transaction is committed or disposed.
        /// </summary>
        public Task<int> Insert(IList<MachineOperationUnitPriceTableConstitutionPriceDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationUnitPriceTableConstitutionPrices");
            sql.Append(" VALUES(");
            sql.Append("    @MachineOperationCode,");
            sql.Append("    @ConstitutionSequence,");
            sql.Append("    @InputType,");
            sql.Append("    @Formula,");
            sql.Append("    @RoundFormula)");
            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
