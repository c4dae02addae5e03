/*
 * Groups the expense item view models that share one construction cost constitution type under a
 * display name; the type is fixed at construction, while the name and the item list are filled in
 * by outside code.
 */
using System.Collections.ObjectModel;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Types;

namespace Privizo.Pages.ExpenseDetails.ViewModel
{
    public class OverallExpenseItemViewModel : BindableBase
    {
        public ReactiveProperty<string> RpName { get; } = new ReactiveProperty<string>();
        public ObservableCollection<ExpenseItemViewModel> ExpenseItems { get; } = new ObservableCollection<ExpenseItemViewModel>();
        public OverallExpenseItemViewModel(ConstructionCostConstitutionType constructionCostConstitutionType)
        {
            this.ConstructionCostConstitutionType = constructionCostConstitutionType;
        }
        public ConstructionCostConstitutionType ConstructionCostConstitutionType { get; }
    }
}
