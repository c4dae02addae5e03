/*
 * Reads and writes the learning settings of one expense kind, fixed by the key given at
 * construction, through LearningDBUtility. SaveLearnings always stores the learning mode and
 * recommend mode first, then either stores the selected conditions or removes the stored ones, and
 * every save ends with an optimize call.
 */
using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using Privizo.Panels.ExpenseKindSettingPanel.Model.Learnings;
using Privizo.Panels.ExpenseKindSettingPanel.Types;
using System;
using System.Collections.Generic;
using Privizo.Core.Entities.Expenses;

namespace Privizo.Panels.ExpenseKindSettingPanel.Managers
{
    public sealed class LearningManager
    {
        public ExpenseKindKeyEntity ExpenseKindKey { get; private set; }

        public LearningManager(ExpenseKindKeyEntity expenseKindKey)
        {
            // A null key throws here, so later calls pass ExpenseKindKey on without checking it.
            ExpenseKindKey = expenseKindKey ?? throw new ArgumentNullException();
        }

        #region Public

        public ExpenseKindLearningModeEntity GetLearningMode()
        {
            return LearningDBUtility.GetExpenseKindLearningMode(ExpenseKindKey);
        }

        public IEnumerable<ExpenseKindLearningConditionEntity> LoadExpenseKindLearningConditions()
        {
            return LearningDBUtility.GetExpenseKindLearningConditions(ExpenseKindKey);
        }

        public void SaveLearnings(ExpenseKindLearningType mode, ExpenseKindRecommendLearningType recommendMode, IEnumerable<ExpenseKindConditionEntity> selectedConditions)
        {
            // The check comes before any write, so a null list leaves the stored settings
            // untouched.
            if (selectedConditions == null)
            {
                throw new ArgumentNullException();
            }

            LearningDBUtility.SaveExpenseKindLearningMode(ExpenseKindKey, mode, recommendMode);

            // Only Cache mode keeps conditions; any other mode deletes the conditions stored
            // earlier for this key.
            if (mode is ExpenseKindLearningType.Cache)
            {
                LearningDBUtility.SaveExpenseKindLearningConditions(ExpenseKindKey, selectedConditions);
            }
            else
            {
                LearningDBUtility.RemoveExpenseKindLearningConditions(ExpenseKindKey);
            }

            LearningDBUtility.OptimizeExpenseKindLearning();
        }

        public void SaveRecommendMode(ExpenseKindRecommendLearningType recommendMode)
        {
            // The stored learning mode is read back and written again unchanged, so only the
            // recommend mode changes.
            var learningMode = LearningDBUtility.GetExpenseKindLearningMode(ExpenseKindKey);

            LearningDBUtility.SaveExpenseKindLearningMode(ExpenseKindKey, learningMode.Mode, recommendMode);
            LearningDBUtility.OptimizeExpenseKindLearning();
        }
        #endregion Public
    }
}
