/*
 * Reads a machine operation's condition tree one level at a time, using the same joins and column
 * aliases as the all-at-once query. The one-argument SelectList returns rows whose ParentNode is 0
 * across every condition code. The three-argument overload returns the children of one node within
 * one condition code. A caller descends by passing a returned row's ConditionCode and Node back as
 * conditionCode and parentNode.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

using Dapper;

namespace Privizo.SQLite.Dao
{
    public class MachineOperationConditionExtensionDao : BaseDao
    {
        public MachineOperationConditionExtensionDao(SQLiteConnection connection) : base(connection) { }

        /// <summary>
        /// Both overloads repeat this SELECT and join text. A column added to one must also be
        /// added to the other and to the all-at-once query so the entity is filled the same way
        /// everywhere.
        /// </summary>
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
            // The outer joins keep nodes lacking selection values or input formulas, giving nulls.
            // A node with several selection values is repeated once per value, so one level can
            // return more rows than it has nodes.
            builder.Append(" LEFT OUTER JOIN M_MachineOperationConditionSelectionValues MMOCSV");
            builder.Append(" ON MMOCSV.Node = MMOC.Node");
            builder.Append(" AND MMOCSV.ConditionCode = MMOC.ConditionCode");
            builder.Append(" AND MMOCSV.MachineOperationCode = MMOC.MachineOperationCode");
            builder.Append(" LEFT OUTER JOIN M_MachineOperationConditionInputValues MMOCIV");
            builder.Append(" ON MMOCIV.Node = MMOC.Node");
            builder.Append(" AND MMOCIV.ConditionCode = MMOC.ConditionCode");
            builder.Append(" AND MMOCIV.MachineOperationCode = MMOC.MachineOperationCode");
            // ParentNode is compared with the constant 0 bound in ps below, so only the first
            // level is returned. ConditionCode is not filtered, so first-level rows of every
            // condition code come back together.
            builder.Append(" WHERE MMOC.ParentNode = @ParentNode");
            builder.Append(" AND MMOC.MachineOperationCode = @MachineOperationCode");
            // Ordering only by DisplayOrder mixes rows of different condition codes by that value
            // instead of grouping them per code. Rows with equal DisplayOrder have no defined
            // order among themselves.
            builder.Append(" ORDER BY MMOC.DisplayOrder");

            var ps = new
            {
                MachineOperationCode = machineOperationCode,
                ParentNode = 0,
            };

            return Connection.Query<MachineOperationConditionExtensionDBEntity>(
                builder.ToString(), ps, null, true);
        }

        /// <summary>
        /// Returns the direct children of parentNode inside one condition code of one operation, in
        /// DisplayOrder. A leaf node or an unknown code gives an empty sequence, which is where a
        /// caller's descent stops.
        /// </summary>
        public IEnumerable<MachineOperationConditionExtensionDBEntity> SelectList
            (string machineOperationCode, string conditionCode, long parentNode)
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
            builder.Append(" LEFT OUTER JOIN M_MachineOperationConditionSelectionValues MMOCSV");
            builder.Append(" ON MMOCSV.Node = MMOC.Node");
            builder.Append(" AND MMOCSV.ConditionCode = MMOC.ConditionCode");
            builder.Append(" AND MMOCSV.MachineOperationCode = MMOC.MachineOperationCode");
            builder.Append(" LEFT OUTER JOIN M_MachineOperationConditionInputValues MMOCIV");
            builder.Append(" ON MMOCIV.Node = MMOC.Node");
            builder.Append(" AND MMOCIV.ConditionCode = MMOC.ConditionCode");
            builder.Append(" AND MMOCIV.MachineOperationCode = MMOC.MachineOperationCode");
            // The joins also key on Node together with ConditionCode, so parentNode is matched
            // only among rows of the given condition code. The same number under another code is a
            // different parent.
            builder.Append(" WHERE MMOC.ParentNode = @ParentNode");
            builder.Append(" AND MMOC.ConditionCode = @ConditionCode");
            builder.Append(" AND MMOC.MachineOperationCode = @MachineOperationCode");
            builder.Append(" ORDER BY MMOC.DisplayOrder");

            var ps = new
            {
                MachineOperationCode = machineOperationCode,
                ConditionCode = conditionCode,
                ParentNode = parentNode,
            };

            return Connection.Query<MachineOperationConditionExtensionDBEntity>(
                builder.ToString(), ps, null, true);
        }
    }
}
