/*
 * Turns stored common-table cells into named variables for one standard category.
 * PriceTableCommonTable keeps the category key and builds its variables once in the constructor.
 * Each cell becomes a VariableEntity named "[C.<code>.<cell>]" whose value is the cell's value
 * text. PriceTableCommonTableCell is a read-only cell with one shape whether it comes from any of
 * the three database entity types or from raw values.
 */
using Privizo.Core.Entities;
using Privizo.Elements;
using Privizo.Entities;
using Privizo.SQLite.DBEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.CommonTable
{
    public class PriceTableCommonTable
    {
        public IEnumerable<VariableEntity> Variables { get; }

        public StandardCategoryEntity StandardCategory { get; }

        public PriceTableCommonTable(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, IEnumerable<PriceTableCommonTableCell> commonTableCells)
        {
            this.StandardCategory = new StandardCategoryEntity(year, month, revision, ordererCategoryCode, standardCategoryCode);
            // A null cell sequence throws ArgumentNullException before any variable is built,
            // while an empty one yields an empty sequence.
            this.Variables = GetVariables(commonTableCells ?? throw new ArgumentNullException());
        }

        private static IEnumerable<VariableEntity> GetVariables(IEnumerable<PriceTableCommonTableCell> commonTableCells)
        {
            if (!commonTableCells.Any())
            {
                return Enumerable.Empty<VariableEntity>();
            }
            // Example: code "A1", cell "B2" and value "10" become variable "[C.A1.B2]" with value
            // "10". ToArray runs the projection once, so later reads of Variables neither repeat
            // it nor enumerate the source again.
            return commonTableCells.Select(x => new VariableEntity(new VariableElement("[C." + x.CommonTableCode + "." + x.CommonTableCell + "]"), new VariableValueElement(x.CommonTableCellValue))).ToArray();
        }

        /// <summary> Debug用 </summary>
        public override string ToString()
        {
            // Count runs over the already built variables, so this touches no database.
            return StandardCategory.Year + "年" + StandardCategory.Month + "月 rev." + StandardCategory.Revision + " 発注元:" + StandardCategory.OrdererCategoryCode + " 基準分類:" + StandardCategory.StandardCategoryCode + " Variables:" + Variables.Count();
        }
    }

    /// <summary>
    /// Carries four fields, all copied unchanged from whichever constructor is used.
    /// </summary>
    public class PriceTableCommonTableCell
    {
        public string CommonTableCode { get; }

        public string CommonTableCell { get; }

        public Int16 CommonTableCellType { get; }

        public string CommonTableCellValue { get; }

        public PriceTableCommonTableCell(YardstickCommonTableCellDBEntity yardstickCommonTableCell)
        {
            this.CommonTableCode = yardstickCommonTableCell.CommonTableCode;
            this.CommonTableCell = yardstickCommonTableCell.CommonTableCell;
            this.CommonTableCellType = yardstickCommonTableCell.CommonTableCellType;
            this.CommonTableCellValue = yardstickCommonTableCell.CommonTableCellValue;
        }

        public PriceTableCommonTableCell(MachineOperationCommonTableCellDBEntity machineOperationCommonTableCell)
        {
            this.CommonTableCode = machineOperationCommonTableCell.CommonTableCode;
            this.CommonTableCell = machineOperationCommonTableCell.CommonTableCell;
            this.CommonTableCellType = machineOperationCommonTableCell.CommonTableCellType;
            this.CommonTableCellValue = machineOperationCommonTableCell.CommonTableCellValue;
        }

        public PriceTableCommonTableCell(ConstructionPackageCommonTableCellDBEntity constructionPackageCommonTableCell)
        {
            this.CommonTableCode = constructionPackageCommonTableCell.CommonTableCode;
            this.CommonTableCell = constructionPackageCommonTableCell.CommonTableCell;
            this.CommonTableCellType = constructionPackageCommonTableCell.CommonTableCellType;
            this.CommonTableCellValue = constructionPackageCommonTableCell.CommonTableCellValue;
        }

        public PriceTableCommonTableCell(string commonTableCode, string commonTableCell, Int16 commonTableCellType, string commonTableCellValue)
        {
            this.CommonTableCode = commonTableCode;
            this.CommonTableCell = commonTableCell;
            this.CommonTableCellType = commonTableCellType;
            this.CommonTableCellValue = commonTableCellValue;
        }
    }
}
