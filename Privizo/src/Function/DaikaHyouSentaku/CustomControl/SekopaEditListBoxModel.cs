/*
 * Gives the same shape as EditListBoxModel: the condition list view model, the selected item and a
 * screen-layer manager, with no logic.
 */
using Privizo.Function.DaikaHyouSentaku.Model;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Conditions;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Details;
using Prism.Mvvm;
using Reactive.Bindings;

namespace Privizo.Function.DaikaHyouSentaku.CustomControl
{
    public class SekopaEditListBoxModel : BindableBase
    {
        /// <summary>
        /// Setting this raises no change notification, since it is not a reactive property and does
        /// not call SetProperty.
        /// </summary>
        public ScreenLayerManager ScreenLayerManager { get; set; }

        /// <summary>
        /// Only Value changes and raises the notifications, because these instances are never
        /// replaced.
        /// </summary>
        public ReactiveProperty<PriceTableConditionListBoxViewModel> RpItems { get; } = new ReactiveProperty<PriceTableConditionListBoxViewModel>();
        public ReactiveProperty<PriceTableConditionListItemViewModel> RpSelectedItem { get; } = new ReactiveProperty<PriceTableConditionListItemViewModel>();
    }
}
