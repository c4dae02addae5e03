/*
 * One computed line of an expense (overhead) calculation: the constitution line it comes from,
 * its amount, the formula text shown for it, the evaluated remark, and whether the user changed or
 * rebated it. Instances are replaced, not edited, except for the two user flags.
 */
using Newtonsoft.Json;
using Privizo.Common;
using Privizo.Types;

namespace Privizo.Core.Entities.Expenses
{
    /// <summary>
    /// Besides the two user flags, ExpenseKindItemCombineType also has a setter; it is not a
    /// constructor parameter, so copies carry it over through an object initializer.
    /// </summary>
    public class ExpenseItemEntity : ICloneable<ExpenseItemEntity>
    {
        /// <summary>
        /// Whether the line belongs to a combined area; CreateNewPriceInstance can give the copy a
        /// different value.
        /// </summary>
        public bool IsCombinedArea { get; }
        /// <summary>
        /// Also the name of the line's calculation results, as "[sequence]", and the key
        /// ApplyChangeState matches on.
        /// </summary>
        public short ConstitutionSequence { get; }
        public short ExpenseKindItemLevel { get; }
        /// <summary>
        /// Shown indented by level through GetNameWithLevel.
        /// </summary>
        public string ExpenseKindItemName { get; }
        public ConstructionCostConstitutionType ConstructionCostConstitutionType { get; }
        public CombineType CombineAdditionTargetType { get; }
        public bool IsDeemedAssignLine { get; }
        public bool IsReferSingleColumn { get; }
        public ExpenseItemEditableType EditableType { get; }
        public bool IsHiddenReportMainAreaItem { get; }
        public bool IsHiddenReportNotMainAreaItem { get; }
        /// <summary>
        /// Display text built from the amount formula with values filled in; the calculation helper
        /// leaves it empty for hidden lines.
        /// </summary>
        public string DisplayFormula { get; }
        /// <summary>
        /// The amount; for a rebated copy it holds the rebated amount.
        /// </summary>
        public decimal Price { get; }
        public bool IsHidden { get; }
        /// <summary>
        /// The comment-pass result, with trailing zeros removed when it parses as a number.
        /// </summary>
        public string CalculationRemarks { get; }
        /// <summary>
        /// The adjustment order from its formula pass; the calculation helper adds the collected
        /// rounding difference to the first line with order 1.
        /// </summary>
        public short ConstructionPriceAdjustmentSequence { get; }
        public double ConstructionPriceAdjustmentMinimumLimit { get; }
        /// <summary>
        /// Taken from the constitution line as it is, unlike the adjustment order above, which is
        /// computed.
        /// </summary>
        public long DisplayOrder { get; }
        /// <summary>
        /// Settable so ApplyChangeState can copy the flag onto existing instances by sequence.
        /// </summary>
        public bool IsChanged { get; set; }
        /// <summary>
        /// Read-only; CreatRebateInstance returns a copy with it set to true, while the other
        /// copies keep the source's value.
        /// </summary>
        public bool IsRebated { get; }
        public bool IsConstructionPriceRebated { get; set; }
        /// <summary>A placeholder for a line the area does not have.</summary>
        public bool IsEmpty { get; }
        /// <summary>How the line takes part when areas are combined.</summary>
        public ExpenseKindItemCombineType ExpenseKindItemCombineType { get; set; }

        /// <summary>
        /// IsEmpty is not a parameter, so an instance built here, including by JSON
        /// deserialization, is never a placeholder.
        /// </summary>
        [JsonConstructor]
        public ExpenseItemEntity(bool isCombinedArea, short constitutionSequence, short expenseKindItemLevel, string expenseKindItemName,
            ConstructionCostConstitutionType constructionCostConstitutionType, CombineType combineAdditionTargetType, bool isDeemedAssignLine,
            bool isReferSingleColumn, ExpenseItemEditableType editableType, bool isHiddenReportMainAreaItem, bool isHiddenReportNotMainAreaItem,
            string displayFormula, decimal price, bool isHidden, string calculationRemarks, short constructionPriceAdjustmentSequence,
            double constructionPriceAdjustmentMinimumLimit, long displayOrder, bool isChanged, bool isRebated, bool isConstructionPriceRebated)
        {
            IsCombinedArea = isCombinedArea;
            ConstitutionSequence = constitutionSequence;
            ExpenseKindItemLevel = expenseKindItemLevel;
            ExpenseKindItemName = expenseKindItemName;
            ConstructionCostConstitutionType = constructionCostConstitutionType;
            CombineAdditionTargetType = combineAdditionTargetType;
            IsDeemedAssignLine = isDeemedAssignLine;
            IsReferSingleColumn = isReferSingleColumn;
            EditableType = editableType;
            IsHiddenReportMainAreaItem = isHiddenReportMainAreaItem;
            IsHiddenReportNotMainAreaItem = isHiddenReportNotMainAreaItem;
            DisplayFormula = displayFormula;
            Price = price;
            IsHidden = isHidden;
            CalculationRemarks = calculationRemarks;
            ConstructionPriceAdjustmentSequence = constructionPriceAdjustmentSequence;
            ConstructionPriceAdjustmentMinimumLimit = constructionPriceAdjustmentMinimumLimit;
            DisplayOrder = displayOrder;
            IsChanged = isChanged;
            IsRebated = isRebated;
            IsConstructionPriceRebated = isConstructionPriceRebated;
        }

        /// <summary>
        /// Sets only the name, the area flag and empty texts; the amount, sequences, levels and
        /// other flags keep their defaults, so Price is 0.
        /// </summary>
        private ExpenseItemEntity(string name, bool isCombinedArea)
        {
            ExpenseKindItemName = name;
            IsCombinedArea = isCombinedArea;
            DisplayFormula = string.Empty;
            CalculationRemarks = string.Empty;
            IsEmpty = true;
        }

        /// <summary>
        /// The only way to get IsEmpty true; Clone keeps a placeholder through this factory, but
        /// CreateNewPriceInstance and CreatRebateInstance go through the public constructor, so
        /// their copies are not placeholders.
        /// </summary>
        public static ExpenseItemEntity CreateEmpty(string name, bool isCombinedArea) => new ExpenseItemEntity(name, isCombinedArea);

        /// <summary>
        /// A copy with another amount and flags; a null display formula keeps this one's.
        /// </summary>
        public ExpenseItemEntity CreateNewPriceInstance(decimal price, bool isCombinedArea, bool isChanged, bool isConstructionPriceRebated, string displayFormula)
            => new ExpenseItemEntity(isCombinedArea, ConstitutionSequence, ExpenseKindItemLevel, ExpenseKindItemName, ConstructionCostConstitutionType,
                CombineAdditionTargetType, IsDeemedAssignLine, IsReferSingleColumn, EditableType, IsHiddenReportMainAreaItem, IsHiddenReportNotMainAreaItem,
                displayFormula ?? DisplayFormula, price, IsHidden, CalculationRemarks, ConstructionPriceAdjustmentSequence,
                ConstructionPriceAdjustmentMinimumLimit, DisplayOrder, isChanged, IsRebated, isConstructionPriceRebated);

        /// <summary>A copy that carries a rebated amount.</summary>
        public ExpenseItemEntity CreatRebateInstance(decimal rebate)
            => new ExpenseItemEntity(IsCombinedArea, ConstitutionSequence, ExpenseKindItemLevel, ExpenseKindItemName, ConstructionCostConstitutionType,
                CombineAdditionTargetType, IsDeemedAssignLine, IsReferSingleColumn, EditableType, IsHiddenReportMainAreaItem, IsHiddenReportNotMainAreaItem,
                DisplayFormula, rebate, IsHidden, CalculationRemarks, ConstructionPriceAdjustmentSequence,
                ConstructionPriceAdjustmentMinimumLimit, DisplayOrder, IsChanged, true, IsConstructionPriceRebated) { ExpenseKindItemCombineType = ExpenseKindItemCombineType };

        /// <summary>A copy with the same values, kept to restore the line on undo.</summary>
        public ExpenseItemEntity Clone() => IsEmpty ? CreateEmpty(ExpenseKindItemName, IsCombinedArea)
            : new ExpenseItemEntity(IsCombinedArea, ConstitutionSequence, ExpenseKindItemLevel, ExpenseKindItemName, ConstructionCostConstitutionType,
                CombineAdditionTargetType, IsDeemedAssignLine, IsReferSingleColumn, EditableType, IsHiddenReportMainAreaItem, IsHiddenReportNotMainAreaItem,
                DisplayFormula, Price, IsHidden, CalculationRemarks, ConstructionPriceAdjustmentSequence,
                ConstructionPriceAdjustmentMinimumLimit, DisplayOrder, IsChanged, IsRebated, IsConstructionPriceRebated) { ExpenseKindItemCombineType = ExpenseKindItemCombineType };

        /// <summary>
        /// The name indented by one full-width space per level below the first.
        /// </summary>
        public string GetNameWithLevel() => new string('　', System.Math.Max(0, ExpenseKindItemLevel - 1)) + ExpenseKindItemName;
    }
}
