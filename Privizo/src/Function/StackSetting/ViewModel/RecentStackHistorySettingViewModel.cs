/*
 * Lets the user choose how many recently used price tables and basic unit prices are kept, and
 * clear either history. Both halves work on orderers reached through
 * App.PrivizoMainWindowViewModel. InitializeInternal fills the choice lists and current
 * selections from them, Validate and IsUpdateTarget compare the selections with each orderer's
 * range and current limit, and Save writes the limits back. Clearing a history acts on the orderer
 * at once instead of waiting for Save.
 */
using Reactive.Bindings;
using Reactive.Bindings.Notifiers;
using Privizo.Common;
using Privizo.Model;
using Privizo.Model.RecentStackOrders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.Function.StackSetting.ViewModel
{
    public class RecentStackHistorySettingViewModel : AbstractSettingViewModel
    {
        public override string Title { get; } = "最近の積算履歴";

        public ReactiveProperty<IEnumerable<int>> RpPriceTableSettingValues { get; }
        public ReactiveProperty<int> RpSelectedPriceTableValue { get; }
        public ReactiveProperty<bool> RpHasAnyPriceTableHistories { get; }
        public ReactiveCommand RcRemovePriceTableHistories { get; }

        public ReactiveProperty<IEnumerable<int>> RpBasicUnitPriceSettingValues { get; }
        public ReactiveProperty<int> RpSelectedBasicUnitPriceValue { get; }
        public ReactiveProperty<bool> RpHasAnyBasicUnitPriceHistories { get; }
        public ReactiveCommand RcRemoveBasicUnitPriceHistories { get; }

        /// <summary>
        /// Read through App.PrivizoMainWindowViewModel on every access, so each call here reaches
        /// whatever orderer instance it holds at that moment.
        /// </summary>
        private PriceTableRecentStackOrderer PriceTable => App.PrivizoMainWindowViewModel.PriceTableRecentStackOrderer;
        private BasicUnitPriceRecentStackOrderer BasicUnitPrice => App.PrivizoMainWindowViewModel.BasicUnitPriceRecentStackOrderer;

        public RecentStackHistorySettingViewModel()
        {
            RpPriceTableSettingValues = new ReactiveProperty<IEnumerable<int>>();
            RpSelectedPriceTableValue = new ReactiveProperty<int>();
            RpHasAnyPriceTableHistories = new ReactiveProperty<bool>();
            RcRemovePriceTableHistories = RpHasAnyPriceTableHistories.ToReactiveCommand().WithSubscribe(RemovePriceTableHistories);
            RpBasicUnitPriceSettingValues = new ReactiveProperty<IEnumerable<int>>();
            RpSelectedBasicUnitPriceValue = new ReactiveProperty<int>();
            RpHasAnyBasicUnitPriceHistories = new ReactiveProperty<bool>();
            RcRemoveBasicUnitPriceHistories = RpHasAnyBasicUnitPriceHistories.ToReactiveCommand().WithSubscribe(RemoveBasicUnitPriceHistories);
        }

        protected override void InitializeInternal()
        {
            {
                int min = PriceTable.GetRangeMin();
                // GetRangeMax is inclusive: min 1 and max 10 give count 10 and the values 1
                // through 10. If max equals min - 1 the list is empty, and for any lower max
                // Enumerable.Range throws because count is negative.
                int count = PriceTable.GetRangeMax() - min + 1;
                RpPriceTableSettingValues.Value = Enumerable.Range(min, count);
                RpSelectedPriceTableValue.Value = PriceTable.GetMaxItems();
            }
            {
                int min = BasicUnitPrice.GetRangeMin();
                int count = BasicUnitPrice.GetRangeMax() - min + 1;
                RpBasicUnitPriceSettingValues.Value = Enumerable.Range(min, count);
                RpSelectedBasicUnitPriceValue.Value = BasicUnitPrice.GetMaxItems();
            }

            RpHasAnyPriceTableHistories.Value = PriceTable.GetRecentStackedItems().Any();
            RpHasAnyBasicUnitPriceHistories.Value = BasicUnitPrice.GetRecentStackedItems().Any();
        }

        /// <summary>
        /// Bounds are inclusive and are re-read from the orderers on each call. A selection outside
        /// either range fails the whole page.
        /// </summary>
        public override bool Validate()
        {
            if(RpSelectedPriceTableValue.Value < PriceTable.GetRangeMin() || RpSelectedPriceTableValue.Value > PriceTable.GetRangeMax())
            {
                return false;
            }
            if (RpSelectedBasicUnitPriceValue.Value < BasicUnitPrice.GetRangeMin() || RpSelectedBasicUnitPriceValue.Value > BasicUnitPrice.GetRangeMax())
            {
                return false;
            }

            return true;
        }

        public override bool IsUpdateTarget()
        {
            // True when either selection differs from its orderer's current limit.
            return (PriceTable.GetMaxItems() != RpSelectedPriceTableValue.Value) || (BasicUnitPrice.GetMaxItems() != RpSelectedBasicUnitPriceValue.Value);
        }

        public override void Save()
        {
            // Both limits are written, even when only one changed.
            PriceTable.SetMaxItems(RpSelectedPriceTableValue.Value);
            BasicUnitPrice.SetMaxItems(RpSelectedBasicUnitPriceValue.Value);
        }


        private void RemovePriceTableHistories()
        {
            // The flag is set to false before the orderer is cleared. The removal happens
            // immediately and is not held back until Save.
            RpHasAnyPriceTableHistories.Value = false;
            PriceTable.RemoveAllRecentItems();
        }

        private void RemoveBasicUnitPriceHistories()
        {
            RpHasAnyBasicUnitPriceHistories.Value = false;
            BasicUnitPrice.RemoveAllRecentItems();
        }
    }
}
