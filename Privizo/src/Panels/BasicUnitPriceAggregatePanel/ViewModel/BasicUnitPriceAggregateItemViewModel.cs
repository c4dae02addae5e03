/*
 * Backs one row of the aggregate grid: a group of unit-price entries that share an ItemGroupKey,
 * with each tuple carrying an entry, its quantity and its amount. The constructor derives the
 * row's labels, totals, colours and editability once from the key and the items. Edits arrive
 * through RpInputUnitPriceTmp, whose change handler sends each removal or new override price to
 * the construction manager. Each change is wrapped in an undo transaction and bracketed by the
 * before and after events. RpInputUnitPrice keeps the value given at construction, and an
 * unparsable edit reverts to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Reactive.Bindings;
using Prism.Mvvm;
using Privizo.Core.Util;
using Privizo.Core.Managers;
using Privizo.Core.Entities.BasicUnitPriceAggregates;
using Privizo.Core;
using Privizo.Core.UndoRedo;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using Privizo.Common.Utility;
using Privizo.Core.Entities;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Types;

namespace Privizo.Panels.BasicUnitPriceAggregatePanel.ViewModel
{
    public class BasicUnitPriceAggregateItemViewModel : BindableBase, IBasicUnitPriceAggregateItemViewModel
    {
        public string AggregateCategoryCode { get; }
        public string AggregateCategoryName { get; }
        public string DisplayCode { get; }
        public string Name { get; }
        public string StandardName { get; }

        public decimal ActualQuantity { get; }
        /// <summary>
        /// Null when the items disagree on base unit price, so a single base price is shown only
        /// when every entry in the group has the same one.
        /// </summary>
        private readonly decimal? baseUnitPrice;

        public ReactivePropertySlim<decimal?> RpInputUnitPrice { get; } = new ReactivePropertySlim<decimal?>();

        public ReactivePropertySlim<decimal> RpActualPrice { get; } = new ReactivePropertySlim<decimal>(decimal.Zero);

        public StackManager StackManager { get; }

        public string Unit { get; }
        public decimal? BaseUnitPrice => baseUnitPrice;
        public UnitPriceTypeElement UnitPriceType { get; }

        public ReactivePropertySlim<Brush> RpDisplayCodeColor { get; } = new ReactivePropertySlim<Brush>(Brushes.Black);
        public ReactivePropertySlim<Brush> RpUnitPriceColor { get; } = new ReactivePropertySlim<Brush>(Brushes.Black);

        /// <summary>
        /// Double-typed edit buffer bound to the input cell, and its changes drive the handler
        /// below. Keeping it apart from RpInputUnitPrice lets a bad entry be reset without touching
        /// the committed value.
        /// </summary>
        public ReactivePropertySlim<double?> RpInputUnitPriceTmp { get; } = new ReactivePropertySlim<double?>(); //中間層
        public ReactivePropertySlim<bool> RpHasInputUnitPrice { get; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> RpIsUnitPriceEditing { get; } = new ReactivePropertySlim<bool>(false);

        public ItemGroupKey Key { get; }
        /// <summary>
        /// Item1 is the unit-price entry, Item2 its quantity, which is summed into ActualQuantity,
        /// and Item3 its amount, which is summed into RpActualPrice.
        /// </summary>
        public IEnumerable<(IBasicUnitPriceCore, decimal, decimal)> Items { get; }



        public bool IsEnabledInputUnitPrice { get; }


        /// <summary>
        /// 集計表取込情報を再計上される前に発生するイベント
        /// </summary>
        public event EventHandler<EventArgs> EventBeforeInputUnitPriceReflection;

        /// <summary>
        /// 集計表取込情報が再計上された後に発生するイベント
        /// </summary>
        public event EventHandler<EventArgs> EventAfterInputUnitPriceReflection;

        public BasicUnitPriceAggregateItemViewModel(StackManager stackManager, ItemGroupKey key, IEnumerable<(IBasicUnitPriceCore, decimal, decimal)> items, decimal? inputUnitPriceTmp)
        {
            // A null or empty group throws, and later steps rely on this because they call First()
            // on items.
            if (items == null || items.Count() == 0)
                throw new ArgumentException();

            StackManager = stackManager;
            Key = key ?? throw new ArgumentException();
            Items = items;

            AggregateCategoryCode = Key.AggregateCategoryCode;
            AggregateCategoryName = BasicUnitPriceAggregateUtility.GetCategory(AggregateCategoryCode, CoreContext.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData).BasicUnitPriceAggregateCategoryName;
            DisplayCode = Key.DisplayCode;
            Name = Key.Name;
            StandardName = Key.StandardName;

            // For example, base prices 1200 and 1200 reduce to one distinct value, so the row
            // shows 1200; 1200 and 1500 leave two values, so the row shows none.
            var baseUnitPrices = items.Select(x => x.Item1.BaseUnitPrice.ToDecimal()).Distinct();
            if(baseUnitPrices.Count()==1)
            {
                baseUnitPrice = baseUnitPrices.First();
            }
            else
            {
                baseUnitPrice = null;
            }

            ActualQuantity = Utility.SumDecimal(items.Select(x => x.Item2)); //数量は補正量以外の合計
            RpInputUnitPrice.Value = inputUnitPriceTmp;
            // This is set before the handler is subscribed on the next line, so the initial value
            // does not register an undo or call the manager.
            RpInputUnitPriceTmp.Value = inputUnitPriceTmp != null ? decimal.ToDouble(inputUnitPriceTmp.Value) : (double?)null;
            RpInputUnitPriceTmp.PropertyChanged += RpInputUnitPriceTmp_PropertyChanged;
            RpHasInputUnitPrice.Value = RpInputUnitPrice.Value.HasValue ? true : false;
            RpUnitPriceColor.Value = RpHasInputUnitPrice.Value ? Brushes.Gray : Brushes.Black;
            RpActualPrice.Value = Utility.SumDecimal(items.Select(x => x.Item3));  //指定した単価で計算した金額は補正金額以外の合計
            Unit = Key.Unit;

            // Only the first item decides the unit-price type, and standard unit price is assumed
            // when that item is not an IBasicUnitPriceStack.
            var stack = items.First().Item1 as IBasicUnitPriceStack;
            UnitPriceType = stack != null ? stack.UnitPriceType : new UnitPriceTypeElement(Privizo.Types.UnitPriceType.StandardUnitPrice);
            RpDisplayCodeColor.Value = Key.HasNotationCode ? Brushes.Green : Brushes.Black;

            //算定単価の場合には単価は変更不能とする
            IsEnabledInputUnitPrice = UnitPriceType.Value == Privizo.Types.UnitPriceType.EstimatedUnitPrice ? false 
                : (items.First().Item1 as IBasicUnitPriceStack)?.BasicUnitPriceCode.IsCalculationBasicUnitPrice() != true;
        }

        /// <summary>
        /// Runs on any property change of the buffer and takes one of three paths: null removes the
        /// override, a parsable new value adds one, and anything else restores the buffer.
        /// </summary>
        private void RpInputUnitPriceTmp_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //undo-redo準備
            if (RpInputUnitPriceTmp.Value == null)
            {
                var guid = UndoRedo.StartTransactionMode();
                // This AddUndo call and the one after the change are mirror pairs, with the empty
                // action and RaiseEdit(Key) swapped, so the row's edit notification sits on
                // opposite sides of the change for the two actions.
                UndoRedo.AddUndo(() => { }, () => BasicUnitPriceAggregateNotifierSingleton.Instance.RaiseEdit(Key));

                //集計表の単価を解除
                this.EventBeforeInputUnitPriceReflection?.Invoke(this, new EventArgs());
                App.RpConstructionManager.Value.BasicUnitPriceAggregateManager.RemoveInputUnitPrice(Key);
                this.EventAfterInputUnitPriceReflection?.Invoke(this, new EventArgs());

                UndoRedo.AddUndo(() => BasicUnitPriceAggregateNotifierSingleton.Instance.RaiseEdit(Key), () => { });
                // Closes the transaction opened with guid, tagging it with the aggregate reason
                // and the current document view type.
                UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.BasicUnitPriceAggregate, new UndoRedoStackView(CoreContext.Construction.DocumentViewType.DocumentViewType.Value));
                // Return here because otherwise the null value would reach Value.ToString below.
                return;
            }

            // The double is parsed back through its string form into a decimal, and that decimal
            // is what gets registered as the override.
            if (Utility.TryParseRoundDecimal(RpInputUnitPriceTmp.Value.ToString(), out decimal newValue))
            {
                // An unchanged value opens no transaction and adds no undo entry. The comparison
                // is against the construction-time value, since this handler never assigns
                // RpInputUnitPrice.
                if (RpInputUnitPrice.Value != newValue)
                {
                    //undo-redo準備
                    var guid = UndoRedo.StartTransactionMode();
                    UndoRedo.AddUndo(() => { }, () => BasicUnitPriceAggregateNotifierSingleton.Instance.RaiseEdit(Key));

                    //新しい入力単価を登録する
                    this.EventBeforeInputUnitPriceReflection?.Invoke(this, new EventArgs());
                    App.RpConstructionManager.Value.BasicUnitPriceAggregateManager.AddInputUnitPrice(new InputItem(Key, newValue));
                    this.EventAfterInputUnitPriceReflection?.Invoke(this, new EventArgs());

                    UndoRedo.AddUndo(() => BasicUnitPriceAggregateNotifierSingleton.Instance.RaiseEdit(Key), () => { });
                    UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.BasicUnitPriceAggregate, new UndoRedoStackView(CoreContext.Construction.DocumentViewType.DocumentViewType.Value));
                }
            }
            else
            {
                // Unsubscribe before the reset so that writing the buffer does not re-enter this
                // handler and loop, then subscribe again.
                RpInputUnitPriceTmp.PropertyChanged -= RpInputUnitPriceTmp_PropertyChanged;
                RpInputUnitPriceTmp.Value = RpInputUnitPrice.Value != null ? double.Parse(RpInputUnitPrice.Value.ToString()) : (double?)null;
                RpInputUnitPriceTmp.PropertyChanged += RpInputUnitPriceTmp_PropertyChanged;
            }

        }
    }
}
