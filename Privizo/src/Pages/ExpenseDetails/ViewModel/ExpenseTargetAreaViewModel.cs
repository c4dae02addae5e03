/*
 * Wraps one expense target area and its aggregate price tree, and turns price edits on tree items
 * into a recalculation of the area. The tree is built the first time it is read. It is rebuilt
 * when the area's expense kind changes, when a site closing correction setting notification
 * arrives, or when any tree item's price changes, and each rebuild moves the item subscriptions to
 * the newly loaded items. After a price change the area entity recalculates and then raises
 * PriceChanged. RpIsChanged tracks whether any aggregate item carries an input price.
 */
using System;
using System.Linq;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core.Entities.Expenses;
using Privizo.Model.Notifiers;

namespace Privizo.Pages.ExpenseDetails.ViewModel
{
    public class ExpenseTargetAreaViewModel : BindableBase, IDisposable
    {
        private AggregateTreeViewModel aggregateTree;
        public event EventHandler PriceChanged;
        private SiteClosingCorrectionSettingNotifier SiteClosingCorrectionSettingNotifier { get; }
        public ExpenseTargetAreaViewModel(Core.Entities.Expenses.ExpenseTargetAreaEntity expenseTargetArea)
        {
            SiteClosingCorrectionSettingNotifier = new SiteClosingCorrectionSettingNotifier();

            this.RpIsChanged = new ReactivePropertySlim<bool>(false);
            this.Entity = expenseTargetArea;
            // True when any descendant of the aggregate root has an input aggregate price; a
            // missing root gives false.
            this.RpIsChanged.Value = this.Entity.AggregateRoot?.Decendants.Any(x => x.InputAggregatePrice.Value != null) ?? false;
            expenseTargetArea.ExpenseKindChanged += ExpenseTargetArea_ExpenseKindChanged;
            this.SiteClosingCorrectionSettingNotifier.Received += SiteClosingCorrectionSettingNotifier_Received;
            this.Name = expenseTargetArea.ExpenseTargetAreaName;
        }
        public string Name { get; }
        public Core.Entities.Expenses.ExpenseTargetAreaEntity Entity { get; }
        public ReactivePropertySlim<bool> RpIsChanged { get; }

        public AggregateTreeViewModel AggregateTree
        {
            get
            {
                // Because the tree is created and loaded only on first read, an area whose tree is
                // never shown is never loaded.
                if (aggregateTree == null)
                {
                    this.aggregateTree = new AggregateTreeViewModel()
                    {
                        IsReadOnly = false
                    };

                    this.LoadAggregateItems();
                }
                return this.aggregateTree;
            }
        }
        private void LoadAggregateItems()
        {
            // Does nothing before the tree exists or while the expense kind is not Valid, so the
            // old tree and its subscriptions stay as they were.
            if (this.aggregateTree != null && this.Entity.ExpenseKind.ConditionState == Types.ExpenseKindConditionStateType.Valid)
            {
                if (this.aggregateTree.TreeRoot != null && this.aggregateTree.TreeRoot.Value != null)
                {
                    // Detaching from the old items first means a reload leaves no stale handlers
                    // and never adds a second handler to the same item.
                    foreach (var item in this.aggregateTree.TreeRoot.Value.Decendants)
                    {
                        item.PriceChanged -= AggregateItem_PriceChanged;
                    }
                }
                this.aggregateTree.Load(this.Entity);
                foreach (var item in this.aggregateTree.TreeRoot.Value.Decendants)
                {
                    item.PriceChanged += AggregateItem_PriceChanged;
                }
            }
        }
        public void ReLoadAggregateItems()
        {
            this.LoadAggregateItems();
            this.RpIsChanged.Value = this.Entity.AggregateRoot?.Decendants.Any(x => x.InputAggregatePrice.Value != null) ?? false;
        }

        /// <summary>
        /// 工種の変更を検知する
        /// </summary>
        private void ExpenseTargetArea_ExpenseKindChanged(object sender, ExpenseKindChangedEventArgs e)
        {
            this.ReLoadAggregateItems();
        }

        /// <summary>
        /// The order matters: the tree is reloaded and resubscribed, the area entity recalculates,
        /// and only then are listeners told, so they read the updated totals.
        /// </summary>
        private void AggregateItem_PriceChanged(object sender, EventArgs e)
        {
            this.ReLoadAggregateItems();
            this.Entity.Calculate();
            this.PriceChanged?.Invoke(this, EventArgs.Empty);
        }
        private void SiteClosingCorrectionSettingNotifier_Received(object sender, EventArgs e)
        {
            // Unlike ReLoadAggregateItems, this leaves RpIsChanged as it was.
            this.LoadAggregateItems();
        }
        #region IDisposable
        /// <summary>
        /// Detaches from the area entity, the notifier and the current tree items, and disposes the
        /// notifier this instance created.
        /// </summary>
        public void Dispose()
        {
            this.Entity.ExpenseKindChanged -= ExpenseTargetArea_ExpenseKindChanged;
            this.SiteClosingCorrectionSettingNotifier.Received -= SiteClosingCorrectionSettingNotifier_Received;
            this.SiteClosingCorrectionSettingNotifier.Dispose();
            if (aggregateTree != null)
            {
                if (aggregateTree.TreeRoot != null && aggregateTree.TreeRoot.Value != null)
                {
                    foreach (var item in aggregateTree.TreeRoot.Value.Decendants)
                    {
                        item.PriceChanged -= AggregateItem_PriceChanged;
                    }
                }
            }
        }
        #endregion
    }
}
