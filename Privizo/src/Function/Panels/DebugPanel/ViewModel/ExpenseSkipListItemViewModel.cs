/*
 * Represents one expense condition as a debug-panel list row. Code and title are copied from the
 * condition entity, and the recommended child code from the constructor. The enabled flag is
 * shared with the caller, and each row has its own skip flag, which starts false.
 */
namespace Privizo.Function.Panels.DebugPanel.ViewModel
{
    public class ExpenseSkipListItemViewModel : Prism.Mvvm.BindableBase
    {
        public string ConditionCode { get; }
        public string ConditionTitle { get; }
        public string RecomendChildCode { get; }
        public string ContentDisplayName { get; }
        public Reactive.Bindings.ReactiveProperty<bool> RpIsEnabled { get; }
        public Reactive.Bindings.ReactiveProperty<bool> RpIsSkip { get; } = new Reactive.Bindings.ReactiveProperty<bool>(false);
        public ExpenseSkipListItemViewModel(Privizo.Panels.ExpenseKindSettingPanel.Entities.ExpenseKindConditionExtensionEntity condition, string recomendCode, Reactive.Bindings.ReactiveProperty<bool> rpIsEnabled)
        {
            this.ConditionCode = condition.ConditionCode;
            this.ConditionTitle = condition.ConditionTitle;
            // Joined with a colon, so code A1 and title Fuel display as "A1:Fuel".
            this.ContentDisplayName = this.ConditionCode + ":" + this.ConditionTitle;
            this.RecomendChildCode = recomendCode;
            // The caller's property is stored without copying, so changing it affects every row
            // that was given it.
            this.RpIsEnabled = rpIsEnabled;
        }
    }
}
