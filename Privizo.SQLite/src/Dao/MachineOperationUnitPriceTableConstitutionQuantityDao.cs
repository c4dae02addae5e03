/*
 * Bulk-inserts the quantity settings of constitution rows, keyed by machine operation code and
 * constitution sequence. Unlike the price, unit price and rate tables, this table also stores a
 * round setting kind.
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
    public class MachineOperationUnitPriceTableConstitutionQuantityDao : Bases.BaseDao
    {
        public MachineOperationUnitPriceTableConstitutionQuantityDao(SQLiteConnection connection) :
            base(connection)
        { }

        public MachineOperationUnitPriceTableConstitutionQuantityDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        /// <summary>
        /// The six placeholders must match the table's column order, with RoundSettingKind between
        /// Formula and RoundFormula. The returned task must be awaited before the transaction ends.
        /// </summary>
        public Task<int> Insert(IList<MachineOperationUnitPriceTableConstitutionQuantityDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationUnitPriceTableConstitutionQuantities");
            sql.Append(" VALUES(");
            sql.Append("    @MachineOperationCode,");
            sql.Append("    @ConstitutionSequence,");
            sql.Append("    @InputType,");
            sql.Append("    @Formula,");
            sql.Append("    @RoundSettingKind,");
            sql.Append("    @RoundFormula)");
            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
