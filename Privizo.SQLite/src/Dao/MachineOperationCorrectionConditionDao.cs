/*
 * Loads and stores the correction conditions of a machine operation, each row carrying a condition
 * sequence, a target constitution sequence and three formula columns. Select maps the six columns
 * onto MachineOperationCorrectionConditionDBEntity by name, and Insert writes a whole list through
 * DaoExtension.ExecuteAsync within the DAO's transaction.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Data.SQLite;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    public class MachineOperationCorrectionConditionDao : BaseDao
    {
        public MachineOperationCorrectionConditionDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationCorrectionConditionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// Returns all correction conditions for one operation code without ordering, so callers
        /// that need CorrectionConditionSequence order must sort the rows themselves; an unmatched
        /// code gives an empty sequence.
        /// </summary>
        public IEnumerable<MachineOperationCorrectionConditionDBEntity> Select(string machineOperationCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MachineOperationCode,");
            sql.Append(" CorrectionConditionSequence,");
            sql.Append(" CorrectionTargetConstitutionSequence,");
            sql.Append(" CorrectionTargetBasicUnitPriceCodeFormula,");
            sql.Append(" CorrectionCodeFormula,");
            sql.Append(" CorrectionValueFormula");
            sql.Append(" FROM M_MachineOperationCorrectionConditions");
            sql.Append(" WHERE MachineOperationCode = @MachineOperationCode");
            var param = new { MachineOperationCode = machineOperationCode };
            return Connection.Query<MachineOperationCorrectionConditionDBEntity>(sql.ToString(), param);
        }

        public Task<int> Insert(IList<MachineOperationCorrectionConditionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationCorrectionConditions");
            // Positional VALUES: the six parameters must follow the table's column order exactly,
            // otherwise formulas would be stored in the wrong columns or the insert would fail on
            // a column-count mismatch.
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @CorrectionConditionSequence,");
            sql.Append(" @CorrectionTargetConstitutionSequence,");
            sql.Append(" @CorrectionTargetBasicUnitPriceCodeFormula,");
            sql.Append(" @CorrectionCodeFormula,");
            sql.Append(" @CorrectionValueFormula)");
            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
