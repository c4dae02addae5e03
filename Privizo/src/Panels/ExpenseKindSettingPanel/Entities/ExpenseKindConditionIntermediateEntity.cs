/*
 * Gives one shape to a condition chosen in the panel and a condition restored from stored
 * learning, so either source can be handled the same way; which constructor is used decides
 * IsAppliedLearning.
 */
using Privizo.SQLite.DBEntities;
using Privizo.Panels.ExpenseKindSettingPanel.Model.Learnings;
using System;
using Privizo.Core.Entities.Expenses;
using Privizo.Types;

namespace Privizo.Panels.ExpenseKindSettingPanel.Entities
{
    public class ExpenseKindConditionIntermediateEntity
    {
        #region Properties

        /// <summary>
        /// 条件詳細コードを取得します
        /// </summary>
        public string ConditionCode { get; }

        /// <summary>
        /// ノードを取得します
        /// </summary>
        public long Node { get; }

        /// <summary>
        /// 条件項目値を取得します
        /// </summary>
        public string ConditionItemValue { get; }

        public ExpenseKindConditionSelectionFactorType ConditionSelectionFactor { get; }

        /// <summary>
        /// この条件詳細情報に学習が適用されているかを取得します
        /// </summary>
        public bool IsAppliedLearning { get; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Copies code, node, value and factor from a current condition; IsAppliedLearning stays
        /// false because the value did not come from learning.
        /// </summary>
        public ExpenseKindConditionIntermediateEntity(ExpenseKindConditionEntity conditionEntity)
        {
            if (conditionEntity == null)
            {
                throw new System.ArgumentNullException();
            }

            ConditionCode = conditionEntity.ConditionCode;
            Node = conditionEntity.Node;
            ConditionItemValue = conditionEntity.ConditionItemValue;
            ConditionSelectionFactor = conditionEntity.ConditionSelectionFactor;
            IsAppliedLearning = false;
        }

        /// <summary>
        /// Builds the entry from a stored learning record, using its text input as the item value.
        /// </summary>
        public ExpenseKindConditionIntermediateEntity(ExpenseKindLearningConditionEntity learningConditionEntity)
        {
            if (learningConditionEntity == null)
            {
                throw new System.ArgumentNullException();
            }

            ConditionCode = learningConditionEntity.ConditionCode;
            Node = learningConditionEntity.Node;
            ConditionItemValue = learningConditionEntity.TextInputValue;
            // The factor is not taken from the learning record and is always Default here, while
            // IsAppliedLearning is true to mark the value as learned.
            ConditionSelectionFactor = ExpenseKindConditionSelectionFactorType.Default;
            IsAppliedLearning = true;
        }
        #endregion Constructors
    }
}
