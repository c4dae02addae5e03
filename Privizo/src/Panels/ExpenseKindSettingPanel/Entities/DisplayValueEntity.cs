/*
 * Holds a display string together with its recommend flag, learning flag and selection factor; all
 * four are set only in the constructor, so they never change after creation.
 */
using Prism.Mvvm;
using Privizo.Types;

namespace Privizo.Panels.ExpenseKindSettingPanel.Entities
{
    public class DisplayValueEntity : BindableBase
    {
        public bool Recommend { get; }
        public bool IsAppliedLearning { get; }
        public string DisplayString { get; }
        public ExpenseKindConditionSelectionFactorType ConditionSelectionFactor { get; }

        public DisplayValueEntity(bool recommend, bool isAppliedLearning, string displayString, ExpenseKindConditionSelectionFactorType conditionSelectionFactor)
        {
            Recommend = recommend;
            IsAppliedLearning = isAppliedLearning;
            DisplayString = displayString;
            ConditionSelectionFactor = conditionSelectionFactor;
        }
    }
}
