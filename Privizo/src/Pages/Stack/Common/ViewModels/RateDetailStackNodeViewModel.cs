/*
 * The row for a rate-correction breakdown. It casts the node's stack to a rate-detail entity and
 * binds the sundry expense number, rate and detail type two-way, disposing those bindings with the
 * row. The rate is then marked read-only.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using static Privizo.Types.RateDetailType;
using System.Collections.Generic;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    /// <summary>
    /// レート補正内訳のVM
    /// </summary>
    public class RateDetailStackNodeViewModel : SystemUnitPriceStackNodeViewModel
    {
        public ReactivePropertySlim<int> RpSundryExpenseNumber { get; }

        public ReactivePropertySlim<string> RpRate { get; }

        public ReactivePropertySlim<EnumRateDetailType> RpRateDetailType { get; }

        public ReactivePropertySlim<bool> RpRateIsReadOnly { get; } = new ReactivePropertySlim<bool>(false);

        public RateDetailStackNodeViewModel(IStackNode stackNode, bool isReport = false) : base(stackNode, isReport)
        {
            // The cast throws InvalidCastException if the node's stack is not a
            // RateDetailStackEntity.
            var rateDetailStack = (RateDetailStackEntity)stackNode.Stack;
            this.RpSundryExpenseNumber = rateDetailStack.SundryExpenseNumber.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            this.RpRate = rateDetailStack.Rate.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            this.RpRateDetailType = rateDetailStack.RateDetailType.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            // The constructor overrides the false initial value, so every constructed row starts
            // with its rate read-only.
            this.RpRateIsReadOnly.Value = true;
        }
    }
}
