/*
 * Holds the items and the selected item for a category list box as reactive properties, which a
 * view binds to and updates.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Function.KisoTankaSentaku.Model;
using System.Collections.Generic;

namespace Privizo.Function.KisoTankaSentaku.CustomControl
{
    public class BunruiListBoxViewModel : BindableBase
    {

        public ReactiveProperty<IEnumerable<HierarchyCategoryItem>> RpItems { get;  } = new ReactiveProperty<IEnumerable<HierarchyCategoryItem>>();

        public ReactiveProperty<HierarchyCategoryItem> RpSelectedItem { get;  } = new ReactiveProperty<HierarchyCategoryItem>();
        public BunruiListBoxViewModel()
        {
            // The design-mode check needs a DependencyObject, so one is created just for it.
            // Outside the designer nothing else runs.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
            {
                SetDesignDummyData();
            }
        }

        void SetDesignDummyData()
        {
        }
    }
}
