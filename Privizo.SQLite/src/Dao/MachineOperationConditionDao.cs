/*
 * Writes condition tree rows into M_MachineOperationConditions, each linking a Node to its
 * ParentNode within a condition code of a machine operation. It only inserts. The condition
 * extension DAOs read these rows back, joined with selection values and input formulas.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    public class MachineOperationConditionDao : BaseDao
    {
        /// <summary>
        /// Only the transactional constructor exists, so every instance is built with a transaction
        /// object.
        /// </summary>
        public MachineOperationConditionDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction) { }

        public Task<int> Insert(IList<MachineOperationConditionDBEntity> entities, CancellationToken cancellationToken)
        {
            var builder = new StringBuilder();
            // The fourteen positional parameters must follow the table's column order. These are
            // the same columns the extension queries select from MMOC.
            builder.Append("INSERT INTO M_MachineOperationConditions");
            builder.Append(" VALUES(");
            builder.Append(" @MachineOperationCode,");
            builder.Append(" @ConditionCode,");
            builder.Append(" @Node,");
            builder.Append(" @ParentNode,");
            builder.Append(" @ConditionItemDisplayCode,");
            builder.Append(" @ConditionItemCode,");
            builder.Append(" @ConditionTitle,");
            builder.Append(" @ConditionTitleAlias,");
            builder.Append(" @InputType,");
            builder.Append(" @ConditionConvertData,");
            builder.Append(" @RecommendFormula,");
            builder.Append(" @CanNotPDFMatching,");
            builder.Append(" @Annotation,");
            builder.Append(" @DisplayOrder)");

            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
