/*
 * Pairs one filter criterion with a selection flag that decides whether searches match that field.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core.Entities.Stack;

namespace Privizo.Panels.StackSearchPanel.ViewModel
{
    public class FilterItemViewModel : BindableBase
    {
        public FilterItemViewModel(StackEntityFilterItem filterItem)
        {
            FilterItem = filterItem;
        }

        public StackEntityFilterItem FilterItem { get; }
        /// <summary>
        /// Starts selected, so new filters include every field.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSelected { get; } = new ReactivePropertySlim<bool>(true);
    }
}
