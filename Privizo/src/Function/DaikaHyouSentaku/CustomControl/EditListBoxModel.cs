/*
 * Holds the state behind an editable condition list box: the list view model, the chosen item and
 * a screen-layer manager. It has no behaviour of its own.
 */
using Privizo.Function.DaikaHyouSentaku.Model;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Conditions;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Details;
using Prism.Mvvm;
using Reactive.Bindings;

namespace Privizo.Function.DaikaHyouSentaku.CustomControl
{
    public class EditListBoxModel : BindableBase
    {
        /// <summary>
        /// This is a plain auto-property, so unlike the two reactive properties, assigning it
        /// raises no change notification.
        /// </summary>
        public ScreenLayerManager ScreenLayerManager { get; set; }

        /// <summary>
        /// Get-only and created once, so bindings keep the same object. The list is swapped by
        /// setting Value, which notifies them.
        /// </summary>
        public ReactiveProperty<PriceTableConditionListBoxViewModel> RpItems { get; } = new ReactiveProperty<PriceTableConditionListBoxViewModel>();
        public ReactiveProperty<PriceTableConditionListItemViewModel> RpSelectedItem { get; } = new ReactiveProperty<PriceTableConditionListItemViewModel>();
    }
}
