/*
 * Bulk-inserts the constitution rows of machine-operation unit-price tables. These are the rows
 * that the extension query joins the quantity, unit price, price and rate settings onto, by
 * machine operation code and constitution sequence.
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
    public class MachineOperationUnitPriceTableConstitutionDao : Bases.BaseDao
    {
        public MachineOperationUnitPriceTableConstitutionDao(SQLiteConnection connection) :
            base(connection)
        { }

        public MachineOperationUnitPriceTableConstitutionDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        /// <summary>
        /// The fourteen placeholders follow the table's column order because VALUES names no
        /// columns. Adding or reordering a table column means changing this list, and the entity's
        /// property names must match the placeholder names. The returned task must be awaited
        /// before the transaction ends.
        /// </summary>
        public Task<int> Insert(IList<MachineOperationUnitPriceTableConstitutionDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationUnitPriceTableConstitutions");
            sql.Append(" VALUES(");
            sql.Append("    @MachineOperationCode,");
            sql.Append("    @ConstitutionSequence,");
            sql.Append("    @ConstitutionName,");
            sql.Append("    @ConstitutionStandardName,");
            sql.Append("    @Unit,");
            sql.Append("    @Quantity,");
            sql.Append("    @Summary,");
            sql.Append("    @ReferenceType,");
            sql.Append("    @ReferenceCodeFormula,");
            sql.Append("    @ConstitutionNameFormula,");
            sql.Append("    @ConstitutionStandardNameFormula,");
            sql.Append("    @UnitFormula,");
            sql.Append("    @HiddenFormula,");
            sql.Append("    @DisplayOrder)");
            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
