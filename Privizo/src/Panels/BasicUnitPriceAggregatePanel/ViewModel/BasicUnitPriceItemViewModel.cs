/*
 * Represents one line item of the unit-price summary: a fixed quantity, a default unit price taken
 * from the wrapped core value, and reactive amount and displayed price that follow an optional
 * typed-in price. The grouping fields are copied once from an ItemGroupKey built in the
 * constructor. Clearing the typed-in price restores the default price and its amount.
 */
using Privizo.Core.Entities.BasicUnitPriceAggregates;
using Privizo.Core.Interfaces.Stack;
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace Privizo.Panels.BasicUnitPriceAggregatePanel.ViewModel
{
    public class BasicUnitPriceItemViewModel : Prism.Mvvm.BindableBase, IBasicUnitPriceAggregateItemViewModel
    {
        public string AggregateCategoryCode { get; }
        public string DisplayCode { get; }
        public string Name { get; }
        public string StandardName { get; }
        public decimal ActualQuantity { get; }
        public Reactive.Bindings.ReactivePropertySlim<decimal?> RpInputUnitPrice { get; }
        public Reactive.Bindings.ReactivePropertySlim<decimal> RpActualPrice { get; }

        public decimal? UnitPrice { get; }
        public Reactive.Bindings.ReactivePropertySlim<decimal?> RpDisplayUnitPrice { get; }
        public IBasicUnitPriceCore BaseValue { get; }
        public Reactive.Bindings.ReactivePropertySlim<Brush> RpDisplayCodeColor { get; }

        public BasicUnitPriceItemViewModel(IBasicUnitPriceCore value, decimal actualQuantity, decimal actualPrice)
        {
            // A null value throws ArgumentException, so BaseValue is never null in the rest of the
            // class.
            BaseValue = value ?? throw new ArgumentException();

            var itemGroupKey = new ItemGroupKey(BaseValue);
            AggregateCategoryCode = itemGroupKey.AggregateCategoryCode;
            DisplayCode = itemGroupKey.DisplayCode;
            Name = itemGroupKey.Name;
            StandardName = itemGroupKey.StandardName;
            ActualQuantity = actualQuantity;
            UnitPrice = BaseValue.UnitPrice.ToDecimal();
            RpInputUnitPrice = new Reactive.Bindings.ReactivePropertySlim<decimal?>();
            // The starting amount is used exactly as passed in and is not computed from the
            // quantity. It is only recalculated after the input price changes.
            RpActualPrice = new Reactive.Bindings.ReactivePropertySlim<decimal>(actualPrice);            
            RpDisplayUnitPrice = new Reactive.Bindings.ReactivePropertySlim<decimal?>(UnitPrice);
            // Items whose key has a notation code show their code in green, and all others in
            // black.
            RpDisplayCodeColor = new Reactive.Bindings.ReactivePropertySlim<Brush>(itemGroupKey.HasNotationCode ? Brushes.Green : Brushes.Black);

            // Every change to the typed-in price recalculates the amount and the displayed price.
            RpInputUnitPrice.PropertyChanged += RpInputUnitPrice_PropertyChanged;
        }

        private void RpInputUnitPrice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An empty input falls back to the default price. With no default price, the amount
            // becomes 0 and the displayed price becomes null.
            if (!RpInputUnitPrice.Value.HasValue)
            {
                RpActualPrice.Value = UnitPrice.HasValue? Common.Utility.Utility.MultiplyDecimal(UnitPrice.Value, ActualQuantity): 0;
                RpDisplayUnitPrice.Value = UnitPrice;
                return;
            }
            
            // For example, an input of 150 with a quantity of 2 sets the amount to
            // MultiplyDecimal(150, 2) and shows 150 in place of the default price.
            RpActualPrice.Value = Common.Utility.Utility.MultiplyDecimal(RpInputUnitPrice.Value.Value, ActualQuantity);
            RpDisplayUnitPrice.Value = RpInputUnitPrice.Value.Value;
        }
    }
}
