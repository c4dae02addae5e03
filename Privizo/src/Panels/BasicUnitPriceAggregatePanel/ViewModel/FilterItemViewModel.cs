/*
 * Represents one selectable category in the summary's filter list, pairing a category code with
 * its name. RpIsSelected starts true, so every category is included at first. DistinctUntilChanged
 * suppresses notifications when the same value is assigned again.
 */
using Reactive.Bindings;

namespace Privizo.Panels.BasicUnitPriceAggregatePanel.ViewModel
{
    public class FilterItemViewModel : Prism.Mvvm.BindableBase
    {
        public ReactivePropertySlim<bool> RpIsSelected { get; } = new ReactivePropertySlim<bool>(true, ReactivePropertyMode.DistinctUntilChanged);
        public string BasicUnitPriceAggregateCategoryCode { get; private set; }
        public string BasicUnitPriceAggregateCategoryName { get; private set; }

        public FilterItemViewModel(string basicUnitPriceAggregateCategoryCode, string basicUnitPriceAggregateCategoryName)
        {
            BasicUnitPriceAggregateCategoryCode = basicUnitPriceAggregateCategoryCode;
            BasicUnitPriceAggregateCategoryName = basicUnitPriceAggregateCategoryName;
        }
    }
}
