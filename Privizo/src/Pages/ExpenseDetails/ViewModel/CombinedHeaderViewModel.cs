/*
 * Holds one combined target area's display name and whether it is the main area, both set at
 * construction for the header.
 */
using Reactive.Bindings;

namespace Privizo.Pages.ExpenseDetails.ViewModel
{
    public class CombinedHeaderViewModel
    {
        public string ExpenseTargetAreaName { get; private set; } = string.Empty;
        public ReactivePropertySlim<bool> RpIsMainArea { get; } = new ReactivePropertySlim<bool>(false);

        public CombinedHeaderViewModel(string expenseTargetAreaName, bool isMainArea)
        {
            ExpenseTargetAreaName = expenseTargetAreaName;
            RpIsMainArea.Value = isMainArea;
        }
    }
}
