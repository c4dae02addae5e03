/*
 * A view model that shows the six sundry-expense number buttons of one stack; the extension
 * methods in ISundryExpenseNumberVMObjectExtension fill them.
 */
using Reactive.Bindings;
using Privizo.Core.Entities.Stack;
using Privizo.Function.Popup.SundryExpenseKind.ViewModel;

namespace Privizo.Function.Common.Interface
{
    public interface ISundryExpenseNumberVMObject
    {
        BaseStackEntity TargetStack { get; }
        ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber1 { get; }
        ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber2 { get; }
        ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber3 { get; }
        ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber4 { get; }
        ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber5 { get; }
        ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber6 { get; }
    }
}
