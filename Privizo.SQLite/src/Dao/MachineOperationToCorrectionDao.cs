/*
 * Manages the link rows between machine operations and corrections in
 * C_MachineOperationsToCorrections, each carrying a default setting and a default setting value.
 * SelectList returns one operation's links, with aliases that match
 * MachineOperationToCorrectionDBEntity property names. Insert writes a list of links through
 * DaoExtension.ExecuteAsync under the DAO's transaction.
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
    public class MachineOperationToCorrectionDao : BaseDao
    {
        public MachineOperationToCorrectionDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationToCorrectionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// All links for the given operation code are returned unordered; an operation with no
        /// linked corrections yields an empty sequence.
        /// </summary>
        public IEnumerable<MachineOperationToCorrectionDBEntity> SelectList(string machineOperationCode)
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            // Each column is aliased to its own name, so the result columns carry exactly the
            // names that Dapper matches to properties.
            query.Append(" CMOTC.MachineOperationCode AS MachineOperationCode,");
            query.Append(" CMOTC.CorrectionCode AS CorrectionCode,");
            query.Append(" CMOTC.DefaultSetting AS DefaultSetting,");
            query.Append(" CMOTC.DefaultSettingValue AS DefaultSettingValue");
            query.Append(" FROM C_MachineOperationsToCorrections CMOTC");
            query.Append(" WHERE CMOTC.MachineOperationCode = @MachineOperationCode");
            var param = new { MachineOperationCode = machineOperationCode };
            return Connection.Query<MachineOperationToCorrectionDBEntity>(query.ToString(), param);
        }

        public Task<int> Insert(IList<MachineOperationToCorrectionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO C_MachineOperationsToCorrections");
            // Positional VALUES: the four parameters must match the link table's column order.
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @CorrectionCode,");
            sql.Append(" @DefaultSetting,");
            sql.Append(" @DefaultSettingValue)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
