/*
 * Bulk-inserts the rate settings of constitution rows. Each row is keyed by machine operation code
 * and constitution sequence and holds an input type, a formula and a round formula.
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
    public class MachineOperationUnitPriceTableConstitutionRateDao : Bases.BaseDao
    {
        public MachineOperationUnitPriceTableConstitutionRateDao(SQLiteConnection connection) :
            base(connection)
        { }

        public MachineOperationUnitPriceTableConstitutionRateDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        /// <summary>
        /// VALUES names no columns, so the five placeholders must keep the table's column order.
        /// The caller has to await the returned task before committing or disposing the
        /// transaction.
        /// </summary>
        public Task<int> Insert(IList<MachineOperationUnitPriceTableConstitutionRateDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationUnitPriceTableConstitutionRates");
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
