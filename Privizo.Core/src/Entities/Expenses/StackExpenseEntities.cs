/*
 * What a row carries for the overhead calculation: the expense-kind aggregates (集約区分) it counts
 * in, its amounts per aggregate and area, its expense target area and its unit price correction.
 */
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.Expenses
{
    public class ExpenseKindAggregateEntity : ICloneable<ExpenseKindAggregateEntity>
    {
        public IsSelectedElement IsSelected { get; }
        public IsSelectedElement IsSelectedDefault { get; }
        public ExpenseKindAggregateCodeElement ExpenseKindAggregateCode { get; }
        public ExpenseKindAggregateTypeElement ExpenseKindAggregateType { get; }

        public ExpenseKindAggregateEntity(bool isSelected, bool isSelectedDefault, string expenseKindAggregateCode, ExpenseKindAggregateType expenseKindAggregateType)
            : this(new IsSelectedElement(isSelected), new IsSelectedElement(isSelectedDefault), new ExpenseKindAggregateCodeElement(expenseKindAggregateCode), new ExpenseKindAggregateTypeElement(expenseKindAggregateType))
        {
        }

        [Newtonsoft.Json.JsonConstructor]
        private ExpenseKindAggregateEntity(IsSelectedElement isSelected, IsSelectedElement isSelectedDefault, ExpenseKindAggregateCodeElement expenseKindAggregateCode, ExpenseKindAggregateTypeElement expenseKindAggregateType)
        {
            IsSelected = isSelected;
            IsSelectedDefault = isSelectedDefault;
            ExpenseKindAggregateCode = expenseKindAggregateCode;
            ExpenseKindAggregateType = expenseKindAggregateType;
        }

        public ExpenseKindAggregateEntity Clone() => new ExpenseKindAggregateEntity(IsSelected.Value, IsSelectedDefault.Value, ExpenseKindAggregateCode.Value, ExpenseKindAggregateType.Value);
    }

    /// <summary>A row's amount counted for one aggregate and one stack area ("" for none).</summary>
    public class StackExpenseKindAggregateItemEntity : ICloneable<StackExpenseKindAggregateItemEntity>
    {
        public string ExpenseKindAggregateCode { get; }
        public string StackAreaCode { get; }
        public decimal AggregatePrice { get; }

        [Newtonsoft.Json.JsonConstructor]
        public StackExpenseKindAggregateItemEntity(string expenseKindAggregateCode, string stackAreaCode, decimal aggregatePrice)
        {
            ExpenseKindAggregateCode = expenseKindAggregateCode;
            StackAreaCode = stackAreaCode;
            AggregatePrice = aggregatePrice;
        }

        public StackExpenseKindAggregateItemEntity Clone() => new StackExpenseKindAggregateItemEntity(ExpenseKindAggregateCode, StackAreaCode, AggregatePrice);
    }

    /// <summary>The expense target area a row belongs to, by the area's id (1, the first area, by default).</summary>
    public class StackExpenseTargetAreaEntity
    {
        public Element<int> ExpenseTargetAreaId { get; } = new Element<int>(1);

        public void CopyFrom(StackExpenseTargetAreaEntity other)
        {
            ExpenseTargetAreaId.Value = other.ExpenseTargetAreaId.Value;
        }

        public void CopyFrom(ExpenseTargetAreaEntity area)
        {
            ExpenseTargetAreaId.Value = area.ExpenseTargetAreaId;
        }
    }

    /// <summary>The unit price correction of a row: a factor applied when selected.</summary>
    public class UnitPriceCorrectionEntity : ICloneable<UnitPriceCorrectionEntity>
    {
        public CorrectionValueElement CorrectionValue { get; } = new CorrectionValueElement(1);
        public IsSelectedElement IsSelected { get; } = new IsSelectedElement(false);

        public UnitPriceCorrectionEntity Clone()
        {
            var clone = new UnitPriceCorrectionEntity();
            clone.CorrectionValue.Value = CorrectionValue.Value;
            clone.IsSelected.Value = IsSelected.Value;
            return clone;
        }
    }
}
