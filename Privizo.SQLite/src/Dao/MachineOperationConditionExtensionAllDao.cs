/*
 * Loads the whole condition tree of one machine operation in a single query, covering every
 * condition code and every level. Each M_MachineOperationConditions row is joined with its
 * selection values and its input formulas, matched on MachineOperationCode, ConditionCode and
 * Node. The rows are mapped by alias onto MachineOperationConditionExtensionDBEntity.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

using Dapper;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// Has only a connection constructor and a single query, and writes nothing.
    /// </summary>
    public class MachineOperationConditionExtensionAllDao : BaseDao
    {
        public MachineOperationConditionExtensionAllDao(SQLiteConnection connection) : base(connection) { }

        public IEnumerable<MachineOperationConditionExtensionDBEntity> SelectList(string machineOperationCode)
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MMOC.MachineOperationCode AS MachineOperationCode,");
            builder.Append(" MMOC.ConditionCode AS ConditionCode,");
            builder.Append(" MMOC.Node AS Node,");
            builder.Append(" MMOC.ParentNode AS ParentNode,");
            builder.Append(" MMOC.ConditionItemDisplayCode AS ConditionItemDisplayCode,");
            builder.Append(" MMOC.ConditionItemCode AS ConditionItemCode,");
            builder.Append(" MMOC.ConditionTitle AS ConditionTitle,");
            builder.Append(" MMOC.ConditionTitleAlias AS ConditionTitleAlias,");
            builder.Append(" MMOC.InputType AS InputType,");
            builder.Append(" MMOC.ConditionConvertData AS ConditionConvertData,");
            builder.Append(" MMOC.RecommendFormula AS RecommendFormula,");
            builder.Append(" MMOC.CanNotPDFMatching AS CanNotPDFMatching,");
            builder.Append(" MMOC.Annotation AS Annotation,");
            builder.Append(" MMOC.DisplayOrder AS DisplayOrder,");
            builder.Append(" MMOCSV.SelectionValue AS SelectionValue,");
            builder.Append(" MMOCIV.DefaultInputValueFormula AS DefaultInputValueFormula,");
            builder.Append(" MMOCIV.PlaceHolderValueFormula AS PlaceHolderValueFormula,");
            builder.Append(" MMOCIV.InputCheckFormula AS InputCheckFormula");
            builder.Append(" FROM M_MachineOperationConditions MMOC");
            // LEFT OUTER JOIN keeps conditions that have no selection value, with SelectionValue
            // null for them. A condition with several selection values appears once per value:
            // three values give three rows repeating the same condition columns.
            builder.Append(" LEFT OUTER JOIN M_MachineOperationConditionSelectionValues MMOCSV");
            builder.Append(" ON MMOCSV.Node = MMOC.Node");
            builder.Append(" AND MMOCSV.ConditionCode = MMOC.ConditionCode");
            builder.Append(" AND MMOCSV.MachineOperationCode = MMOC.MachineOperationCode");
            // This is also an outer join, so nodes without input formulas keep their row with the
            // three formula columns null. When both joins match several rows the counts multiply:
            // 2 selection values times 2 input rows give 4 rows.
            builder.Append(" LEFT OUTER JOIN M_MachineOperationConditionInputValues MMOCIV");
            builder.Append(" ON MMOCIV.Node = MMOC.Node");
            builder.Append(" AND MMOCIV.ConditionCode = MMOC.ConditionCode");
            builder.Append(" AND MMOCIV.MachineOperationCode = MMOC.MachineOperationCode");
            builder.Append(" WHERE MMOC.MachineOperationCode = @MachineOperationCode");
            // Rows come grouped by ConditionCode, then by ascending Node. DisplayOrder matters
            // only between rows sharing both, so siblings are not put in display order.
            builder.Append(" ORDER BY MMOC.ConditionCode, MMOC.Node, MMOC.DisplayOrder");

            var ps = new
            {
                MachineOperationCode = machineOperationCode,
            };

            return Connection.Query<MachineOperationConditionExtensionDBEntity>(
                builder.ToString(), ps, null, true);
        }
    }
}
