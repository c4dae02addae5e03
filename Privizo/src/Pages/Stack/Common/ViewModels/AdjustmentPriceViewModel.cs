/*
 * Represents an adjustment-price estimate item as a tree row; all behaviour comes from
 * StackNodeViewModel, and the constructor only changes how the row looks and whether it can be
 * edited.
 */
using Privizo.Core.Entities.Stack;
using Privizo.Function.Common.ViewModel;
using Privizo.Types;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Helpers;
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public class AdjustmentPriceViewModel: StackNodeViewModel
    {
        public AdjustmentPriceViewModel(IStackNode stackNode, bool isReport = false)
            : base(stackNode, isReport)

        {
            // Set after the base constructor has run, so these values replace whatever it
            // assigned.
            RpStackIconType.Value = StackIconType.SystemUnitPrice;
            RpIsReadOnly.Value = true;
        }
    }
}
