/*
 * One column of the price-table hierarchy on the table selection screen.
 */
using System.Collections.Generic;
using Reactive.Bindings;
using Privizo.Function.Common.View;
using Privizo.Function.DaikaHyouSentaku.ViewModel;

namespace Privizo.Function.DaikaHyouSentaku.CustomControl.PriceTableHierarchyCategoryListBox
{
    /// <summary>
    /// The parameterless constructor creates its own view model, which the base constructor makes
    /// the DataContext for the ListBox bindings.
    /// </summary>
    public class PriceTableHierarchyCategoryListBox : CategoryListBoxBase<PriceTableHierarchyCategoryListItemViewModel>
    {
        /// <summary>
        /// This field is assigned only after the base constructor returns, so nothing in that
        /// constructor may read RpItems or RpSelectedItem.
        /// </summary>
        private readonly PriceTableHierarchyCategoryListBoxViewModel viewModel;

        public PriceTableHierarchyCategoryListBox() : this(new PriceTableHierarchyCategoryListBoxViewModel()) { }

        private PriceTableHierarchyCategoryListBox(PriceTableHierarchyCategoryListBoxViewModel viewModel) : base(viewModel)
        {
            this.viewModel = viewModel;
        }

        /// <summary>
        /// The base Items and SelectedItem properties read and write through these to the same
        /// model properties that the ListBox binds to.
        /// </summary>
        protected override ReactiveProperty<IEnumerable<PriceTableHierarchyCategoryListItemViewModel>> RpItems => viewModel.RpItems;
        protected override ReactiveProperty<PriceTableHierarchyCategoryListItemViewModel> RpSelectedItem => viewModel.RpSelectedItem;
    }
}
