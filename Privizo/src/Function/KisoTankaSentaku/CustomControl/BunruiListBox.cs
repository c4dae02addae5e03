/*
 * One column of the basic-unit-price category hierarchy.
 */
using System.Collections.Generic;
using Reactive.Bindings;
using Privizo.Function.Common.View;
using Privizo.Function.KisoTankaSentaku.Model;

namespace Privizo.Function.KisoTankaSentaku.CustomControl
{
    /// <summary>
    /// Hands the base list control a BunruiListBoxViewModel and exposes that view model's items and
    /// selection to it.
    /// </summary>
    public class BunruiListBox : CategoryListBoxBase<HierarchyCategoryItem>
    {
        private readonly BunruiListBoxViewModel viewModel;

        /// <summary>
        /// XAML calls this parameterless constructor. It chains to the private one so that the base
        /// class and the field share the same view model.
        /// </summary>
        public BunruiListBox() : this(new BunruiListBoxViewModel()) { }

        private BunruiListBox(BunruiListBoxViewModel viewModel) : base(viewModel)
        {
            this.viewModel = viewModel;
        }

        /// <summary>
        /// The base class reads items and selection only through these overrides.
        /// </summary>
        protected override ReactiveProperty<IEnumerable<HierarchyCategoryItem>> RpItems => viewModel.RpItems;
        protected override ReactiveProperty<HierarchyCategoryItem> RpSelectedItem => viewModel.RpSelectedItem;
    }
}
