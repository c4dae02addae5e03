/*
 * Reads and writes the machine-operation master table M_MachineOperations. SetSelectAllSQL writes
 * the shared fifteen-column SELECT, and each lookup appends its own WHERE clause, so a column
 * added there appears in every read at once. Select expects a unique operation code, the
 * display-code and name lookups may return several rows, and SelectAll loads the whole table.
 * Insert writes a list of entities positionally through DaoExtension.ExecuteAsync under the DAO's
 * transaction.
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
    public class MachineOperationDao : BaseDao
    {
        public MachineOperationDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// Appends the column list and the FROM clause with no trailing space or WHERE, so each
        /// caller's appended condition must begin with a leading space, as every one here does.
        /// </summary>
        private void SetSelectAllSQL(StringBuilder query)
        {
            query.Append("SELECT");
            query.Append(" MachineOperationCode,");
            query.Append(" MachineOperationDisplayCode,");
            query.Append(" MachineOperationName,");
            query.Append(" MachineOperationNameKana,");
            query.Append(" MachineOperationNameAlias,");
            query.Append(" MachineOperationStandardName,");
            query.Append(" PriceTableType,");
            query.Append(" QuantitySurveyFormula,");
            query.Append(" UnitFormula,");
            query.Append(" UnitPriceRoundFormula,");
            query.Append(" Document,");
            query.Append(" UpdateDate,");
            query.Append(" StatementYearMonth,");
            query.Append(" Remarks,");
            query.Append(" DisplayOrder");
            query.Append(" FROM M_MachineOperations");
        }

        public MachineOperationDBEntity Select(string machineOperationCode)
        {
            var sql = new StringBuilder();
            SetSelectAllSQL(sql);
            sql.Append(" WHERE MachineOperationCode = @MachineOperationCode");
            var param = new { MachineOperationCode = machineOperationCode };
            var query = Connection.Query<MachineOperationDBEntity>(sql.ToString(), param);
            var list = query.ToList();
            // Zero rows and duplicate rows are treated alike: for example, two rows sharing the
            // code give a Count of 2 and null is returned, so a null result does not prove that
            // the code is absent.
            if (list.Count != 1)
            {
                return null;
            }

            return list[0];
        }

        /// <summary>
        /// Display codes are not assumed unique here, so every matching row is returned; an unknown
        /// display code gives an empty sequence.
        /// </summary>
        public IEnumerable<MachineOperationDBEntity> SelectFromDisplayCode(string displayCode)
        {
            var sql = new StringBuilder();
            SetSelectAllSQL(sql);
            sql.Append(" WHERE MachineOperationDisplayCode = @MachineOperationDisplayCode");
            var param = new { MachineOperationDisplayCode = displayCode };
            return Connection.Query<MachineOperationDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// Names are matched exactly and may repeat, so this can return several operations or none.
        /// </summary>
        public IEnumerable<MachineOperationDBEntity> SelectFromName(string name)
        {
            var sql = new StringBuilder();
            SetSelectAllSQL(sql);
            sql.Append(" WHERE MachineOperationName = @MachineOperationName");
            var param = new { MachineOperationName = name };
            return Connection.Query<MachineOperationDBEntity>(sql.ToString(), param); 
        }

        public IEnumerable<MachineOperationDBEntity> SelectAll()
        {
            var sql = new StringBuilder();
            SetSelectAllSQL(sql);
            // The result is copied into a List before returning, so the caller receives a concrete
            // list holding every row of the table.
            return Connection.Query<MachineOperationDBEntity>(sql.ToString()).ToList();
        }

        public Task<int> Insert(IList<MachineOperationDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperations");
            // The fifteen parameters bind by position and must match the table's column order,
            // which here is the same order that SetSelectAllSQL reads.
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @MachineOperationDisplayCode,");
            sql.Append(" @MachineOperationName,");
            sql.Append(" @MachineOperationNameKana,");
            sql.Append(" @MachineOperationNameAlias,");
            sql.Append(" @MachineOperationStandardName,");
            sql.Append(" @PriceTableType,");
            sql.Append(" @QuantitySurveyFormula,");
            sql.Append(" @UnitFormula,");
            sql.Append(" @UnitPriceRoundFormula,");
            sql.Append(" @Document,");
            sql.Append(" @UpdateDate,");
            sql.Append(" @StatementYearMonth,");
            sql.Append(" @Remarks,");
            sql.Append(" @DisplayOrder)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
