/*
 * Identifies one breakdown by year, month, revision, category code and code, together with a node,
 * its available and selected conditions and a condition state. Two comparisons build on each
 * other: EqualsExpenseKindKeys matches only the five identity fields. EqualsExpenseKindEntity
 * calls it first and then requires the selected conditions to match by code, title, value and
 * input type. Instances come from JSON through the constructor marked for Newtonsoft.Json, from
 * the parameterless constructor, or from copying, which Clone uses.
 */
using Newtonsoft.Json;
using Privizo.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Types;

namespace Privizo.Core.Entities.Expenses
{
    /// <summary>
    /// The properties have private setters, so after construction only the constructors here change
    /// them.
    /// </summary>
    public sealed class ExpenseKindEntity : ICloneable<ExpenseKindEntity>
    {
        /// <summary>内訳年度を取得します。</summary>
        public string ExpenseKindYear { get; private set; } = string.Empty;
        /// <summary>内訳月を取得します。</summary>
        public string ExpenseKindMonth { get; private set; } = string.Empty;
        /// <summary>内訳リビジョンを取得します。</summary>
        public short ExpenseKindRevision { get; private set; }
        /// <summary>内訳分類コードを取得します。</summary>
        public string ExpenseKindCategoryCode { get; private set; } = string.Empty;
        /// <summary>内訳コードを取得します。</summary>
        public string ExpenseKindCode { get; private set; } = string.Empty;
        /// <summary>ノードを取得します。</summary>
        public long Node { get; private set; }
        /// <summary>条件を取得します。</summary>
        public IEnumerable<ExpenseKindConditionEntity> Conditions { get; private set; } = Enumerable.Empty<ExpenseKindConditionEntity>();
        /// <summary>選択条件を取得します。</summary>
        public IEnumerable<ExpenseKindConditionEntity> SelectedConditions { get; private set; } = Enumerable.Empty<ExpenseKindConditionEntity>();
        /// <summary>条件の状態を取得します。</summary>
        public ExpenseKindConditionStateType ConditionState { get; private set; }

        /// <summary>
        /// A parameterless instance keeps the initializer defaults: empty strings, zero revision
        /// and node, empty condition sequences and the default condition state.
        /// </summary>
        public ExpenseKindEntity() { }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="expenseKindYear">内訳年度です。</param>
        /// <param name="expenseKindMonth">内訳月です。</param>
        /// <param name="expenseKindRevision">内訳リビジョンです。</param>
        /// <param name="expenseKindCategoryCode">内訳分類コードです。</param>
        /// <param name="expenseKindCode">内訳コードです。</param>
        /// <param name="node">ノードです。</param>
        /// <param name="conditions">条件です。</param>
        /// <param name="selectedConditions">選択条件です。</param>
        [JsonConstructor]
        public ExpenseKindEntity(
            string expenseKindYear,
            string expenseKindMonth,
            short expenseKindRevision,
            string expenseKindCategoryCode,
            string expenseKindCode,
            long node,
            IEnumerable<ExpenseKindConditionEntity> conditions,
            IEnumerable<ExpenseKindConditionEntity> selectedConditions,
            ExpenseKindConditionStateType conditionState) : this()
        {
            // Each string key throws ArgumentNullException when it is null; an empty string is
            // accepted.
            this.ExpenseKindYear = expenseKindYear ?? throw new ArgumentNullException();
            this.ExpenseKindMonth = expenseKindMonth ?? throw new ArgumentNullException();
            this.ExpenseKindRevision = expenseKindRevision;
            this.ExpenseKindCategoryCode = expenseKindCategoryCode ?? throw new ArgumentNullException();
            this.ExpenseKindCode = expenseKindCode ?? throw new ArgumentNullException();
            this.Node = node;
            // Null condition sequences are replaced by empty ones, so the comparisons can
            // enumerate them without a null check.
            this.Conditions = conditions ?? Enumerable.Empty<ExpenseKindConditionEntity>();
            this.SelectedConditions = selectedConditions ?? Enumerable.Empty<ExpenseKindConditionEntity>();
            this.ConditionState = conditionState;
        }
        /// <summary>
        /// The copy assigns the same sequence references, so a clone shares its condition
        /// collections with the source. A null argument throws NullReferenceException on the first
        /// read.
        /// </summary>
        public ExpenseKindEntity(ExpenseKindEntity expenseKindEntity)
        {
            this.ExpenseKindYear = expenseKindEntity.ExpenseKindYear;
            this.ExpenseKindMonth = expenseKindEntity.ExpenseKindMonth;
            this.ExpenseKindRevision = expenseKindEntity.ExpenseKindRevision;
            this.ExpenseKindCategoryCode = expenseKindEntity.ExpenseKindCategoryCode;
            this.ExpenseKindCode = expenseKindEntity.ExpenseKindCode;
            this.Node = expenseKindEntity.Node;
            this.Conditions = expenseKindEntity.Conditions;
            this.SelectedConditions = expenseKindEntity.SelectedConditions;
            this.ConditionState = expenseKindEntity.ConditionState;
        }
        public bool EqualsExpenseKindKeys(ExpenseKindEntity other)
        {
            if (other is null) return false;
            // Strings are compared with ==, which is ordinal and case-sensitive; Node, the
            // conditions and ConditionState play no part in this match.
            if (!(this.ExpenseKindYear == other.ExpenseKindYear)) return false;
            if (!(this.ExpenseKindMonth == other.ExpenseKindMonth)) return false;
            if (!(this.ExpenseKindRevision == other.ExpenseKindRevision)) return false;
            if (!(this.ExpenseKindCategoryCode == other.ExpenseKindCategoryCode)) return false;
            return this.ExpenseKindCode == other.ExpenseKindCode;
        }
        public bool EqualsExpenseKindEntity(ExpenseKindEntity other)
        {
            if (other is null) return false;
            if (!this.EqualsExpenseKindKeys(other)) return false;
            // The counts must agree first. Count enumerates each sequence, and the lookups below
            // search a copy of the other sequence.
            if (this.SelectedConditions.Count() != other.SelectedConditions.Count()) return false;
            var remaining = other.SelectedConditions.ToList();
            foreach (var condition in this.SelectedConditions)
            {
                // Each condition is looked up in the not yet matched conditions of other by
                // ConditionCode, and a matched entry is removed, so each entry of other is used
                // only once.
                var index = remaining.FindIndex(x => x.ConditionCode == condition.ConditionCode);
                var otherCondition = index < 0 ? null : remaining[index];
                if (otherCondition is null) return false;
                remaining.RemoveAt(index);
                // Title, value and input type must all agree, and the order of the conditions does
                // not matter.
                if (condition.ConditionTitle != otherCondition.ConditionTitle) return false;
                if (condition.ConditionItemValue != otherCondition.ConditionItemValue) return false;
                if (condition.InputType != otherCondition.InputType) return false;
            }
            return true;
        }
        public ExpenseKindEntity Clone() => new ExpenseKindEntity(this);
    }
}
