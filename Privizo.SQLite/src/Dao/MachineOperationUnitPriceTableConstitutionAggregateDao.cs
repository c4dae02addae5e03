/*
 * Reads and bulk-inserts rows of M_MachineOperationUnitPriceTableConstitutionAggregates. Each row
 * pairs a machine operation code with a constitution aggregate sequence and a constitution
 * sequence. Reading needs only a connection, while Insert passes the base class Transaction set
 * through the second constructor.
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
    public class MachineOperationUnitPriceTableConstitutionAggregateDao : Bases.BaseDao
    {
        public MachineOperationUnitPriceTableConstitutionAggregateDao(SQLiteConnection connection) :
            base(connection)
        { }

        public MachineOperationUnitPriceTableConstitutionAggregateDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        /// <summary>
        /// This returns every row for the given code in whatever order SQLite yields them, because
        /// the query has no ORDER BY. An unknown code gives an empty sequence.
        /// </summary>
        public IEnumerable<MachineOperationUnitPriceTableConstitutionAggregateDBEntity> SelectList(string machineOperationCode)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append("    MMOUPTCA.MachineOperationCode                   AS    MachineOperationCode,");
            sql.Append("    MMOUPTCA.ConstitutionAggregateSequence          AS    ConstitutionAggregateSequence,");
            sql.Append("    MMOUPTCA.ConstitutionSequence                   AS    ConstitutionSequence");
            sql.Append(" FROM    M_MachineOperationUnitPriceTableConstitutionAggregates MMOUPTCA");
            sql.Append(" WHERE   MMOUPTCA.MachineOperationCode = @MachineOperationCode");

            var param = new
            {
                MachineOperationCode = machineOperationCode
            };

            return Connection.Query<MachineOperationUnitPriceTableConstitutionAggregateDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// The VALUES clause names no columns, so the three placeholders must stay in the table's
        /// column order. The whole list goes in as the parameter object, and the task is returned
        /// unawaited, so the caller must await it before committing or disposing the transaction.
        /// </summary>
        public Task<int> Insert(IList<MachineOperationUnitPriceTableConstitutionAggregateDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationUnitPriceTableConstitutionAggregates");
            sql.Append(" VALUES(");
            sql.Append("    @MachineOperationCode,");
            sql.Append("    @ConstitutionAggregateSequence,");
            sql.Append("    @ConstitutionSequence)");
            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
