/*
 * Reads, inserts, copies and deletes condition rows in M_MachineOperationConditions. The rows are
 * grouped by year, month, revision, orderer category code and standard category code, and within a
 * group by machine operation code, condition code and ParentNode. Statements are built in a
 * StringBuilder and run through Dapper on the Connection inherited from BaseDao. Insert chooses
 * the DisplayOrder numbering scope from the entity's ParentNode, whereas CopyInsert keeps the
 * DisplayOrder it is given. Delete removes all conditions of one machine operation code within a
 * group.
 */
using Dapper;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// M_機械・装置毎条件表
    /// </summary>
    public class MachineOperationConditionDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao; every statement in this class runs on that Connection,
        /// and nothing here opens or closes it.
        /// </summary>
        public MachineOperationConditionDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 機械・装置取得
        /// </summary>
        public List<MachineOperationConditionDBEntity> Select(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode)
        {
            // Matches on the five group keys only, so conditions of every machine operation code
            // in the group come back together. There is no ORDER BY, so the row order is whatever
            // the database returns. Callers that need DisplayOrder or parent grouping must sort
            // the list themselves.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MachineOperationYear,");
            sb.Append(" MachineOperationMonth,");
            sb.Append(" MachineOperationRevision,");
            sb.Append(" MachineOperationOrdererCategoryCode,");
            sb.Append(" MachineOperationStandardCategoryCode,");
            sb.Append(" MachineOperationCode,");
            sb.Append(" ConditionCode,");
            sb.Append(" Node,");
            sb.Append(" ParentNode,");
            sb.Append(" ConditionItemDisplayCode,");
            sb.Append(" ConditionItemCode,");
            sb.Append(" ConditionTitle,");
            sb.Append(" ConditionTitleAlias,");
            sb.Append(" InputType,");
            sb.Append(" ConditionConvertData,");
            sb.Append(" RecommendFormula,");
            sb.Append(" CanNotPDFMatching,");
            sb.Append(" Annotation,");
            sb.Append(" DisplayOrder,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");
            sb.Append(" FROM M_MachineOperationConditions");
            // The keys are listed in the reverse order from the other statements; the order of AND
            // terms does not change which rows match.
            sb.Append(" WHERE MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sb.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sb.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sb.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sb.Append(" AND MachineOperationYear = @MachineOperationYear");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // Dapper fills each entity property from the column of the same name; an empty group
            // yields an empty list.
            return Connection.Query<MachineOperationConditionDBEntity>(sb.ToString(), param).ToList();
        }

        /// <summary>
        /// 機械・装置毎条件表登録
        /// </summary>
        public int Insert(MachineOperationConditionDBEntity entity)
        {
            // The twenty-two values follow the table's column order because there is no column
            // list. Adding, removing or reordering a column in the table means this list must
            // change with it.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_MachineOperationConditions");
            sb.Append(" VALUES ");
            sb.Append("(@MachineOperationYear,");
            sb.Append(" @MachineOperationMonth,");
            sb.Append(" @MachineOperationRevision,");
            sb.Append(" @MachineOperationOrdererCategoryCode,");
            sb.Append(" @MachineOperationStandardCategoryCode,");
            sb.Append(" @MachineOperationCode,");
            sb.Append(" @ConditionCode,");
            sb.Append(" @Node,");
            sb.Append(" @ParentNode,");
            sb.Append(" @ConditionItemDisplayCode,");
            sb.Append(" @ConditionItemCode,");
            sb.Append(" @ConditionTitle,");
            sb.Append(" @ConditionTitleAlias,");
            sb.Append(" @InputType,");
            sb.Append(" @ConditionConvertData,");
            sb.Append(" @RecommendFormula,");
            sb.Append(" @CanNotPDFMatching,");
            sb.Append(" @Annotation,");
            // 親ノードが0の場合は、条件コードに関わらず同一のDisplayOrderで採番する
            if (entity.ParentNode == 0)
            {
                // In this branch, the next DisplayOrder is one more than the highest among rows
                // with the same ParentNode, machine operation code and group keys. It is 1 when
                // there are none. Example: ParentNode 0 rows under condition codes A and B hold
                // orders 1 and 2, so a new ParentNode 0 row under condition C gets 3.
                sb.Append(" (SELECT");
                sb.Append(" COALESCE(MAX(MMOC.DisplayOrder) + 1, 1) AS DisplayOrder");
                sb.Append(" FROM M_MachineOperationConditions MMOC");
                sb.Append(" WHERE MMOC.ParentNode = @ParentNode");
                sb.Append(" AND MMOC.MachineOperationCode = @MachineOperationCode");
                sb.Append(" AND MMOC.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
                sb.Append(" AND MMOC.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
                sb.Append(" AND MMOC.MachineOperationRevision = @MachineOperationRevision");
                sb.Append(" AND MMOC.MachineOperationMonth = @MachineOperationMonth");
                sb.Append(" AND MMOC.MachineOperationYear = @MachineOperationYear),");
            }
            else
            {
                // Here ConditionCode is added to the scope, so siblings under the same ParentNode
                // are numbered separately per condition code. Example: ParentNode 5 rows under
                // condition A hold 1 and 2, so a new one under A gets 3, while the first under
                // condition B gets 1.
                sb.Append(" (SELECT");
                sb.Append(" COALESCE(MAX(MMOC.DisplayOrder) + 1, 1) AS DisplayOrder");
                sb.Append(" FROM M_MachineOperationConditions MMOC");
                sb.Append(" WHERE MMOC.ParentNode = @ParentNode");
                sb.Append(" AND MMOC.ConditionCode = @ConditionCode");
                sb.Append(" AND MMOC.MachineOperationCode = @MachineOperationCode");
                sb.Append(" AND MMOC.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
                sb.Append(" AND MMOC.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
                sb.Append(" AND MMOC.MachineOperationRevision = @MachineOperationRevision");
                sb.Append(" AND MMOC.MachineOperationMonth = @MachineOperationMonth");
                sb.Append(" AND MMOC.MachineOperationYear = @MachineOperationYear),");
            }
            // The branch above must end with the comma that separates the subquery from these
            // trailing values; both branches append it inside their last WHERE term.
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
                ConditionCode = entity.ConditionCode,
                Node = entity.Node,
                ParentNode = entity.ParentNode,
                ConditionItemDisplayCode = entity.ConditionItemDisplayCode,
                ConditionItemCode = entity.ConditionItemCode,
                ConditionTitle = entity.ConditionTitle,
                ConditionTitleAlias = entity.ConditionTitleAlias,
                InputType = entity.InputType,
                ConditionConvertData = entity.ConditionConvertData,
                RecommendFormula = entity.RecommendFormula,
                CanNotPDFMatching = entity.CanNotPDFMatching,
                Annotation = entity.Annotation,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count from Execute.
            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// 機械・装置コピー用
        /// </summary>
        public int CopyInsert(MachineOperationConditionDBEntity entity)
        {
            // Stores DisplayOrder, Node and ParentNode exactly as given, with no renumbering and
            // no ParentNode branch. Copied rows therefore keep their parent links and order. There
            // is no duplicate-key clause, so a key collision makes the database reject the insert.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_MachineOperationConditions");
            sb.Append(" VALUES ");
            sb.Append("(@MachineOperationYear,");
            sb.Append(" @MachineOperationMonth,");
            sb.Append(" @MachineOperationRevision,");
            sb.Append(" @MachineOperationOrdererCategoryCode,");
            sb.Append(" @MachineOperationStandardCategoryCode,");
            sb.Append(" @MachineOperationCode,");
            sb.Append(" @ConditionCode,");
            sb.Append(" @Node,");
            sb.Append(" @ParentNode,");
            sb.Append(" @ConditionItemDisplayCode,");
            sb.Append(" @ConditionItemCode,");
            sb.Append(" @ConditionTitle,");
            sb.Append(" @ConditionTitleAlias,");
            sb.Append(" @InputType,");
            sb.Append(" @ConditionConvertData,");
            sb.Append(" @RecommendFormula,");
            sb.Append(" @CanNotPDFMatching,");
            sb.Append(" @Annotation,");
            sb.Append(" @DisplayOrder,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
                ConditionCode = entity.ConditionCode,
                Node = entity.Node,
                ParentNode = entity.ParentNode,
                ConditionItemDisplayCode = entity.ConditionItemDisplayCode,
                ConditionItemCode = entity.ConditionItemCode,
                ConditionTitle = entity.ConditionTitle,
                ConditionTitleAlias = entity.ConditionTitleAlias,
                InputType = entity.InputType,
                ConditionConvertData = entity.ConditionConvertData,
                RecommendFormula = entity.RecommendFormula,
                CanNotPDFMatching = entity.CanNotPDFMatching,
                Annotation = entity.Annotation,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count; a rejected insert throws from Execute.
            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// 機械・装置マスタ削除
        /// </summary>
        public int Delete(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode,
            string machineOperationCode)
        {
            // Removes every condition of one machine operation code in the group, across all node
            // levels and condition codes. Afterwards, inserts for that code start DisplayOrder at
            // 1 again in each numbering scope.
            var sb = new StringBuilder();
            sb.Append("DELETE FROM M_MachineOperationConditions");
            sb.Append(" WHERE MachineOperationCode = @MachineOperationCode");
            sb.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sb.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sb.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sb.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sb.Append(" AND MachineOperationYear = @MachineOperationYear");

            // MachineOperationCode is what narrows the delete; without it, the five group keys
            // would match conditions of every machine operation code in the group.
            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
                MachineOperationCode = machineOperationCode
            };

            // Returns the number of deleted rows, which is 0 when the code had no conditions.
            return Connection.Execute(sb.ToString(), param);
        }
    }
}
