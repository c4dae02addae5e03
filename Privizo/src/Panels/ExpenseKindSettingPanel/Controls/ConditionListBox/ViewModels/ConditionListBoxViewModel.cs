/*
 * Holds the item view models shown in the condition list box and the one currently selected; both
 * objects are created with the view model and are never replaced, only their contents change.
 */
using Privizo.Panels.ExpenseKindSettingPanel.ViewModel;
using Prism.Mvvm;
using Reactive.Bindings;
using System.Collections.ObjectModel;

namespace Privizo.Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.ViewModels
{
    internal class ConditionListBoxViewModel : BindableBase
    {
        public ObservableCollection<ConditionListItemViewModel> RpItems { get; } = new ObservableCollection<ConditionListItemViewModel>();

        public ReactiveProperty<ConditionListItemViewModel> RpSelectedItem { get; } = new ReactiveProperty<ConditionListItemViewModel>();

    }
}
