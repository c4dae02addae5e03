/*
 * Cell model for a list box item that rebuilds its category flags each time the bound price-table
 * detail changes. In the designer it shows fixed sample flags instead, and Dispose stops the
 * rebuilding.
 */
using Privizo.Function.DaikaHyouSentaku.CustomControl.DataModel;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Details;
using Reactive.Bindings;
using System;
using System.ComponentModel;
using System.Windows;

namespace Privizo.Function.DaikaHyouSentaku.CustomControl
{
    // ListBoxItem用のModel
    public class SyozappiKubunCellModel : IDisposable
    {
        // データ一覧
        public ReactiveProperty<PriceTableDetailViewModel> RpDetail { get; } = new ReactiveProperty<PriceTableDetailViewModel>();
        public ReactiveProperty<SyozappiKubunCellFlagsDataModel> RpFlags { get; } = new ReactiveProperty<SyozappiKubunCellFlagsDataModel>();

        public SyozappiKubunCellModel()
        {
            // The new DependencyObject only serves the design-mode query. At design time no
            // listener is attached, so the flags never follow RpDetail.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // デザインモード
                var designFlags = new short[] { 1, 2, 3, 4, 5, 6};
                RpFlags.Value = new SyozappiKubunCellFlagsDataModel(designFlags);
            }
            else
            {
                // Starts with an empty flag set, so RpFlags is not null before a detail arrives.
                RpFlags.Value = new SyozappiKubunCellFlagsDataModel(new short[] { });
                RpDetail.PropertyChanged += RpDetail_PropertyChanged;
            }
        }

        void RpDetail_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A fresh model is built rather than edited, so RpFlags notifies its bindings on every
            // detail change.
            RpFlags.Value = new SyozappiKubunCellFlagsDataModel(RpDetail.Value);
        }

        public void Dispose()
        {
            // Bindings see null flags, and afterwards detail changes no longer rebuild them.
            RpFlags.Value = null;
            RpDetail.PropertyChanged -= RpDetail_PropertyChanged;
        }
    }
}
