/*
 * Describes one line of an expense kind's constitution: item code, level and name, several typed
 * and bool flags, formula strings for value, rounding, comments and hiding, and a price adjustment
 * limit.
 */
using Privizo.MariaDB.DBEntities.Bases;
using Privizo.Types;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindConstitutionDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindYear { get; set; }

        public string ExpenseKindMonth { get; set; }

        public short ExpenseKindRevision { get; set; }

        public string ExpenseKindCategoryCode { get; set; }

        public string ExpenseKindCode { get; set; }
        public short ConstitutionSequence { get; set; }

        public string ExpenseKindItemCode { get; set; }
        public short ExpenseKindItemLevel { get; set; }

        public string ExpenseKindItemName { get; set; }
        public ConstructionCostConstitutionType ConstructionCostConstitutionType { get; set; }
        /// <summary>
        /// Declared as a public field, not a property, as are IsDeemedAssignLine,
        /// IsReferSingleColumn and EditableType, so code that reads only properties through
        /// reflection skips these four.
        /// </summary>
        public CombineType CombineAdditionTargetType;
        public bool IsDeemedAssignLine;
        public bool IsReferSingleColumn;
        public bool IsHiddenReportMainAreaItem { get; set; }
        public bool IsHiddenReportNotMainAreaItem { get; set; }
        public ExpenseItemEditableType EditableType;

        public string HiddenFormula { get; set; }

        public string Formula { get; set; }

        public string RoundFormula { get; set; }

        public string CommentFormula { get; set; }

        public string CommentRoundFormula { get; set; }

        public string ConstructionPriceAdjustmentSequenceFormula { get; set; }
        /// <summary>
        /// A decimal that is 0 when unset.
        /// </summary>
        public decimal ConstructionPriceAdjustmentMinimumLimit { get; set; }

        public string Remarks { get; set; }
        public long DisplayOrder { get; set; }
    }
}
