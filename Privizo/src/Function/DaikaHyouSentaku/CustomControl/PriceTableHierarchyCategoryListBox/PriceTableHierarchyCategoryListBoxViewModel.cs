/*
 * Holds a list box's bindable state: the price-table hierarchy category items and the selected
 * item, each a ReactiveProperty. Both start empty, so the owner must assign RpItems and read or
 * set RpSelectedItem.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Function.DaikaHyouSentaku.ViewModel;

namespace Privizo.Function.DaikaHyouSentaku.CustomControl.PriceTableHierarchyCategoryListBox
{
    public sealed class PriceTableHierarchyCategoryListBoxViewModel : BindableBase
    {
        public ReactiveProperty<IEnumerable<PriceTableHierarchyCategoryListItemViewModel>> RpItems { get; } = new ReactiveProperty<IEnumerable<PriceTableHierarchyCategoryListItemViewModel>>();
        public ReactiveProperty<PriceTableHierarchyCategoryListItemViewModel> RpSelectedItem { get; } = new ReactiveProperty<PriceTableHierarchyCategoryListItemViewModel>();

        public PriceTableHierarchyCategoryListBoxViewModel()
        {
            // A new DependencyObject is created only to ask WPF whether a designer is hosting the
            // control. At runtime this is false, so the design-time data is skipped.
            if (DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
            {
                SetDesignDummyData();
            }
        }

        private void SetDesignDummyData()
        {
        }
    }
}
